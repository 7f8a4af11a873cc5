/*
 * Drives the running app through its login flows and checks what the user sees afterwards: which
 * alert shows, whether the user stays signed out, and which page the Shell ends on. Each test
 * calls StartAsync, gets a view model with Vm, runs anything that touches view models, commands or
 * the Shell through OnMain, and then reads the recorded Alerts. Some tests replace a server
 * endpoint with ReplaceServerAsync before acting, so the app gets a chosen reply. Variables is
 * looked up in the Splat locator on every access, so each test reads the instance registered at
 * that moment.
 */
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using SafetyScan.LocalizationResources;
using SafetyScan.Models;
using SafetyScan.Services;
using SafetyScan.ViewModels;
using Splat;
using Xamarin.Forms;
using Xunit;
using static SafetyScan.Tests.AppDriver;

namespace SafetyScan.Tests
{
    public class LoginRuleTests
    {
        /// <summary>
        /// Looked up on each use rather than cached, so a test always reads the IVariables the
        /// locator holds at the time of the call.
        /// </summary>
        static IVariables Variables => Locator.Current.GetService<IVariables>();

        /// <summary>
        /// A null key gives the empty string, so a row with no title expects the alert to start
        /// with " | " followed by its message text.
        /// </summary>
        static string Text(string key) => key == null ? "" : AppResources.ResourceManager.GetString(key);

        /// <summary>
        /// Each row gives credentials, an optional access code and the resource keys of the
        /// expected title and message. Every row ends in exactly one alert and no sign-in. The
        /// trailing comments name the server reply that leads to each alert.
        /// </summary>
        [Theory]
        [InlineData("", "x", null, null, "AlertMessageEnterEmail")]
        [InlineData("inspector@example.com", "", null, null, "AlertMessageEnterPassword")]
        [InlineData("nobody@example.com", "x", null, "AlertTitle", "AlertMessageInvalidLogin")]            // step one "Invalid"
        [InlineData("inspector@example.com", "wrong", null, "AlertTitle", "AlertMessageInvalidLogin")]     // step two "Invalid"
        [InlineData("sso.user@example.com", "x", null, "AlertTitleAccount", "AlertMessageAccount")]        // "Valid Account - Use SSO"
        [InlineData("contact@example.com", "x", null, "AlertTitleAccount", "AlertMessageAccount")]         // "Valid Account - No Username"
        [InlineData("inspector@example.com", "Passw0rd!", null, "AlertTitleAccessCode", "AlertMessageAccessCode")]   // "New Device"
        [InlineData("inspector@example.com", "Passw0rd!", "000000", "AlertTitleInvalidCode", "AlertMessageInvalidCode")]
        [InlineData("onhold@example.com", "Passw0rd!", null, "AlertTitleOnHold", "AlertMessageOnHold")]
        [InlineData("expired@example.com", "Passw0rd!", null, "AlertTitleExpiredAccount", "AlertMessageExpiredAccount")]
        [InlineData("lapsed@example.com", "Passw0rd!", null, "AlertTitleExpiredAccount", "AlertMessageEntitled")]    // "Expired Account"
        public async Task LoginReplyShowsItsAlertAndStaysSignedOut(string user, string password, string code, string title, string message)
        {
            await StartAsync();
            var login = await Vm<LoginViewModel>();
            // All three fields are set in one main-thread step before the command runs, so the
            // command sees the whole set, including a null access code.
            await OnMain(() => { login.Username = user; login.Password = password; login.AccessCode = code; });
            await OnMain(() => login.LoginCommand.ExecuteAsync());
            // Assert.Single requires exactly one alert and returns it. StartsWith lets the alert
            // carry more text after the title and message, such as its button.
            Assert.StartsWith($"{Text(title)} | {Text(message)}", Assert.Single(Alerts));
            // Only the new-device reply should reveal the access-code field. Every other row,
            // including the rejected code, expects it to stay hidden.
            Assert.Equal(title == "AlertTitleAccessCode", login.IsAccessCodeShown);
            // Auth stays 0 on every row, so none of these replies counts as signing in.
            Assert.Equal(0, Variables.Auth);
            Assert.Equal("LoginPage", await OnMain(() => Shell.Current.CurrentPage.GetType().Name));
        }

        [Fact]
        public async Task SecondLoginTapWhileTheFirstRunsDoesNothing()
        {
            await StartAsync();
            var login = await Vm<LoginViewModel>();
            // This account's reply always produces one alert, so any extra alert could only come
            // from the second tap.
            await OnMain(() => { login.Username = "onhold@example.com"; login.Password = Password; });
            // Both executions start in the same main-thread step, before either has finished. A
            // single alert shows the second one was ignored rather than queued.
            await OnMain(() => Task.WhenAll(login.LoginCommand.ExecuteAsync(), login.LoginCommand.ExecuteAsync()));
            Assert.Single(Alerts);
        }

        // A bare reply comes from a server in the stand-in's place: one that is no JSON string tells the request failed.
        [Theory]
        [InlineData("", "AlertMessageNotification", "")]                                           // no request
        [InlineData("nobody@example.com", "AlertMessageEmailNotFound", "nobody@example.com")]     // "error"
        [InlineData("onhold@example.com", "AlertMessageVerification", "")]                         // "Success-Verification"
        [InlineData("inspector@example.com", "AlertMessageLoginAssistance", "inspector@example.com", "Sent")]
        [InlineData("inspector@example.com", "AlertMessageLoginAssistance", "inspector@example.com", "null")]
        public async Task LoginHelpReplyShowsItsAlert(string email, string message, string entryAfter, string bareReply = null)
        {
            await StartAsync();
            // Only the last two rows replace the endpoint. Their reply is wrapped in an XML string
            // element, and both "Sent" and "null" expect the assistance message. The other rows
            // use the server's normal replies for their address.
            if (bareReply != null)
                await ReplaceServerAsync(app => app.MapPost("/SafetyScan.asmx/LoginHelp", () => Results.Text($"<string>{bareReply}</string>", "text/xml")));
            var login = await Vm<LoginViewModel>();
            await OnMain(() => login.LoginAssistanceCommand.ExecuteAsync());
            await WaitForPage("LoginAssistance");
            var page = await OnMain(() => Shell.Current.CurrentPage);
            var entry = await OnMain(() => page.FindByName<Entry>("EmailEntry"));
            // The entry text is set and the button clicked in one step, so the click reads the new
            // text. Click finds the button by its localized caption.
            await OnMain(() => { entry.Text = email; LoginJobTests.Click(page, AppResources.BtnEmailCredentials); });
            // The reply comes back asynchronously after the click, so the test polls until an
            // alert is recorded instead of asserting at once.
            await WaitFor(() => Alerts.Count > 0, "LoginHelp alert");
            // Every outcome, even when no request is made, shows the notification title and an OK
            // button. Only the message changes.
            Assert.Equal($"{AppResources.AlertTitleNotification} | {Text(message)} | OK", LastAlert());
            // The verification row expects the entry cleared. The not-found row and both
            // replaced-reply rows expect the typed address to be kept.
            Assert.Equal(entryAfter, await OnMain(() => entry.Text));
        }

        // The sign-in service sends the user back with an error and no code (consent declined, say).
        [Fact]
        public async Task SsoCallbackWithoutACodeShowsInvalidLogin()
        {
            await StartAsync();
            // The authorize endpoint redirects straight back with an error and echoes the caller's
            // own state, so the app gets a well-formed callback that carries no code.
            await ReplaceServerAsync(app => app.MapGet("/common/oauth2/authorize", (string redirect_uri, string state) =>
                Results.Redirect($"{redirect_uri}?error=access_denied&state={state}")));
            var login = await Vm<LoginViewModel>();
            await OnMain(() => login.SsoLoginCommand.ExecuteAsync());
            Assert.StartsWith($"{AppResources.AlertTitle} | {AppResources.AlertMessageInvalidLogin}", Assert.Single(Alerts));
            Assert.Equal(0, Variables.Auth);
        }

        [Fact]
        public async Task VariablesHoldTheUserAfterLoginAndClearOnLogout()
        {
            await StartAsync();
            var v = Variables;
            // The refresh token is set beforehand because LoadVariablesAfterSuccessfulLogin is not
            // given one. The Logout check then shows that Logout clears it too.
            v.RefreshToken = "rt.x";
            v.LoadVariablesAfterSuccessfulLogin(new ScanUser
            {
                AccountId = "7", ScanUserId = "101", UserName = "ivy", Password = "pw", Email = "ivy@example.com", FirstName = "Ivy", LastName = "Inspector",
                UUID = "phone-id", TabletUUID = "tablet-id", AllowEdit = "Y", AllowReplace = "N",
            }, "session");
            // The string ids in ScanUser are read back as ints: AccountId "7" becomes 7 and
            // ScanUserId "101" becomes 101. Auth becomes 1, and the full name joins the first and
            // last names with a space.
            Assert.Equal((1, 7, 101, "phone-id", "ivy", "pw", "ivy@example.com"), (v.Auth, v.AccountID, v.ScanUserId, v.UUID, v.UsersLogin, v.PassCode, v.UsersEmail));
            Assert.Equal(("Ivy Inspector", "Y", "N", "session"), (v.UsersFullName, v.AllowEditAsset, v.AllowReplaceAsset, v.SessionToken));

            v.Logout();
            // Logout resets each field to its own fixed value rather than one shared default:
            // AccountID goes to -1, ScanUserId to 0, and UUID to "xxxxxx" instead of empty.
            Assert.Equal((0, -1, 0, "xxxxxx", "", "", ""), (v.Auth, v.AccountID, v.ScanUserId, v.UUID, v.UsersLogin, v.PassCode, v.UsersEmail));
            // SessionToken goes to null, while RefreshToken and the other strings go to the empty
            // string.
            Assert.Equal(("", "", "", null, ""), (v.UsersFullName, v.AllowEditAsset, v.AllowReplaceAsset, v.SessionToken, v.RefreshToken));
        }

        /// <summary>
        /// Each row posts to a path on the running server and gives two expectations: what
        /// PostWebServiceAsync returns, and the message the unauthorized command receives, if any.
        /// Only the 401 row runs the command. The 404 and 400 rows both return null without running
        /// it.
        /// </summary>
        [Theory]
        [InlineData("/SafetyScan.asmx/LoginHelp", "\"Sent\"", null)]     // 200: the JSON inside the XML
        [InlineData("/SafetyScan.asmx/GetMenu", null, "Unauthorized")]  // 401
        [InlineData("/SafetyScan.asmx/NoSuchMethod", null, null)]       // 404
        [InlineData("/common/oauth2/token", null, null)]                // 400
        public async Task RestServiceStripsXmlAndRunsUnauthorizedCommandOnlyOn401(string path, string reply, string unauthorized)
        {
            await StartAsync();
            // The session token is set to a value the server rejects for GetMenu, which gives the
            // 401 row.
            Variables.SessionToken = "revoked";
            string ran = null;
            // The command records the message it is given, so ran stays null unless RestService
            // executes it.
            var rest = new RestService(Variables, new Command<string>(m => ran = m));
            // On 200 the XML wrapper is stripped and the JSON inside is returned unchanged, quotes
            // included.
            Assert.Equal(reply, await rest.PostWebServiceAsync(Url + path, new Dictionary<string, string> { ["email"] = User }));
            Assert.Equal(unauthorized, ran);
        }

        // An action the app does not know adds no item.
        [Fact]
        public async Task ShellMenuFromDatabaseHasSettingsLast()
        {
            await StartAsync();
            // The stored menu is dropped first, so only the actions saved below are present.
            await App.Database.DropMenuAsync();
            // The list holds a repeated action that the app doesn't map to a title. The expected
            // titles show one item per known action, and settings comes last even though it is
            // saved second.
            foreach (var action in new[] { "reports", "settings", "docs", "safetyscan", "reports" })
                await App.Database.SaveMenuAsync(new Models.MenuItem { Action = action });
            // The Shell items are rebuilt from the database here, so this must run after the
            // saves.
            await OnMain(() => ((AppShell)Shell.Current).ReLoadMenuFromDB());
            Assert.Equal(new[] { "Safety Docs", "SafetyScan", "Settings" }, await OnMain(() => Shell.Current.Items.Select(i => i.Title).ToList()));
        }

        [Theory]
        [InlineData(0, "//main", "LoginPage")]
        [InlineData(1, "//main", "MainPage")]
        public async Task ShellGuardKeepsSignedOutUserOnLogin(int auth, string route, string page)
        {
            await StartAsync();
            // Auth is set directly instead of logging in, so the route guard alone decides the
            // page: with 0 the main route lands on LoginPage, with 1 on MainPage.
            Variables.Auth = auth;
            await OnMain(() => Shell.Current.GoToAsync(route));
            Assert.Equal(page, await OnMain(() => Shell.Current.CurrentPage.GetType().Name));
        }
    }
}
