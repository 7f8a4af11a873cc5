using SafetyScan.Services;
using SafetyScan.Services.Identity;
using Sri.Xamarin.Logging;
using Splat;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace SafetyScan.ViewModels
{
    class LoadingViewModel : BaseViewModel
    {
        private readonly IIdentityService _IdentityService;

        private readonly IVariables _Variables;

        private readonly ISentryLogger _SentryLogger;

        public LoadingViewModel(IRoutingService navigationService = null, IIdentityService identityService = null, IVariables variables = null, ISentryLogger sentryLogger = null) : base(navigationService)
        {
            _IdentityService = identityService ?? Locator.Current.GetService<IIdentityService>();

            _Variables = variables ?? Locator.Current.GetService<IVariables>();

            _SentryLogger = sentryLogger ?? Locator.Current.GetService<ISentryLogger>();
        }

        public LoadingViewModel() : this(null, null, null, null)
        {
        }

        /// <summary>
        /// Startup routing: a stored refresh token is checked first, then a stored login with Auth
        /// equal to 1, and anything else goes straight to the login page.
        /// </summary>
        protected override async Task OnPageAppearing()
        {
            var isAuthenticated = false;

            //Make sure the Authentication or UUID are not empty, if so don't let them navigate to the MainTabBar
            //Check Id Token and validate it or refresh token
            if(!string.IsNullOrWhiteSpace(_Variables.RefreshToken))
            {
                // Every failed check navigates to login, so the user never stays on the loading
                // page without a destination.
                isAuthenticated = await _IdentityService.VerifyAccessToken();

                //dropped in from Login.xaml.cs onAppearing method
                if (isAuthenticated == false)
                {
                    await Routing.NavigateTo("///login");
                }

                //reinserting here to handle access after Spawning (app was still reading RefreshToken)
                if (isAuthenticated)
                {
                    // Sentry user info is set before the menu loads, so errors raised while
                    // loading it carry the user's identity.
                    _SentryLogger.AddUserInfo(_Variables.ScanUserId.ToString(), _Variables.UsersEmail, _Variables.UsersLogin);

                    //Added GetMenuHttp to AppShell
                    var appShell = Shell.Current as AppShell;
                    // This cast gives null if the current shell is not an AppShell, and the call
                    // would then throw.
                    await appShell.GetMenuHttp();
                }
            } 
            else if (!string.IsNullOrWhiteSpace(_Variables.UsersLogin) && _Variables.Auth == 1)               //included Auth=1 to not allow navigation to the main tab bar when value is empty, until Authenticated is set to 0 after Auth passes
            {
                //This was added in to verify the login credentials when the Airplane mode is on
                //  check the login username and password instead of UUID because there is the case that only install the app without first log in
                //  verify login username and password and update the local database for the values at time in case a new username/pw
                isAuthenticated = await _IdentityService.VerifyLogin();

                if (isAuthenticated)
                {
                    _SentryLogger.AddUserInfo(_Variables.ScanUserId.ToString(), _Variables.UsersEmail, _Variables.UsersLogin);
                    //Added GetMenuHttp to AppShell
                    var appShell = Shell.Current as AppShell;
                    await appShell.GetMenuHttp();
                }

                if (isAuthenticated == false)
                {
                    await Routing.NavigateTo("///login");
                }
            }
            else
            {
                await Routing.NavigateTo("///login");
            }
        }
    }
}
