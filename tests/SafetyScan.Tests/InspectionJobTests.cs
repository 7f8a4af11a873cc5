/*
 * These tests drive whole inspections. InspectAsync signs in, looks up a tag and presses Inspect,
 * and the helpers then wait for the question list, open one question, answer and save it, take
 * photos, or wait for the connection error. Saved responses, flags, notes and photos are read back
 * through IRestService rather than from the screen. Failures are injected by naming service calls
 * in RestProxy.Failing. The helpers search the current page's logical tree, so they must run after
 * the expected page is shown, and inside OnMain when they touch controls.
 */
using SafetyScan.LocalizationResources;
using SafetyScan.Services;
using SafetyScan.ViewModels;
using Splat;
using Sri.Xamarin.Controls;
using Xamarin.Forms;
using Xunit;
using static SafetyScan.Tests.AppDriver;

namespace SafetyScan.Tests
{
    public class InspectionJobTests
    {
        /// <summary>
        /// This yields the element first, then all its logical descendants depth-first, which also
        /// reaches controls nested inside custom controls.
        /// </summary>
        static IEnumerable<Element> All(Element e) => new[] { e }.Concat(((IElementController)e).LogicalChildren.SelectMany(All));

        /// <summary>
        /// This returns the first match in tree order. On the list page, for example,
        /// Find&lt;CheckBox&gt;() is the first question's box.
        /// </summary>
        static T Find<T>() => All(Shell.Current.CurrentPage).OfType<T>().First();

        /// <summary>
        /// The service is resolved from the Splat locator on every use, so it is always the one
        /// currently registered.
        /// </summary>
        static IRestService Rest => Locator.Current.GetService<IRestService>();

        // Taps the visible check box with this label on the current page.
        static void Tick(string label) => All(All(Shell.Current.CurrentPage).OfType<ColoredCheckbox>().First(c => c.Label == label && c.IsVisible)).OfType<CheckBox>().Single().IsChecked = true;

        // Signs in, finds the tag and presses Inspect; the web service calls named fail from then on.
        static async Task InspectAsync(string tag, params string[] failing)
        {
            await LoginAsync();
            // The failures are added after login so that signing in itself succeeds. UnionWith
            // adds each name only once.
            RestProxy.Failing.UnionWith(failing);
            await OnMain(() => ((MainViewModel)Shell.Current.CurrentPage.BindingContext).AdhocInspectionCommand.ExecuteAsync());
            var find = await Vm<FindAssetViewModel>();
            await OnMain(() => { find.AssetTag = tag; return find.LookupCommand.ExecuteAsync(); });
            var details = await Vm<AssetDetailsViewModel>();
            await OnMain(() => details.InspectCommand.ExecuteAsync());
        }

        /// <summary>
        /// The default of 6 is the forklift checklist's size, while the annual service list has 3.
        /// The method waits for the count and for IsBusy to be false, so the list is fully loaded
        /// before it returns.
        /// </summary>
        static async Task<EditInspectionViewModel> ListAsync(int count = 6)
        {
            await WaitForPage("EditInspectionPage");
            var edit = await Vm<EditInspectionViewModel>();
            await WaitFor(() => edit.Questions.Count == count && !edit.IsBusy, "questions");
            return edit;
        }

        static async Task<EditQuestionViewModel> OpenAsync(int i)
        {
            var edit = await ListAsync();
            // Selecting a question through this command opens its page, and the page's view model
            // is read only once that page is shown.
            await OnMain(() => edit.SetSelectedQuestionCommand.Execute(edit.Questions[i]));
            await WaitForPage("EditQuestionPage");
            return await Vm<EditQuestionViewModel>();
        }

        // Ticks the first (yes/no) question of the list twice: it fails, and its page opens.
        static async Task<EditQuestionViewModel> FailFirstAsync()
        {
            await ListAsync();
            await OnMain(() => Find<CheckBox>().IsChecked = true);
            await OnMain(() => Find<CheckBox>().IsChecked = false);
            // The failed question's page opens by itself, with no selection command needed.
            await WaitForPage("EditQuestionPage");
            return await Vm<EditQuestionViewModel>();
        }

        // Takes a photo with the question page's picker, once the page has loaded the question's photos (the index is then -1).
        static async Task TakePhotoAsync(EditQuestionViewModel question)
        {
            // Photos are checked by count, so the picker must be loaded first or the starting
            // count would be wrong.
            await WaitFor(() => question.CurrentPhotoIndex == -1, "photos loaded");
            var file = Path.Combine(Path.GetTempPath(), "safetyscan-photo.jpg");
            // Only the number of photos is checked, never the file's contents.
            File.WriteAllBytes(file, new byte[] { 1, 2, 3 });
            Environment.SetEnvironmentVariable("SAFETYSCAN_CAMERA_FILE", file);
            var count = question.Photos.Count;
            try
            {
                await OnMain(() => ((IButtonController)All(Find<PhotoPicker>()).OfType<Button>().First(b => b.Text == "Take Photo")).SendClicked());
                // The test waits for exactly one photo more than the count taken before the click.
                await WaitFor(() => question.Photos.Count == count + 1, "photo taken");
            }
            finally { Environment.SetEnvironmentVariable("SAFETYSCAN_CAMERA_FILE", null); }
        }

        /// <summary>
        /// This polls because the alert appears only after the service call returns.
        /// </summary>
        static Task WaitForConnectionError() =>
            WaitFor(() => LastAlert() == $"{AppResources.AlertTitleConnection} | {AppResources.AlertMessageConnection} | OK", "connection error");

        // Taps question i of the list, answers it on its EditQuestionPage and saves it.
        static async Task AnswerAsync(int i, Action<EditQuestionViewModel> answer)
        {
            var q = await OpenAsync(i);
            // The answer sets controls, so it runs on the main thread, and the save starts in the
            // same call.
            await OnMain(() => { answer(q); return q.SaveCommand.ExecuteAsync(); });
        }

        [Fact]
        public async Task AllSixTypesAnsweredAndCompletedShowInSummaryHistoryAndDetails()
        {
            await InspectAsync("FL-3001");
            // Accepting the prompts lets the out-of-range reading be kept; the alert checked below
            // ends with this reply.
            Answer = (title, message) => true;
            Assert.Equal("Forklift Daily Pre-Use", (await ListAsync()).ChecklistName);
            // Picker index 1 gives "Half", and index 3 further down gives "Poor". The reading "95"
            // is stored with its unit, as "95 C".
            await AnswerAsync(1, q => Find<Picker>().SelectedIndex = 1);
            await AnswerAsync(2, q => Find<Entry>().Text = "95");
            await AnswerAsync(3, q => Find<Xamarin.Forms.DatePicker>().Date = new DateTime(2024, 3, 7));
            await AnswerAsync(4, q => Find<Entry>().Text = "Chain oiled");
            await AnswerAsync(5, q => Find<Picker>().SelectedIndex = 3);
            var edit = await ListAsync();
            // The first (yes/no) question is ticked last, on the list itself, before the
            // inspection is completed.
            await OnMain(() => Find<CheckBox>().IsChecked = true);
            await OnMain(() => edit.SaveAndCompleteCommand.Execute(null));

            await WaitForPage("MainPage");
            await WaitFor(() => Saw("Toast: Inspection saved and completed."), "toast");
            var main = await Vm<MainViewModel>();
            // The main page's counts must include this inspection under Today.
            await WaitFor(() => main.InspectionCounts.StartsWith("Today: 1 "), "counts");
            Assert.Contains(Alerts, a => a.StartsWith("Reading Out of Range | Let the hydraulics") && a.EndsWith("Yes"));
            // Entry 0 of the asset's history is read as the inspection just completed.
            var last = (await Rest.GetInspectionHistory("4"))[0];
            var details = await Rest.GetInspectionDetail(last.InspectionId.ToString());
            Assert.Equal(new[] { "Yes", "Half", "95 C", "03/07/2024", "Chain oiled", "Poor" }, details.Select(d => d.Response));
            // Only the 95 reading fails, and a single failed item marks the whole inspection as
            // failed.
            Assert.Equal("No No Yes No No No", string.Join(" ", details.Select(d => d.Failed)));
            Assert.Equal("Yes", last.Failed);
        }

        [Fact]
        public async Task FailedQuestionOpensAndKeepsFlagsNotesAndPhotos()
        {
            var file = Path.Combine(Path.GetTempPath(), "safetyscan-photo.jpg");
            File.WriteAllBytes(file, new byte[] { 1, 2, 3 });
            // The variable is set before the inspection starts, so both Take Photo and Choose
            // Photo below use this file.
            Environment.SetEnvironmentVariable("SAFETYSCAN_CAMERA_FILE", file);
            await InspectAsync("FL-3001");
            var question = await FailFirstAsync();
            Assert.True(question.IsFailed && question.ShowNotes && question.ShowWasCorrected);
            PhotoPicker picker = await OnMain(() => Find<PhotoPicker>());
            Task Press(string text) => OnMain(() => ((IButtonController)All(picker).OfType<Button>().First(b => b.Text == text)).SendClicked());
            await Press("Take Photo");
            await Press("Choose Photo");
            await Press("Take Photo");
            await WaitFor(() => question.Photos.Count == 3, "photos taken");
            Environment.SetEnvironmentVariable("SAFETYSCAN_CAMERA_FILE", null);
            // The third photo is deleted before Save: it is never stored.
            await OnMain(() => picker.SelectedPhotoIndex = 2);
            await Press("Delete Photo");
            // Photo 0 is selected and given a description, which Update Description then applies.
            // The notes and monitor flag go on the question itself.
            await OnMain(() => { picker.SelectedPhotoIndex = 0; picker.DescriptionFromEditor = "Wire loose"; question.Notes = "Horn silent"; question.ShouldMonitor = true; });
            await Press("Update Description");
            await OnMain(() => question.SaveCommand.ExecuteAsync());

            question = await OpenAsync(0);
            // The test waits until the page's photos match the item's server photos, or the count
            // would be checked too early.
            await WaitFor(() => question.Photos.Count > 0 && question.Photos.Count == question.CurrentQuestion.Item.Photos.Count, "photos from the server");
            // Three photos were taken and one was deleted before saving, so two were stored.
            Assert.Equal(2, question.Photos.Count);
            picker = await OnMain(() => Find<PhotoPicker>());
            await OnMain(() => picker.SelectedPhotoIndex = 1);
            // Deleting a stored photo and saving removes it from the server, which leaves only the
            // described photo 0.
            await Press("Delete Photo");
            await OnMain(() => question.SaveCommand.ExecuteAsync());

            var edit = await ListAsync();
            var item = edit.Questions[0].Item;
            // The stored values are "F" for the option, "Y" for failed, "Y" for monitor, and the
            // typed notes.
            Assert.Equal(("F", "Y", "Y", "Horn silent"), (item.ItemOptionValue, item.FailedFlag, item.MonitorFlag, item.Notes));
            Assert.Equal("Wire loose", Assert.Single(await Rest.GetPhotos(item.InspectionId.ToString(), item.InspectionItemId)).Description);
            Assert.Contains(Alerts, a => a.Contains("Tag the forklift out of service."));
            // A plain Save, not a completion, ends with the "Inspection saved." toast.
            await OnMain(() => edit.SaveCommand.Execute(null));
            await WaitForPage("MainPage");
            await WaitFor(() => Saw("Toast: Inspection saved."), "toast");
        }

        // Monitor and Failed, ticked before the answer is typed, stay ticked and are saved.
        [Fact]
        public async Task FlagsTickedBeforeTheAnswerAreSaved()
        {
            await InspectAsync("FL-3001");
            await OpenAsync(4);
            // Both flags are ticked before the entry text is typed, and the save is pressed
            // through its button text.
            await OnMain(() => { Tick(AppResources.LblTextMonitor); Tick(AppResources.LblTextFailed); Find<Entry>().Text = "Chain oiled"; LoginJobTests.Click(Shell.Current.CurrentPage, AppResources.BtnSave); });
            var item = (await ListAsync()).Questions[4].Item;
            Assert.Equal(("Chain oiled", "Y", "Y"), (item.ItemOptionValue, item.MonitorFlag, item.FailedFlag));
        }

        // A failure (a reading out of range) shows Corrected Immediately, and ticking it is saved.
        [Fact]
        public async Task FailedAnswerCanBeSavedAsCorrected()
        {
            await InspectAsync("FL-3001");
            Answer = (title, message) => true;
            // Question 2 is the reading, and 95 is out of range, so it fails and Corrected
            // Immediately is offered.
            await OpenAsync(2);
            await OnMain(() => { Find<Entry>().Text = "95"; Tick(AppResources.LblCheckboxCorrected); LoginJobTests.Click(Shell.Current.CurrentPage, AppResources.BtnSave); });
            var item = (await ListAsync()).Questions[2].Item;
            Assert.Equal(("Y", "Y"), (item.FailedFlag, item.CorrectedImmediately));
        }

        [Fact]
        public async Task ChecklistThatCannotLoadShowsAConnectionError()
        {
            // GetInspection fails from the start, so the question list never loads.
            await InspectAsync("FL-3001", "GetInspection");
            await WaitForPage("EditInspectionPage");
            var edit = await Vm<EditInspectionViewModel>();
            await WaitForConnectionError();
            Assert.Empty(edit.Questions);
        }

        // Reloading the list fails, so it keeps its questions: a kept question holds only what was
        // saved, so a saved photo is not sent again and a cancelled one is gone.
        [Fact]
        public async Task KeptQuestionHoldsOnlyItsSavedPhotos()
        {
            await InspectAsync("FL-3001");
            var question = await FailFirstAsync();
            await TakePhotoAsync(question);
            // The failure is added after the photo was taken, so only the reload after saving
            // fails.
            RestProxy.Failing.Add("GetInspection");
            await OnMain(() => question.SaveCommand.ExecuteAsync());
            await WaitForConnectionError();
            question = await OpenAsync(0);
            await WaitFor(() => question.Photos.Count == 1, "photo");
            // Saving the kept question again must not upload its photo a second time, so the
            // server still holds exactly one.
            await OnMain(() => question.SaveCommand.ExecuteAsync());
            var item = (await ListAsync()).Questions[0].Item;
            Assert.Single(await Rest.GetPhotos(item.InspectionId.ToString(), item.InspectionItemId));

            question = await OpenAsync(0);
            await WaitFor(() => question.Photos.Count == 1, "photo");
            await TakePhotoAsync(question);
            // Cancelling drops the photo just taken, and reopening shows only the saved one.
            await OnMain(() => question.CancelCommand.ExecuteAsync());
            question = await OpenAsync(0);
            await WaitFor(() => question.Photos.Count > 0, "photos");
            Assert.Single(question.Photos);
        }

        // The server cannot take the photo: the save error shows and the question stays open, not busy.
        [Fact]
        public async Task FailedPhotoUploadShowsASaveErrorAndKeepsTheQuestionOpen()
        {
            await InspectAsync("FL-3001");
            var question = await FailFirstAsync();
            await TakePhotoAsync(question);
            // UpdatePhotoAsync now fails, so saving the question cannot store its photo.
            RestProxy.Failing.Add("UpdatePhotoAsync");
            await OnMain(() => LoginJobTests.Click(Shell.Current.CurrentPage, AppResources.BtnSave));
            // The test waits for both conditions, because the alert and the end of busy come from
            // the same failing save.
            await WaitFor(() => !question.IsBusy && LastAlert() == $"{AppResources.AssetTitleSavePhoto} | {AppResources.AssetMessageErrorSavePhoto} | OK", "save error");
            Assert.IsType<Views.EditQuestionPage>(await OnMain(() => Shell.Current.CurrentPage));
        }

        // A save the server refuses (the session has ended) is not told as saved.
        [Fact]
        public async Task RefusedInspectionSaveIsNotShownAsSaved()
        {
            await InspectAsync("FL-3001");
            var edit = await ListAsync();
            await OnMain(() => Find<CheckBox>().IsChecked = true);
            // With a revoked session token, the server refuses the save that follows.
            Locator.Current.GetService<IVariables>().SessionToken = "revoked";
            await OnMain(() => edit.SaveCommand.Execute(null));
            await WaitFor(() => Saw("Toast: " + AppResources.ToastMessageProblemInspection), "problem toast");
            Assert.False(Saw("Toast: Inspection saved."));
        }

        [Fact]
        public async Task CancelAsksAndReturnsToAssetDetails()
        {
            await InspectAsync("FE-1001");
            var choose = await Vm<ChooseChecklistViewModel>();
            // FE-1001 has two checklists, so a chooser page appears before the question list.
            await WaitFor(() => choose.Checklists.Count == 2, "checklists");
            // Index 1 picks the annual service list, which has 3 questions.
            await OnMain(() => Find<Picker>().SelectedIndex = 1);
            var edit = await ListAsync(3);
            Assert.Equal("Fire Extinguisher Annual Service", edit.ChecklistName);
            await OnMain(() => edit.CancelCommand.Execute(null));
            // Without an Answer, the cancel prompt is declined, and the recorded alert ends with
            // that reply, so the page stays.
            await WaitFor(() => LastAlert().StartsWith("Cancel Inspection") && LastAlert().EndsWith("| No"), "no");
            Assert.IsType<Views.EditInspectionPage>(await OnMain(() => Shell.Current.CurrentPage));
            Answer = (title, message) => true;
            // Shell back navigation raises the same prompt, and answering yes returns to the asset
            // details.
            await OnMain(() => edit.BackButtonCommand.Execute(BackNavigationSource.ShellNavigation));
            await WaitForPage("AssetDetailsPage");
            Assert.EndsWith("| Yes", LastAlert());
        }
    }
}
