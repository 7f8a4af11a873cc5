using SafetyScan.Controls;
using SafetyScan.Models;
using SafetyScan.Services;
using SafetyScan.ViewModels;
using SkiaSharp;
using Splat;
using Xamarin.Forms;
using Xunit;
using ZXing;
using static SafetyScan.Tests.AppDriver;

namespace SafetyScan.Tests
{
    public class AssetJobTests
    {
        /// <summary>
        /// This is resolved from Splat's locator on every access, so it is whatever service the app
        /// registered. Tests use it to set up server state behind the UI and to read back what a
        /// save stored.
        /// </summary>
        static IRestService Rest => Locator.Current.GetService<IRestService>();

        /// <summary>The controls of type T on the current page, in tree order.</summary>
        internal static Task<List<T>> Find<T>() where T : Element =>
            OnMain(() => Walk(Shell.Current.CurrentPage).OfType<T>().ToList());

        /// <summary>
        /// This is a depth-first, pre-order walk over logical children, so a parent always comes
        /// before its children. Find and the direct Entry, Image and Label lookups rely on that
        /// order, for example to take the first Image or the labels after "Tire condition".
        /// </summary>
        static IEnumerable<Element> Walk(Element e) =>
            new[] { e }.Concat(((IElementController)e).LogicalChildren.SelectMany(Walk));

        /// <summary>A PNG of a Code 128 barcode holding text, for the camera stand-in.</summary>
        internal static string BarcodePicture(string text)
        {
            // The pixel buffer is copied byte for byte into a Bgra8888 bitmap of the writer's own
            // width and height. The buffer therefore must hold exactly 4 bytes per pixel: for a
            // 400x120 result, that is 192000 bytes.
            var data = new BarcodeWriterPixelData { Format = BarcodeFormat.CODE_128, Options = new ZXing.Common.EncodingOptions { Width = 400, Height = 120 } }.Write(text);
            using var bitmap = new SKBitmap(new SKImageInfo(data.Width, data.Height, SKColorType.Bgra8888));
            System.Runtime.InteropServices.Marshal.Copy(data.Pixels, 0, bitmap.GetPixels(), data.Pixels.Length);
            // The process id and the text are both in the name, so two barcodes, or two test
            // processes, never write to the same file.
            var path = Path.Combine(Path.GetTempPath(), $"barcode-{Environment.ProcessId}-{text}.png");
            using (var file = File.Create(path)) bitmap.Encode(file, SKEncodedImageFormat.Png, 100);
            return path;
        }

        /// <summary>Logs in, opens Find Asset from the main page and looks the typed tag up (null: none).</summary>
        internal static async Task<FindAssetViewModel> LookupAsync(string tag, bool login = true)
        {
            // Passing login false lets a caller log in first and change server data before the
            // lookup, as the history test does.
            if (login) await LoginAsync();
            // The cast assumes the main page is current right after login, because its
            // AdhocInspectionCommand is what opens Find Asset.
            await OnMain(() => ((MainViewModel)Shell.Current.CurrentPage.BindingContext).AdhocInspectionCommand.ExecuteAsync());
            await WaitForPage("FindAssetPage");
            var find = await Vm<FindAssetViewModel>();
            // Only null skips the lookup. An empty string still runs it, which is how the find
            // test provokes the "Please enter an ID." alert.
            if (tag != null)
            {
                // The tag is set in its own main-thread call before the command runs, so the
                // lookup sees the new value.
                await OnMain(() => find.AssetTag = tag);
                await OnMain(() => find.LookupCommand.ExecuteAsync());
            }
            return find;
        }

        /// <summary>The details page of the asset found by its typed tag.</summary>
        internal static async Task<AssetDetailsViewModel> DetailsAsync(string tag, bool login = true)
        {
            await LookupAsync(tag, login);
            await WaitForPage("AssetDetailsPage");
            return await Vm<AssetDetailsViewModel>();
        }

        /// <summary>The replace page of the asset with the first tag, after looking up the second (null: none; alerts answered by answer).</summary>
        internal static async Task<ReplaceAssetViewModel> ReplaceLookupAsync(string tag, string replacementTag, Func<string, string, bool> answer = null)
        {
            var details = await DetailsAsync(tag);
            // Answer is set before the command runs, so any alert raised while opening the replace
            // page or during the lookup that follows is answered by this delegate.
            Answer = answer;
            await OnMain(() => details.ReplaceAssetCommand.ExecuteAsync());
            await WaitForPage("ReplaceAssetPage");
            var replace = await Vm<ReplaceAssetViewModel>();
            if (replacementTag != null)
            {
                await OnMain(() => replace.AssetTagToLookup = replacementTag);
                await OnMain(() => replace.LookupCommand.ExecuteAsync());
            }
            return replace;
        }

        /// <summary>The asset editor, once its pick lists are loaded.</summary>
        internal static async Task<EditAssetViewModel> EditorAsync()
        {
            await WaitForPage("EditAssetPage");
            var edit = await Vm<EditAssetViewModel>();
            // The editor is treated as ready only once SelectedStatus is set. Tests that read the
            // other Selected values right after this call depend on that wait.
            await WaitFor(() => edit.SelectedStatus != null, "pick lists");
            return edit;
        }

        /// <summary>The inspector completes the first checklist item of a new inspection today, through the app's service.</summary>
        static async Task CompleteInspectionTodayAsync(int assetId, int checklistId)
        {
            // Only the first checklist item is saved, which is enough to make the scan summary and
            // history count an inspection for today.
            var items = await Rest.GetInspection(assetId.ToString(), checklistId.ToString());
            await Rest.SaveInspection(items.Take(1).ToList(), true);
        }

        [Fact]
        public async Task MainPageShowsTheSummaryCounts()
        {
            await LoginAsync();
            var main = await Vm<MainViewModel>();
            // Waiting for the first counts keeps the initial load from finishing after the refresh
            // below and overwriting it.
            await WaitFor(() => !main.IsBusy, "first counts");
            await CompleteInspectionTodayAsync(2, 1);
            await OnMain(() => main.PageAppearingCommand.Execute(null));
            var s = await Rest.GetScanSummary();
            Assert.Equal(1, s.Today);
            // The expected text is built from the server's own summary, so only Today needs a
            // fixed value. With Today 1, Week 3 and Month 5, the text is "Today: 1 | This Week: 3
            // | This Month: 5". The failure message carries the text actually shown.
            await WaitFor(() => main.InspectionCounts == $"Today: {s.Today} | This Week: {s.Week} | This Month: {s.Month}", "counts " + main.InspectionCounts);
        }

        [Fact]
        public async Task FindAssetByTypedOrScannedTagOrOfferANewOne()
        {
            var find = await LookupAsync("");
            // LastAlert is compared as title, message and button joined by " | ". Here the message
            // is empty, so two separators sit next to each other.
            Assert.Equal("Please enter an ID. |  | OK", LastAlert());

            Environment.SetEnvironmentVariable("SAFETYSCAN_CAMERA_FILE", BarcodePicture("FL-3001"));
            try
            {
                var scanner = (await Find<BarcodeScanner>()).Single();
                await OnMain(() => ((IButtonController)scanner.Content).SendClicked());
                await WaitForPage("AssetDetailsPage");
            }
            finally { Environment.SetEnvironmentVariable("SAFETYSCAN_CAMERA_FILE", null); }
            // A scanned tag lands in ScannedAssetTag, not in the typed AssetTag.
            Assert.Equal("FL-3001", find.ScannedAssetTag);
            Assert.Equal("Forklift #1", (await Vm<AssetDetailsViewModel>()).Name);

            await OnMain(() => Shell.Current.Navigation.PopAsync());
            await WaitForPage("FindAssetPage");
            // Only the "Asset Not Found" question is accepted, so the unknown tag leads on to the
            // editor for a new asset.
            Answer = (title, message) => title == "Asset Not Found";
            // Enter in the entry, then a tap on Look Up while that lookup runs: one lookup.
            await OnMain(() => { var entry = (Entry)Walk(Shell.Current.CurrentPage).Single(e => e is Entry); entry.Text = "NEW-7001"; entry.SendCompleted(); LoginJobTests.Click(Shell.Current.CurrentPage, "Look Up"); });
            await WaitForPage("EditAssetPage");
            // Exactly one "Asset Not Found" alert shows that the Enter key and the button tap
            // together started only one lookup.
            Assert.Single(Alerts, a => a.StartsWith("Asset Not Found"));
            var edit = await Vm<EditAssetViewModel>();
            await WaitFor(() => edit.AssetTag == "NEW-7001", "tag in editor");
        }

        [Fact]
        public async Task AssetDetailsShowHistoryAndARowOpensItsInspection()
        {
            await LoginAsync();
            // Completing an inspection first makes the history hold two rows: the new one, and the
            // seed's older inspection, which is the second row.
            await CompleteInspectionTodayAsync(4, 4);
            var details = await DetailsAsync("FL-3001", login: false);
            await WaitFor(() => details.InspectionHistory.Count == 2, "history");
            Assert.Equal(new[] { "Forklift", "Forklift #1", "Distribution Center", "Warehouse", "Fair", "Yes" },
                new[] { details.AssetType, details.Name, details.Location, details.Building, details.Condition, details.Monitor });
            // A null Source makes the Uri null, so Equal fails instead of throwing. A Source that
            // is not a UriImageSource makes the cast throw.
            Assert.Equal(Url + "/files/forklift.png", await OnMain(() => ((UriImageSource)Walk(Shell.Current.CurrentPage).OfType<Image>().First().Source)?.Uri.ToString()));

            // The second (uneven) row is the seed's inspection 501 of two days ago.
            var taps = (await Find<Grid>()).Where(g => g.BindingContext is InspectionHistory)
                .Select(g => g.GestureRecognizers.OfType<TapGestureRecognizer>().Single()).ToList();
            Assert.Equal(2, taps.Count);
            Assert.All(taps, t => Assert.NotNull(t.Command));
            // The command is run with the recognizer's own CommandParameter, the same way a real
            // tap would run it.
            await OnMain(() => taps[1].Command.Execute(taps[1].CommandParameter));
            await WaitForPage("InspectionDetailsPage");
            var inspection = await Vm<InspectionDetailsViewModel>();
            await WaitFor(() => inspection.InspectionDetails.Count == 4, "detail rows");
            Assert.Equal("Forklift Daily Pre-Use", inspection.Checklist);
            Assert.Equal("Ivy Inspector", inspection.Inspector);
            var labels = (await Find<Label>()).Select(l => l.Text).ToList();
            // The three labels that follow "Tire condition" in tree order are the item, its
            // response and its monitor flag.
            Assert.Equal(new[] { "Tire condition", "Response: Fair", "Monitor: Yes" }, labels.Skip(labels.IndexOf("Tire condition")).Take(3));
        }

        [Fact]
        public async Task EditAnAssetThenCreateOneFromAnUnknownTag()
        {
            var details = await DetailsAsync("FE-1002");
            await OnMain(() => details.EditAssetCommand.ExecuteAsync());
            var edit = await EditorAsync();
            Assert.Equal(new[] { "Fire Extinguisher", "Main Plant", "Building A", "Lobby", "Excellent", "Active" }, await OnMain(() => new[] {
                edit.SelectedAssetType.Text, edit.SelectedLocation.Text, edit.SelectedBuilding.Text, edit.SelectedArea.Text, edit.SelectedCondition.Text, edit.SelectedStatus.Text }));
            // A name of only a space fails validation. The expected message ends in "\r\n" before
            // the button part.
            await OnMain(() => edit.Name = " ");
            await OnMain(() => edit.SaveCommand.ExecuteAsync());
            Assert.Equal("Please correct the following: | Name is required.\r\n | OK", LastAlert());

            Environment.SetEnvironmentVariable("SAFETYSCAN_LOCATION", "41.5,-87.25");
            Environment.SetEnvironmentVariable("SAFETYSCAN_CAMERA_FILE", BarcodePicture("photo"));
            try
            {
                await OnMain(() =>
                {
                    edit.Name = "Lobby extinguisher";
                    edit.SelectedBuilding = edit.Buildings.Single(b => b.Text == "Warehouse");
                    edit.MaintenanceDate = new DateTime(2025, 6, 30);
                });
                // Both buttons are clicked in one pass. Their work finishes asynchronously, so the
                // next line waits for both results.
                foreach (var button in (await Find<Button>()).Where(b => b.Text is "Get Location" or "Take Photo"))
                    await OnMain(() => ((IButtonController)button).SendClicked());
                await WaitFor(() => edit.GeoLocation != null && edit.Photo != null, "position and photo");
                Assert.Contains("lat=41.5&lon=-87.25&AssetId=2&", edit.GeoLocationMapUrl);
            }
            finally
            {
                Environment.SetEnvironmentVariable("SAFETYSCAN_LOCATION", null);
                Environment.SetEnvironmentVariable("SAFETYSCAN_CAMERA_FILE", null);
            }
            await OnMain(() => edit.SaveCommand.ExecuteAsync());
            await WaitForPage("AssetDetailsPage");
            Assert.True(Saw("Toast: Asset updated."));
            var saved = await Rest.GetAsset("FE-1002");
            // MaintenanceDate comes back as a string, so the expected value is formatted with the
            // current culture's short date pattern "d".
            Assert.Equal(new object[] { "Lobby extinguisher", "Warehouse", new DateTime(2025, 6, 30).ToString("d"), 41.5, -87.25 },
                new object[] { saved.Name, saved.BuildingName, saved.MaintenanceDate, saved.Latitude, saved.Longitude });
            // A non-empty download under the saved picture file name shows that the photo was
            // uploaded with the asset.
            Assert.NotEmpty(await Rest.GetBytes(saved.PictureFileName));

            await OnMain(() => Shell.Current.Navigation.PopAsync());
            await WaitForPage("FindAssetPage");
            // From here on every alert is answered yes, including the offer to add the unknown tag
            // NEW-7002.
            Answer = (title, message) => true;
            var find = await Vm<FindAssetViewModel>();
            await OnMain(() => find.AssetTag = "NEW-7002");
            await OnMain(() => find.LookupCommand.ExecuteAsync());
            edit = await EditorAsync();
            // The first asset type is expected to be "Fire Extinguisher", which the check on the
            // created asset below confirms.
            await OnMain(() => { edit.Name = "Spare extinguisher"; edit.SelectedAssetType = edit.AssetTypes[0]; });
            await OnMain(() => edit.SaveCommand.ExecuteAsync());
            await WaitForPage("AssetDetailsPage");
            Assert.True(Saw("Toast: Asset added."));
            Assert.Equal("Spare extinguisher", (await Vm<AssetDetailsViewModel>()).Name);
            var created = await Rest.GetAsset("NEW-7002");
            // A newly added asset is expected to come back with status "I".
            Assert.Equal(("Spare extinguisher", "Fire Extinguisher", "I"), (created.Name, created.AssetTypeDescription, created.AssetStatus));
        }

        [Fact]
        public async Task ReplaceAnAssetByANewlyCreatedOne()
        {
            // FE-1009 is unknown, so answering yes opens the editor to create it as the
            // replacement.
            var replace = await ReplaceLookupAsync("FE-1001", "FE-1009", (title, message) => true);
            var edit = await EditorAsync();
            await OnMain(() => { edit.Name = "Dock extinguisher"; edit.SelectedAssetType = edit.AssetTypes[0]; });
            await OnMain(() => edit.SaveCommand.ExecuteAsync());
            // After the save, the app returns to the replace page instead of the new asset's
            // details, and that page shows the replacement.
            await WaitForPage("ReplaceAssetPage");
            await WaitFor(() => replace.IsReplacementInfoShown && replace.ReplacementBarcodeTag == "FE-1009", "replacement shown");

            var button = (await Find<Button>()).Single(b => b.Text == "Replace");
            Assert.True(button.IsEnabled);
            await OnMain(() => ((IButtonController)button).SendClicked());
            await WaitForPage("AssetDetailsPage");
            // The confirmation names the old asset's name and the new one's, and "Yes" shows which
            // answer Answer gave.
            Assert.Equal("Replace Asset | Are you sure you want to replace 'Fire Extinguisher - Dock 1' with 'Dock extinguisher'? | Yes", LastAlert());
            Assert.True(Saw("Toast: Asset replaced."));
            Assert.Equal("FE-1009", (await Vm<AssetDetailsViewModel>()).BarcodeTag);
            var (old, rep) = (await Rest.GetAsset("FE-1001"), await Rest.GetAsset("FE-1009"));
            // After the replacement, the old asset has status "R", the new one has status "A", and
            // the new one is in Warehouse.
            Assert.Equal(("R", "A", "Warehouse"), (old.AssetStatus, rep.AssetStatus, rep.BuildingName));
        }
    }
}
