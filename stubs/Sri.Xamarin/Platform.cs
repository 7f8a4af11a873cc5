// Stand-in for the maker's Sri.Xamarin library: the Platform start-up helpers the app calls.
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using Sri.Xamarin.Services;

namespace Sri.Xamarin
{
    public static class Platform
    {
        /// <summary>
        /// The controls here are plain Xamarin.Forms views, so there is nothing to set up.
        /// </summary>
        public static void Init()
        {
        }

        /// <summary>
        /// Tells the user when no network is available. The alert is not awaited: the App
        /// constructor blocks on this call before the page is on screen.
        /// </summary>
        public static Task CheckInternetConnection()
        {
            if (!NetworkInterface.GetIsNetworkAvailable())
            {
                _ = new DialogService().DisplayAlert("No Internet Connection", "Please check your internet connection and try again.", "OK");
            }
            return Task.CompletedTask;
        }
    }
}
