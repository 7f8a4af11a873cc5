/*
 * These tests cover sign-in and sign-out: start-up, access-code and SSO login, password reset and
 * login assistance, logout from Settings, returning users, and being signed out after a refused
 * request. They check the session values held in IVariables, the menu saved to App.Database, the
 * flyout items built from that menu, and the alerts raised. Click is internal so the other test
 * classes can press a button by its text.
 */
using SafetyScan.LocalizationResources;
using SafetyScan.ViewModels;
using Splat;
using Xamarin.Forms;
using Xunit;
using static SafetyScan.Tests.AppDriver;

namespace SafetyScan.Tests
{
    public class LoginJobTests
    {
        /// <summary>
        /// This is looked up each time, so it always reads the currently registered variables.
        /// </summary>
        static IVariables Variables => Locator.Current.GetService<IVariables>();

        /// <summary>Opens the flyout's last item, Settings: the login page with the logout link.</summary>
        static async Task<LoginViewModel> OpenSettings()
        {
            await OnMain(() => Shell.Current.CurrentItem = Shell.Current.Items.Last());
            // Waiting for IsLogoutShown tells the signed-in Settings view apart from a plain login
            // page.
            await WaitFor(() => Shell.Current.CurrentPage.BindingContext is LoginViewModel { IsLogoutShown: true }, "settings");
            return await Vm<LoginViewModel>();
        }

        static async Task SsoLogin()
        {
            await StartAsync();
            var login = await Vm<LoginViewModel>();
            await OnMain(() => login.SsoLoginCommand.ExecuteAsync());
            await WaitForPage("MainPage");
        }

        [Fact]
        public async Task StartShowsLoadingThenLogin()
        {
            await StartAsync();
            // Saw reports that the loading page was shown before the login form.
            Assert.True(Saw("Page: LoadingPage"));
            Assert.True(await OnMain(() => ((LoginViewModel)Shell.Current.CurrentPage.BindingContext).IsLoginShown));
        }

        [Fact]
        public async Task LoginOnNewDeviceWithAccessCodeOpensMainWithServerMenu()
        {
            await LoginAsync();
            // A new device is asked for an access code during login.
            Assert.Contains(Alerts, a => a.StartsWith("Access Code"));
            // The server's menu actions are stored in order and become the flyout titles in that
            // same order.
            Assert.Equal(new[] { "safetyscan", "docs", "settings" }, (await App.Database.GetMenuAsync()).Select(m => m.Action));
            var titles = await OnMain(() => Shell.Current.Items.Select(i => i.Title).ToList());
            Assert.Equal(new[] { "SafetyScan", "Safety Docs", "Settings" }, titles);
        }

        [Fact]
        public async Task SsoLoginSignsInTheSsoUserAndKeepsTheRefreshToken()
        {
            await SsoLogin();
            Assert.StartsWith(AppResources.AlertTitleLoginSuccess, LastAlert());
            Assert.Equal("sso.user@example.com", Variables.UsersLogin);
            // The refresh token is kept with its "rt." prefix, next to a non-empty session token.
            Assert.StartsWith("rt.", Variables.RefreshToken);
            Assert.False(string.IsNullOrEmpty(Variables.SessionToken));
        }

        [Fact]
        public async Task ResetPasswordAndLoginAssistance()
        {
            await StartAsync();
            var login = await Vm<LoginViewModel>();
            // Without a username, the reset only raises a notification. Once a username is set, it
            // reports that a reset email was sent.
            await OnMain(() => login.ResetPasswordCommand.ExecuteAsync());
            Assert.Equal($"{AppResources.AlertTitleNotification} | {AppResources.AlertMessageNotification} | OK", LastAlert());
            await OnMain(() => login.Username = User);
            await OnMain(() => login.ResetPasswordCommand.ExecuteAsync());
            Assert.Equal($"{AppResources.AlertTitleNotification} | {AppResources.AlertMessageResetEmail} | OK", LastAlert());

            await OnMain(() => login.LoginAssistanceCommand.ExecuteAsync());
            await WaitForPage("LoginAssistance");
            var page = await OnMain(() => (Views.LoginAssistance)Shell.Current.CurrentPage);
            // The alert count is taken first so that the wait below detects a new alert rather
            // than an older one.
            var n = Alerts.Count;
            await OnMain(() => { page.FindByName<Entry>("EmailEntry").Text = User; Click(page, AppResources.BtnEmailCredentials); });
            await WaitFor(() => Alerts.Count > n, "LoginHelp alert");
            Assert.Equal($"{AppResources.AlertTitleNotification} | {AppResources.AlertMessageEmailSent} | OK", LastAlert());
            // The email field is cleared after the credentials are sent.
            Assert.Equal("", await OnMain(() => page.FindByName<Entry>("EmailEntry").Text));

            // Console output is captured to read the composed support email, and it is restored in
            // finally so later tests still write to the real console.
            var console = Console.Out;
            var mail = new StringWriter();
            Console.SetOut(mail);
            try { await OnMain(() => Click(page, AppResources.BtnEmailSupport)); }
            finally { Console.SetOut(console); }
            Assert.Contains("Email: to support@helpdesk.example", mail.ToString());

            await OnMain(() => Click(page, AppResources.BtnClose));
            // The wait covers both the modal closing and the login page becoming current.
            await WaitFor(() => Shell.Current.CurrentPage is Views.LoginPage && Shell.Current.Navigation.ModalStack.Count == 0, "login assistance closed");
        }

        /// <summary>
        /// Single throws when no button, or more than one, has the text, so labels must be unique
        /// on the page. SendClicked raises Clicked and runs the button's command, as a tap would.
        /// </summary>
        internal static void Click(Page page, string text) =>
            ((IButtonController)page.Descendants().OfType<Button>().Single(b => b.Text == text)).SendClicked();

        [Fact]
        public async Task ShowHidePasswordAndLogout()
        {
            await LoginAsync();
            var settings = await OpenSettings();
            await OnMain(() => settings.LogoutCommand.ExecuteAsync());
            Assert.Equal($"{AppResources.AlertTitleNotification} | {AppResources.AlertMessageLoggedOut} | OK", LastAlert());
            await WaitForPage("LoginPage");
            // Logout resets Auth to 0, the login to empty and the session token to null.
            Assert.Equal((0, "", null), (Variables.Auth, Variables.UsersLogin, Variables.SessionToken));
            Assert.True(settings.IsLoginShown && !settings.IsLogoutShown);

            // The first toggle reveals the password and shows the reveal image, and the second
            // hides it again.
            await OnMain(() => settings.ShowHidePasswordCommand.ExecuteAsync());
            Assert.Equal((false, "reveal.png"), (settings.IsPassword, settings.ShowHideImg));
            await OnMain(() => settings.ShowHidePasswordCommand.ExecuteAsync());
            Assert.Equal((true, "conceal.png"), (settings.IsPassword, settings.ShowHideImg));
        }

        [Theory]
        [InlineData(false, "inspector@example.com")]
        [InlineData(true, "sso.user@example.com")]
        public async Task ReturningUserLandsOnMain(bool sso, string user)
        {
            if (sso)
                await SsoLogin();
            else
                await LoginAsync();
            // The first session token is kept so the restart can be shown to issue a new one.
            var session = Variables.SessionToken;
            // Restarting as a known device signs in with no prompt and opens the main page.
            await StartAsync(newDevice: false, expectedPage: "MainPage");
            Assert.Empty(Alerts);
            Assert.Equal((1, user), (Variables.Auth, Variables.UsersLogin));
            Assert.NotEqual(session, Variables.SessionToken);
        }

        // The refused lookup is told as failed, not offered as a new asset; the user ends on the login page, signed out.
        [Fact]
        public async Task RefusedRequestLogsOutToLogin()
        {
            await LoginAsync();
            await OnMain(() => ((MainViewModel)Shell.Current.CurrentPage.BindingContext).AdhocInspectionCommand.ExecuteAsync());
            var find = await Vm<FindAssetViewModel>();
            // The token is revoked before the lookup, so the request is refused.
            Variables.SessionToken = "revoked";
            var n = Alerts.Count;
            await OnMain(() => { Shell.Current.CurrentPage.Descendants().OfType<Entry>().Single().Text = "FE-1002"; Click(Shell.Current.CurrentPage, AppResources.BtnLookup); });
            // Two alerts are expected, unauthorized and connection, and the page must no longer be
            // busy.
            await WaitFor(() => Alerts.Count == n + 2 && !find.IsBusy, "lookup done");
            await WaitForPage("LoginPage");
            Assert.Contains($"{AppResources.AlertUnauthorized} | Unauthorized | OK", Alerts);
            Assert.Contains($"{AppResources.AlertTitleConnection} | {AppResources.AlertMessageConnection} | OK", Alerts);
            Assert.DoesNotContain(Alerts, a => a.StartsWith(AppResources.AlertTitleNewAsset));
            Assert.False(Saw("Page: EditAssetPage"));
            // The refusal leaves the user signed out, with Auth at 0 and no session token.
            Assert.Equal((0, null), (Variables.Auth, Variables.SessionToken));
        }
    }
}
