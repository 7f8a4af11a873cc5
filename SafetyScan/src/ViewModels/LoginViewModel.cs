/*
 * Drives the login page: two-step username and password login with an optional access code, single
 * sign-on through the system web authenticator with an authorization-code exchange, password
 * reset, logout, and a show/hide password toggle. Both the password and SSO paths end in
 * ProcessUserAfterLogin, which reads the returned ScanUser's UserId as a status. Known status
 * strings prompt for an access code or report a bad code, a hold or an expired account. Any other
 * value is treated as a signed-in user, whose data is stored in IVariables before the shell menu
 * loads. IVariables holds the shared session (Auth, UsersLogin, UsersEmail, UUID, tokens), which
 * the constructor and OnPageAppearing read to choose which controls show.
 */
using SafetyScan.LocalizationResources;
using System;
using System.Threading.Tasks;
using SafetyScan.Services;
using Splat;
using Sri.Xamarin.Services;
using Sri.Xamarin.Logging;
using Xamarin.Forms;
using Xamarin.Essentials;
using SafetyScan.Models;
using Xamarin.CommunityToolkit.ObjectModel;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Security.Cryptography;

namespace SafetyScan.ViewModels
{
    public class LoginViewModel : BaseViewModel
    {
        private readonly IVariables _Variables;

        private readonly IRestService _RestService;

        private readonly IDialogService _DialogService;

        private readonly ISentryLogger _SentryLogger;

        /// <summary>
        /// Icon names for the password toggle. The conceal icon is shown while the password is
        /// masked, that is, while IsPassword is true.
        /// </summary>
        private const string _ConcealImg = "conceal.png";

        private const string _RevealImg = "reveal.png";

        string _Username;
        public string Username
        {
            get => _Username;
            set => SetProperty(ref _Username, value);
        }

        string _Password;
        public string Password
        {
            get => _Password;
            set => SetProperty(ref _Password, value);
        }

        bool _IsLoginShown;
        public bool IsLoginShown
        {
            get => _IsLoginShown;
            set => SetProperty(ref _IsLoginShown, value);
        }

        /// <summary>
        /// Sent with the password in step two. It stays null until the user types a code, and its
        /// field is shown only after the server answers "Invalid UUID" or "New Device".
        /// </summary>
        string _AccessCode;
        public string AccessCode
        {
            get => _AccessCode;
            set => SetProperty(ref _AccessCode, value);
        }

        bool _IsAccessCodeShown;
        public bool IsAccessCodeShown
        {
            get => _IsAccessCodeShown;
            set => SetProperty(ref _IsAccessCodeShown, value);
        }

        bool _IsLogoutShown;
        public bool IsLogoutShown
        {
            get => _IsLogoutShown;
            set => SetProperty(ref _IsLogoutShown, value);
        }

        string _LoggedInAsName;
        public string LoggedInAsName
        {
            get => _LoggedInAsName;
            set => SetProperty(ref _LoggedInAsName, value);
        }

        public string AppVersion => Variables.AppVersion;

        /// <summary>
        /// True masks the password entry. ShowHidePassword flips it together with ShowHideImg.
        /// </summary>
        bool _IsPassword;
        public bool IsPassword
        {
            get => _IsPassword;
            set => SetProperty(ref _IsPassword, value);
        }

        string _ShowHideImg;
        public string ShowHideImg
        {
            get => _ShowHideImg;
            set => SetProperty(ref _ShowHideImg, value);
        }

        public IAsyncCommand LoginCommand { get; }

        public IAsyncCommand LoginAssistanceCommand { get; }

        public IAsyncCommand SsoLoginCommand { get; }

        public IAsyncCommand ResetPasswordCommand { get; }

        public IAsyncCommand LogoutCommand { get; }

        public IAsyncCommand ShowHidePasswordCommand { get; }

        public LoginViewModel(
            IRoutingService routing,
            IVariables variables,
            IRestService restService,
            IDialogService dialogService,
            ISentryLogger sentryLogger
            )
            : base(routing)
        {
            _Variables = variables ?? Locator.Current.GetService<IVariables>();

            _RestService = restService ?? Locator.Current.GetService<IRestService>();
            
            _DialogService = dialogService ?? Locator.Current.GetService<IDialogService>();

            _SentryLogger = sentryLogger ?? Locator.Current.GetService<ISentryLogger>();

            // With allowsMultipleExecutions false, a command cannot start again while its previous
            // run is still in progress, so a double tap on Login does not send two logins.
            LoginCommand = new AsyncCommand(Login, allowsMultipleExecutions: false);
            LoginAssistanceCommand = new AsyncCommand(LoginAssistance, allowsMultipleExecutions: false);
            SsoLoginCommand = new AsyncCommand(SsoLogin, allowsMultipleExecutions: false);
            ResetPasswordCommand = new AsyncCommand(ResetPassword, allowsMultipleExecutions: false);
            LogoutCommand = new AsyncCommand(Logout, allowsMultipleExecutions: false);
            // ShowHidePassword finishes without awaiting anything, so allowing overlapping runs
            // has no effect in practice.
            ShowHidePasswordCommand = new AsyncCommand(ShowHidePassword, allowsMultipleExecutions: true);

            // The starting state comes from the stored session, so a signed-in user who reopens
            // the page sees their email and the logout button.
            LoggedInAsName = _Variables.UsersEmail;
            // Auth equal to 0 means signed out; the logout button also stays hidden for the
            // IsValvoToEHS variant.
            IsLoginShown = _Variables.Auth == 0 ;
            IsLogoutShown = _Variables.Auth != 0 && !_Variables.IsValvoToEHS;

            ShowHideImg = _ConcealImg;
            IsPassword = true;
        }

        public LoginViewModel() : this(null, null, null, null, null)
        {
        }

        /// <summary>
        /// When no login is stored and Auth is 0, clears the session and resets the controls to the
        /// signed-out layout. In every other state the page keeps what the constructor set.
        /// </summary>
        protected override async Task OnPageAppearing()
        {
            if (string.IsNullOrWhiteSpace(_Variables.UsersLogin) && _Variables.Auth == 0)
            {
                SetVariablesAfterLogout();

                LoggedInAsName = string.Empty;

                IsLogoutShown = false;

                IsLoginShown = true;
            }
        }

        //disable back button that was navigating back to the Loading/main screen
        protected override Task OnBackButton(BackNavigationSource? source)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Both fields are checked before any request is sent. Step two runs only when step one
        /// answers exactly "Valid Username", so accounts that are unknown or use SSO never send the
        /// password.
        /// </summary>
        private async Task Login()
        {
            if (string.IsNullOrWhiteSpace(Username))
            {
                await _DialogService.DisplayAlert(string.Empty, AppResources.AlertMessageEnterEmail, AppResources.BtnAlertOK);
                return;
            }

            if (string.IsNullOrWhiteSpace(Password))
            {
                await _DialogService.DisplayAlert(string.Empty, AppResources.AlertMessageEnterPassword, AppResources.BtnAlertOK);
                return;
            }

            var stepOneResult = await SendLoginStepOne();

            // Every other answer, including null and the SSO notices, was already shown to the
            // user inside SendLoginStepOne.
            if (stepOneResult == "Valid Username")
            {
                await SendLoginStepTwo();
            }
        }

        //refactored the below method to combine 2 attempts to the service into 1.  step one checks to be sure an email is valid.  step 2 passes the username and PW and will return a pass or fail and the email as a message if pass
        private async Task<string> SendLoginStepOne()
        {
            var result = await TryToSendLoginStepOneToService();

            // A null or blank result also covers an exception thrown by the step-one service call.
            if(string.IsNullOrWhiteSpace(result) || result == "Invalid")
            {
                await ShowInvalidLoginAlert();
            }

            else if (result == "Valid Username")
            {
                // The entered username is stored as the user's email before the password is
                // checked.
                _Variables.UsersEmail = Username;
            }

            else if (result == "Valid Account - Use SSO" || result == "Valid Account - No Username")
            {
                // Both account notices show the same message, and Login then skips step two
                // because the result is not "Valid Username".
                await _DialogService.DisplayAlert(
                        AppResources.AlertTitleAccount,
                        AppResources.AlertMessageAccount,
                        AppResources.BtnAlertOK);
            }

            // Returns the raw server answer, which Login compares again.
            return result;
        }

        //refactored to separate the login steps, needed separate but similar functionality.  Don't change the previous workflow, just add the new changes
        //Message will return a valid email address (UserId) on success
        private async Task<string> SendLoginStepTwo()
        {
            var user = await TryToSendLoginStepTwoToService();

            // A null user means the step-two call threw or the server returned nothing.
            if (user == null)
            {
                await ShowInvalidLoginAlert();
                return string.Empty;
            }

            //ProcessUserAfterLogin checks for different response messages that aren't always about logging in.  It also sets the Variables and navigates
            await ProcessUserAfterLogin(user);

            // After ProcessUserAfterLogin, this may be one of the status strings rather than an
            // account id.
            return user.UserId;
        }

        private Task ShowInvalidLoginAlert()
        {
            return _DialogService.DisplayAlert(
                    AppResources.AlertTitle,
                    AppResources.AlertMessageInvalidLogin,
                    AppResources.BtnAlertOK);
        }

        /// <summary>
        /// Checks the status strings in order. The first match shows its alert and returns, and
        /// only a UserId that matches none of them counts as a successful login. For example, "New
        /// Device" stores the UUID and shows the access-code field; the user then types the code
        /// and presses Login again, repeating both steps with AccessCode filled in.
        /// </summary>
        private async Task ProcessUserAfterLogin(ScanUser user)
        {
            if (user == null || user.UserId == "Invalid")
            {
                _Variables.UUID = "xxxxxx";
                await ShowInvalidLoginAlert();
                return;
            }

            if (user.UserId == "Invalid UUID" || user.UserId == "New Device")
            {
                IsAccessCodeShown = true;

                // Stores the device UUID the server returned for this device type: TabletUUID on
                // tablets, UUID otherwise.
                _Variables.UUID = _Variables.IsTablet() ? user.TabletUUID : user.UUID;

                await _DialogService.DisplayAlert(
                    AppResources.AlertTitleAccessCode,
                    AppResources.AlertMessageAccessCode,
                    AppResources.BtnAlertOK);

                return;
            }

            if (user.UserId == "Invalid Access Code")
            {
                await _DialogService.DisplayAlert(
                    AppResources.AlertTitleInvalidCode,
                    AppResources.AlertMessageInvalidCode,
                    AppResources.BtnAlertOK
                    );
                return;
            }

            if (user.UserId == "Account On Hold")
            {
                // A hold, like the two expired states below, clears the stored session so the user
                // ends up signed out.
                SetVariablesAfterLogout();

                await _DialogService.DisplayAlert(
                    AppResources.AlertTitleOnHold,
                    AppResources.AlertMessageOnHold,
                    AppResources.BtnAlertOK
                    );

                return;
            }

            if (user.UserId == "Expired")
            {
                SetVariablesAfterLogout();
                SetVariablesAfterLogout();

                await _DialogService.DisplayAlert(
                    AppResources.AlertTitleExpiredAccount,
                    AppResources.AlertMessageExpiredAccount + "\r\n\r\n (555) 010-0199 ext. 1\r\n\r\nsales@vendor.example",
                    AppResources.BtnAlertOK
                    );

                return;
            }

            if (user.UserId == "Expired Account")
            {
                SetVariablesAfterLogout();
                SetVariablesAfterLogout();

                await _DialogService.DisplayAlert(
                    AppResources.AlertTitleExpiredAccount,
                    AppResources.AlertMessageEntitled,
                    AppResources.BtnAlertOK
                    );

                return;
            }

            // The session is stored first because AddUserInfo then reads ScanUserId, UsersEmail
            // and UsersLogin back from IVariables.
            SetVariablesAfterLogin(user);

            _SentryLogger.AddUserInfo(_Variables.ScanUserId.ToString(), _Variables.UsersEmail, _Variables.UsersLogin);

            await _DialogService.DisplayAlert(
                AppResources.AlertTitleLoginSuccess,
                AppResources.AlertMessageLoginSuccess,
                AppResources.BtnAlertOK
                );

            LoggedInAsName = _Variables.UsersFullName;

            // The logout button stays hidden for IsValvoToEHS sessions, matching the rule in the
            // constructor.
            IsLogoutShown = !_Variables.IsValvoToEHS;

            var appShell = Shell.Current as AppShell;

            // The menu is loaded through the AppShell only after the session and display name are
            // set.
            await appShell.GetMenuHttp();
        }

        private void SetVariablesAfterLogin(ScanUser user)
        {
            _Variables.LoadVariablesAfterSuccessfulLogin(user, user.SessionToken);
        }

        private void SetVariablesAfterLogout()
        {
            _Variables.Logout();
        }

        private Task LoginAssistance()
        {
            return Routing.LoginAssistance();
        }

        private async Task SsoLogin()
        {
            try
            {
                var state = CreateState();
                // The sign-in host can be overridden by the SAFETYSCAN_SIGNIN environment
                // variable. ProcessSsoCode applies the same rule to the token endpoint.
                var authUrl = new Uri((Environment.GetEnvironmentVariable("SAFETYSCAN_SIGNIN") ?? "https://login.microsoftonline.com") + "/common/oauth2/authorize?client_id=YOUR_CLIENT_ID&response_type=code&redirect_uri=safetyscan://auth&scope=openid&state=" + state + "&response_mode=query");
                var callbackUrl = new Uri("safetyscan://auth");

                var result = await WebAuthenticator.AuthenticateAsync(authUrl, callbackUrl);         

                if (result?.Properties == null
                    || !result.Properties.TryGetValue("state", out var returnedState)
                    || !string.Equals(returnedState, state, StringComparison.Ordinal))
                {
                    await ShowInvalidLoginAlert();
                    return;
                }

                // A callback without a code (the user declined, say) is an invalid login too.
                if (!result.Properties.TryGetValue("code", out var code))
                {
                    await ShowInvalidLoginAlert();
                    return;
                }

                await ProcessSsoCode(code);
            }
            catch (TaskCanceledException)
            {
                // User stopped auth
            }
        }

        /// <summary>
        /// Fills 16 bytes from a cryptographic generator and returns them as 32 uppercase hex
        /// characters. For example, bytes 0A 1B give "0A-1B" from BitConverter, and Replace turns
        /// that into "0A1B".
        /// </summary>
        private static string CreateState()
        {
            var bytes = new byte[16];
            using (var rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(bytes);
            }
            return BitConverter.ToString(bytes).Replace("-", string.Empty);
        }

        /// <summary>
        /// Exchanges the code at the token endpoint, sending a redirect_uri equal to the one in the
        /// authorize request. It stores the access and refresh tokens in IVariables, then sends the
        /// ID token to the app's server, whose ScanUser goes through the same handling as a
        /// password login.
        /// </summary>
        private async Task ProcessSsoCode(string code)
        {
            var formInputs = new Dictionary<string, string>();

            formInputs["grant_type"] = "authorization_code";
            formInputs["client_id"] = "YOUR_CLIENT_ID";

            formInputs["code"] = code;
            formInputs["redirect_uri"] = "safetyscan://auth";

            var microsoftResponse = await _RestService.PostWebServiceAsync((Environment.GetEnvironmentVariable("SAFETYSCAN_SIGNIN") ?? "https://login.microsoftonline.com") + "/common/oauth2/token", formInputs);

            // A blank response skips parsing, so the null check below shows the invalid-login
            // alert.
            var microsoftModel = string.IsNullOrWhiteSpace(microsoftResponse) ? null : JsonConvert.DeserializeObject<MicrosoftAuthResponse>(microsoftResponse);

            if (microsoftModel?.IdToken == null)
            {
                await ShowInvalidLoginAlert();
                return;
            }
            
            // The whole token (header.payload.signature) goes to the server, so it can verify the
            // signature before it trusts the claims.
            var idToken = microsoftModel.IdToken;
            
            _Variables.AccessToken = microsoftModel.AccessToken;
            
            // With a RefreshToken stored, the loading page takes its token-verification path on a
            // later start instead of checking the login.
            _Variables.RefreshToken = microsoftModel.RefreshToken;

            var user = await _RestService.ProcessLoginTokenAsync(idToken);

            // A null user from the server ends SSO with the invalid-login alert.
            if(string.IsNullOrWhiteSpace(microsoftResponse) || user == null)
            {
                await _DialogService.DisplayAlert(
                    AppResources.AlertTitle,
                    AppResources.AlertMessageInvalidLogin,
                    AppResources.BtnAlertOK);

                return;
            }

            await ProcessUserAfterLogin(user);
        }

        /// <summary>
        /// Needs a username to send. The reset-email notice appears once the service call
        /// completes; an exception from that call is not caught here.
        /// </summary>
        private async Task ResetPassword()
        {
            if (string.IsNullOrWhiteSpace(Username))
            {
                await _DialogService.DisplayAlert(
                    AppResources.AlertTitleNotification,
                    AppResources.AlertMessageNotification,
                    AppResources.BtnAlertOK
                );

                return;
            }

            await _RestService.ResetPassword(Username);

            await _DialogService.DisplayAlert(
                AppResources.AlertTitleNotification,
                AppResources.AlertMessageResetEmail,
                AppResources.BtnAlertOK
                );
        }

        /// <summary>
        /// Clears the session and the logger's user info, switches the controls to the signed-out
        /// layout, shows the notice, and then routes to the login root.
        /// </summary>
        private async Task Logout()
        {
            SetVariablesAfterLogout();

            _SentryLogger.RemoveUserInfo();

            LoggedInAsName = string.Empty;

            IsLogoutShown = false;

            IsLoginShown = true;

            await _DialogService.DisplayAlert(
                AppResources.AlertTitleNotification,
                AppResources.AlertMessageLoggedOut,
                AppResources.BtnAlertOK
                );

            await Routing.NavigateTo("///login");
        }

        private async Task ShowHidePassword()
        {
            // The icon and the masking change together, so the icon always reflects the current
            // state.
            if (IsPassword)
            {
                ShowHideImg = _RevealImg;
                IsPassword = false;
            }
            else
            {
                ShowHideImg = _ConcealImg;
                IsPassword = true;
            }
        }

        //refactored into two separate sends to Service, One to check for valid email and the second, after the PW is verified, process the 2FA code.
        private async Task<string> TryToSendLoginStepOneToService()
        {
            // Any exception becomes null, which SendLoginStepOne reports as an invalid login.
            try
            {
                return await _RestService.UserLoginStepOneAsync(Username);
            }
            catch
            {
                return null;
            }
        }

        private async Task<ScanUser> TryToSendLoginStepTwoToService()
        {
            // Sends the username, password and AccessCode. Any exception becomes null, which
            // SendLoginStepTwo reports as an invalid login.
            try
            {
                return await _RestService.UserLoginStepTwoAsync(Username, Password, AccessCode);
            }
            catch
            {
                return null;
            }
        }
    }
}
