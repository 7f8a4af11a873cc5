/*
 * Builds the tasks page and sets its Shell title bar to a header view fetched asynchronously from
 * the Splat-registered IVariables service.
 */
using SafetyScan.ViewModels;
using Splat;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyScan.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TasksPage : ContentPage
    {
        private readonly IVariables _Variables;
        public TasksPage()
        {
            _Variables = Locator.Current.GetService<IVariables>();
            InitializeComponent();
            ScanHeader();
        }
        /// <summary>
        /// The constructor doesn't wait for this, so the header appears only after
        /// GetScanHeaderAsync completes.
        /// </summary>
        public async void ScanHeader() => Shell.SetTitleView(this, await _Variables.GetScanHeaderAsync());
    }
}
