// Stand-in for the maker's Sri.Xamarin library: the dialog service (alerts through the main page, toasts through MessagingCenter).
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Sri.Xamarin.Services
{
    public interface IDialogService
    {
        Task DisplayAlert(string title, string message, string okButton);
        Task<bool> DisplayYesNoAlert(string title, string message, string yesButton, string noButton);
        Task DisplayToast(string message, double seconds = 3);
    }

    public class DialogService : IDialogService
    {
        public Task DisplayAlert(string title, string message, string okButton) =>
            Application.Current.MainPage.DisplayAlert(title, message, okButton);

        public Task<bool> DisplayYesNoAlert(string title, string message, string yesButton, string noButton) =>
            Application.Current.MainPage.DisplayAlert(title, message, yesButton, noButton);

        /// <summary>
        /// The platform shows the toast; the call does not wait for it to go away.
        /// </summary>
        public Task DisplayToast(string message, double seconds = 3)
        {
            MessagingCenter.Send(Application.Current, "Sri.Xamarin.Toast", message);
            return Task.CompletedTask;
        }
    }
}
