/*
 * These tests check asset rules by driving the running app. Each test calls view model commands
 * and Shell navigation on the main thread, then checks three things: the recorded alerts and
 * toasts, the type of the current page, and the asset as IRestService returns it afterwards.
 * Lookup failures are injected by naming a service call in RestProxy.Failing. Tests that change
 * process-wide settings, such as the default culture or an environment variable, reset them in a
 * finally block so that later tests do not inherit them.
 */
using System.Globalization;
using SafetyScan.Controls;
using SafetyScan.LocalizationResources;
using SafetyScan.Services;
using SafetyScan.ViewModels;
using SkiaSharp;
using Splat;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;
using Xunit;
using static SafetyScan.Tests.AppDriver;
using static SafetyScan.Tests.AssetJobTests;

namespace SafetyScan.Tests
{
    public class AssetRuleTests
    {
        /// <summary>
        /// Each row sets a name and a tag, then gives the expected last alert as title, message and
        /// button joined by " | ". Whitespace counts as missing, so a name of " " yields "Name is
        /// required.". With both fields blank, both lines appear, each ending in "\r\n". The last
        /// row passes the local checks but uses a tag that is already held, so the server's refusal
        /// is shown in the Error alert.
        /// </summary>
        [Theory]
        [InlineData(" ", "FE-1002", "Please correct the following: | Name is required.\r\n | OK")]
        [InlineData("Lobby", "", "Please correct the following: | Barcode tag is required.\r\n | OK")]
        [InlineData("", " ", "Please correct the following: | Name is required.\r\nBarcode tag is required.\r\n | OK")]
        [InlineData("Lobby", "FE-1001", "Error | Tag ID FE-1001 is already in use. | OK")]
        public async Task EditAssetSaveRefusesAnEmptyNameOrTagAndShowsTheServersError(string name, string tag, string alert)
        {
            // The editor is reached through the details page's command, so it starts loaded with
            // FE-1002's stored values.
            var details = await DetailsAsync("FE-1002");
            await OnMain(() => details.EditAssetCommand.ExecuteAsync());
            var edit = await EditorAsync();
            await OnMain(() => { edit.Name = name; edit.AssetTag = tag; });
            await OnMain(() => edit.SaveCommand.ExecuteAsync());
            Assert.Equal(alert, LastAlert());
            // After a refused save the editor stays on screen and the stored name is unchanged, so
            // nothing was written.
            Assert.Equal("EditAssetPage", await OnMain(() => Shell.Current.CurrentPage.GetType().Name));
            Assert.Equal("Fire Extinguisher - Lobby", (await Locator.Current.GetService<IRestService>().GetAsset("FE-1002")).Name);
        }

        /// <summary>
        /// When confirmed, the app moves to the details page and the old asset's status becomes
        /// "R". When declined, it stays on the replace page and the status remains "A".
        /// </summary>
        [Theory]
        [InlineData(true, "AssetDetailsPage", "R")]
        [InlineData(false, "ReplaceAssetPage", "A")]
        public async Task ReplaceByAFoundAssetOnlyWhenConfirmed(bool confirm, string page, string oldStatus)
        {
            var replace = await ReplaceLookupAsync("FL-3002", "FL-3003");
            // After the replacement tag is found, the lookup panel hides and the found asset's
            // name is shown instead.
            Assert.Equal((false, true, "Forklift #3 (spare)"), (replace.IsLookupShown, replace.IsReplacementInfoShown, replace.ReplacementName));

            // Answer supplies the reply to the confirmation prompt that ReplaceCommand raises.
            Answer = (title, message) => confirm;
            await OnMain(() => replace.ReplaceCommand.ExecuteAsync());
            await WaitForPage(page);
            Assert.Equal(confirm, Saw("Toast: Asset replaced."));
            Assert.Equal(oldStatus, (await Locator.Current.GetService<IRestService>().GetAsset("FL-3002")).AssetStatus);
        }

        // A lookup that fails (the server out of reach) shows a connection error and offers no new asset.
        [Theory]
        [InlineData("FindAssetPage")]
        [InlineData("ReplaceAssetPage")]
        public async Task FailedLookupShowsAConnectionErrorAndOffersNoNewAsset(string page)
        {
            // Both pages expose their lookup through the same command interface, so the failing
            // path below is shared.
            IAsyncCommand lookup;
            if (page == "FindAssetPage")
            {
                var find = await LookupAsync(null);
                lookup = find.LookupCommand;
                await OnMain(() => find.AssetTag = "FL-3003");
            }
            else
            {
                var replace = await ReplaceLookupAsync("FL-3002", null);
                lookup = replace.LookupCommand;
                await OnMain(() => replace.AssetTagToLookup = "FL-3003");
            }
            // The failure is added after the page is set up, so only the lookup run below meets a
            // failing GetAsset.
            RestProxy.Failing.Add("GetAsset");
            await OnMain(() => lookup.ExecuteAsync());
            Assert.Equal($"{AppResources.AlertTitleConnection} | {AppResources.AlertMessageConnection} | OK", LastAlert());
            // A failed call must not be taken for an unknown tag, because that case would offer to
            // create a new asset.
            Assert.DoesNotContain(Alerts, a => a.StartsWith("Asset Not Found"));
            Assert.Equal(page, await OnMain(() => Shell.Current.CurrentPage.GetType().Name));
            // IsBusy must be cleared on the failure path as well, or the page would stay locked.
            Assert.False(await OnMain(() => ((ViewModels.BaseViewModel)Shell.Current.CurrentPage.BindingContext).IsBusy));
        }

        [Fact]
        public async Task ReplaceShowsTheReplacementWhenFetchingItAgainFails()
        {
            var replace = await ReplaceLookupAsync("FL-3002", "FL-3003");
            // GetAsset fails only after the replacement was found, so only the fetch made after
            // replacing fails. The details page must still show the replacement's tag.
            RestProxy.Failing.Add("GetAsset");
            Answer = (title, message) => true;
            await OnMain(() => replace.ReplaceCommand.ExecuteAsync());
            await WaitForPage("AssetDetailsPage");
            Assert.True(Saw("Toast: Asset replaced."));
            Assert.Equal("FL-3003", (await Vm<AssetDetailsViewModel>()).BarcodeTag);
        }

        // Replacing an asset by itself: the server's refusal shows, not "Asset replaced.".
        [Fact]
        public async Task RefusedReplaceShowsTheServersReply()
        {
            var replace = await ReplaceLookupAsync("FL-3002", "FL-3002");
            Answer = (title, message) => true;
            await OnMain(() => replace.ReplaceCommand.ExecuteAsync());
            // Only the start of the alert is fixed, because its button text is not part of the
            // rule.
            Assert.StartsWith("Error | Asset not found | ", LastAlert());
            Assert.False(Saw("Toast: Asset replaced."));
            Assert.Equal("ReplaceAssetPage", await OnMain(() => Shell.Current.CurrentPage.GetType().Name));
        }

        // Back on the editor from another menu item, its fields kept: it is not left busy.
        [Fact]
        public async Task EditorShownAgainIsNotBusy()
        {
            var details = await DetailsAsync("FE-1002");
            await OnMain(() => details.EditAssetCommand.ExecuteAsync());
            var edit = await EditorAsync();
            // The test waits for the first load to finish, so the later IsBusy check concerns
            // showing the page again, not loading it.
            await WaitFor(() => !edit.IsBusy, "editor loaded");
            // Items[1] switches to another flyout item, and Items[0] comes back to the editor,
            // which keeps its fields.
            await OnMain(() => Shell.Current.CurrentItem = Shell.Current.Items[1]);
            await WaitForPage("SafetyDocsPage");
            await OnMain(() => Shell.Current.CurrentItem = Shell.Current.Items[0]);
            await WaitFor(() => Shell.Current.CurrentPage is Views.EditAssetPage, "editor again");
            // The pause gives any handler that runs on appearing time to set IsBusy before the
            // check.
            await Task.Delay(300);
            Assert.False(await OnMain(() => edit.IsBusy));
        }

        // A device whose culture writes decimal commas: the map link keeps decimal points.
        [Fact]
        public async Task MapLinkKeepsDecimalPointsOnACommaCulture()
        {
            var details = await DetailsAsync("FE-1002");
            await OnMain(() => details.EditAssetCommand.ExecuteAsync());
            var edit = await EditorAsync();
            // Threads without their own culture take this default. Under es-ES, 41.5 formats as
            // "41,5", so any formatting that follows the current culture would break the expected
            // URL.
            CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("es-ES");
            Environment.SetEnvironmentVariable("SAFETYSCAN_LOCATION", "41.5,-87.25");
            try
            {
                var button = (await Find<Button>()).Single(b => b.Text == "Get Location");
                await OnMain(() => ((IButtonController)button).SendClicked());
                await WaitFor(() => edit.GeoLocation != null, "position");
                // The URL must carry the same numbers as the variable, written with points.
                Assert.Contains("lat=41.5&lon=-87.25&", edit.GeoLocationMapUrl);
            }
            finally
            {
                // These are reset in finally so that a failed assertion does not leave the culture
                // or the location set for later tests.
                CultureInfo.DefaultThreadCurrentCulture = null;
                Environment.SetEnvironmentVariable("SAFETYSCAN_LOCATION", null);
            }
        }

        [Fact]
        public async Task DecliningANewAssetForAnUnknownReplacementTagKeepsTheLookup()
        {
            var replace = await ReplaceLookupAsync("FL-3002", "NO-SUCH-TAG");
            Assert.StartsWith("Asset Not Found | ", LastAlert());
            // After the not-found alert, the lookup panel is still shown, no replacement info
            // appears, and the page is not busy.
            Assert.Equal((true, false, false), (replace.IsLookupShown, replace.IsReplacementInfoShown, replace.IsBusy));
            Assert.Equal("ReplaceAssetPage", await OnMain(() => Shell.Current.CurrentPage.GetType().Name));
        }

        /// <summary>No picture (capture cancelled) or a picture without a barcode: nothing is scanned or looked up.</summary>
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public async Task ScanWithoutABarcodeLooksNothingUp(bool blankPicture)
        {
            var find = await LookupAsync(null);
            // Earlier alerts are removed under the list's lock, so the Assert.Empty below sees
            // only what the scan raised.
            lock (Alerts) Alerts.Clear();
            // The process id in the file name keeps separate test processes from writing the same
            // file.
            var path = Path.Combine(Path.GetTempPath(), $"blank-{Environment.ProcessId}.png");
            // A 200x100 all-white PNG holds no barcode to decode.
            using (var bitmap = new SKBitmap(200, 100))
            using (var file = File.Create(path))
            {
                bitmap.Erase(SKColors.White);
                bitmap.Encode(file, SKEncodedImageFormat.Png, 100);
            }
            // When false, the variable is cleared, which is the cancelled-capture case. When true,
            // it points at the blank picture.
            Environment.SetEnvironmentVariable("SAFETYSCAN_CAMERA_FILE", blankPicture ? path : null);
            try
            {
                var scanner = (await Find<BarcodeScanner>()).Single();
                // The scanner's content is a button, and clicking it starts the capture.
                await OnMain(() => ((IButtonController)scanner.Content).SendClicked());
            }
            finally { Environment.SetEnvironmentVariable("SAFETYSCAN_CAMERA_FILE", null); }
            Assert.Null(find.ScannedAssetTag);
            Assert.Empty(Alerts);
            Assert.Equal("FindAssetPage", await OnMain(() => Shell.Current.CurrentPage.GetType().Name));
        }

        /// <summary>
        /// The device stand-in's display (1080x1920 px at density 2.625, 411x731 dp) is within the
        /// 460x768 dp limits, so the app loads the small-device styles. The stand-in has one fixed
        /// display, so the general-style branch cannot be reached here.
        /// </summary>
        [Fact]
        public async Task ASmallDisplayGetsTheSmallDeviceStyles()
        {
            await StartAsync();
            // The style checks below rely on this branch having been taken at start-up.
            Assert.True(App.IsASmallDevice());
            var merged = await OnMain(() => Application.Current.Resources.MergedDictionaries.ToList());
            Assert.Contains(DevicesStyleSmall.SharedInstance, merged);
            Assert.DoesNotContain(DevicesStyleGeneral.SharedInstance, merged);
        }

        [Fact]
        public async Task StyledLabelGetsThePrimaryFont()
        {
            await StartAsync();
            // The label is built on the main thread. It takes the Standard_Label style by key, and
            // the font comes from that style.
            Assert.Equal("Arial", await OnMain(() => new Label { Style = (Style)DevicesStyleGeneralValvoto.SharedInstance["Standard_Label"] }.FontFamily));
        }
    }
}
