/*
 * Checks the answering rules of each question type in isolation, plus the question editor and the
 * inspection save, without a running app. The constructor registers a recording Dialogs in the
 * Splat locator. Every alert, yes/no prompt and toast from the code under test then lands in
 * Shown, and every yes/no prompt is answered No. Network-facing services are given _Offline, a
 * DispatchProxy whose every call throws HttpRequestException. Questions are built directly from
 * Inspection items, driven through their properties and saved, and the tests then read back the
 * item fields and check colors.
 */
using System.Globalization;
using System.Reflection;
using SafetyScan.LocalizationResources;
using SafetyScan.Models;
using SafetyScan.Models.Enums;
using SafetyScan.Services;
using SafetyScan.ViewModels;
using SafetyScan.ViewModels.Questions;
using Splat;
using Sri.Xamarin.Models;
using Sri.Xamarin.Services;
using Xunit;
using C = Sri.Xamarin.Models.Enums.CheckboxColor;

namespace SafetyScan.Tests
{
    public class QuestionRuleTests
    {
        // Records alerts and toasts; yes/no alerts get No.
        public class Dialogs : IDialogService
        {
            /// <summary>
            /// Stores only messages, in call order. Titles and button texts are dropped, so tests
            /// compare message text alone.
            /// </summary>
            public readonly List<string> Shown = new();
            public Task DisplayAlert(string title, string message, string ok) { Shown.Add(message); return Task.CompletedTask; }
            /// <summary>
            /// Always answers No, so any code that asks before going on takes its refusal branch.
            /// </summary>
            public Task<bool> DisplayYesNoAlert(string title, string message, string yes, string no) { Shown.Add(message); return Task.FromResult(false); }
            public Task DisplayToast(string message, double seconds = 3) { Shown.Add(message); return Task.CompletedTask; }
        }

        // A web service out of reach.
        public class Offline : DispatchProxy
        {
            /// <summary>
            /// Every member of the proxied interface throws, whatever its arguments.
            /// </summary>
            protected override object Invoke(MethodInfo method, object[] args) => throw new HttpRequestException();
        }

        public class Conditions : IListItemProvider
        {
            public Dictionary<string, string> Parameters => null;
            /// <summary>
            /// Values come from position, so Excellent gets "1" and Good gets "2".
            /// </summary>
            public Task<List<DropDownListItem>> GetAll() => Task.FromResult(new[] { "Excellent", "Good" }.Select((t, i) => new DropDownListItem { Value = $"{i + 1}", Text = t }).ToList());
        }

        /// <summary>
        /// xUnit creates a new instance of the test class for each test, so Shown starts empty
        /// every time.
        /// </summary>
        readonly Dialogs _Dialogs = new Dialogs();
        readonly IRestService _Offline = DispatchProxy.Create<IRestService, Offline>();

        /// <summary>
        /// Runs before each test and replaces the locator's dialog service, so code that resolves
        /// it through Splat records here.
        /// </summary>
        public QuestionRuleTests() => Locator.CurrentMutable.RegisterConstant<IDialogService>(_Dialogs);

        // Each toggle: empty -> pass -> fail -> empty; MCItemsWarn/MCItemsFail entry 0 is pass, 1 is fail; a fail opens it.
        [Theory]
        [InlineData("N~Y", "N~Y", 1, "P", "N", 0, 0)]
        [InlineData("N~Y", "N~Y", 2, "F", "Y", 1, 1)]
        [InlineData("N~Y", "N~Y", 3, "", "N", 1, 1)]
        [InlineData("Y~N", "Y~N", 1, "P", "Y", 1, 1)]
        [InlineData(null, null, 2, "F", null, 0, 1)]
        public async Task YesNoCycle(string warn, string fail, int toggles, string value, string failed, int warnings, int opened)
        {
            // Warn and fail entries pair with the answers by position. With "N~Y", a fail warns
            // and sets FailedFlag "Y". With "Y~N", the pass does both. With null lists, FailedFlag
            // stays null and nothing warns.
            var q = new YesNoQuestion(new Inspection { MCItemsWarn = warn, MCItemsFail = fail, Warning = "Tag it out." });
            var opens = 0;
            // opens counts how many times the question invokes the callback it is given.
            await q.Setup(_ => Task.FromResult(opens++));
            // The number of toggles picks the final state: 1 pass, 2 fail, 3 back to empty.
            // Warnings and opens from earlier steps stay counted. The third row keeps one of each,
            // while FailedFlag returns to "N".
            for (var i = 0; i < toggles; i++)
                q.IsChecked = !q.IsChecked;
            await q.Save();
            Assert.Equal((value, failed, warnings, opened), (q.Item.ItemOptionValue, q.Item.FailedFlag, _Dialogs.Shown.Count, opens));
        }

        // Range 20..80 inclusive; MCItemsFail "N~Y" fails only above it; out of range asks first (No: not saved).
        [Theory]
        [InlineData("50", C.Green, "N", false)]
        [InlineData("80", C.Green, "N", false)]
        [InlineData("95", C.Red, "Y", true)]
        [InlineData("10", C.Red, "N", true)]
        [InlineData("abc", C.Green, "N", false)]
        [InlineData("", C.None, "N", false)]
        public async Task NumericRange(string reading, C color, string failed, bool asks)
        {
            // The reading is judged as soon as it is assigned. 95 is above 80, so it goes red with
            // FailedFlag "Y". 10 is below 20 and goes red, but entry 0 of "N~Y" means it doesn't
            // fail. Non-numeric text shows green, and empty shows no color.
            var q = new NumericQuestion(new Inspection { ItemMinValue = "20", ItemMaxValue = "80", MCItemsFail = "N~Y" });
            q.CurrentReading = reading;
            // IsChecked depends only on whether anything was typed, so non-numeric text counts as
            // an answer.
            Assert.Equal((reading != "", color, failed), (q.IsChecked, q.CheckColor, q.Item.FailedFlag));
            // An out-of-range reading is refused when its prompt gets No: Save returns false and
            // ItemValue stays null. In range, the reading is stored as typed.
            Assert.Equal((!asks, asks ? null : reading), (await q.Save(), q.Item.ItemValue));
            Assert.Equal(asks, _Dialogs.Shown.Count == 1);
            // The prompt for the high reading includes the failure text. The prompt for the low
            // reading is the only dialog and doesn't include it.
            Assert.Equal(failed == "Y", _Dialogs.Shown.Any(m => m.Contains(AppResources.NumericQuesFailureMessage)));
        }

        // Entries split by '~', fields by '^'; kept with three fields and a text; stored ItemValue preselected; none saves "0".
        [Theory]
        [InlineData("1^Full^0~2^Half^0~3^Low^0", "2", "Full,Half,Low", "Half")]
        [InlineData("1^Full~2^^0~3^Low^0", "1", "Low", null)]
        [InlineData("", null, "", null)]
        public async Task MultipleChoiceItems(string mcItems, string stored, string texts, string selected)
        {
            // In row two only "3^Low^0" is kept: "1^Full" has two fields and "2^^0" has an empty
            // text. The stored "1" therefore matches nothing and no item is preselected.
            var q = new MultipleChoiceQuestion(new Inspection { MCItems = mcItems, ItemValue = stored });
            Assert.Equal((texts, selected), (string.Join(",", q.Items.Select(x => x.Text)), q.SelectedItem?.Text));
            await q.Save();
            // With no selection, Save writes ItemValue "0" and the question is unanswered. With a
            // selection, ItemOptionValue gets the item's text and ItemValue keeps the stored
            // value.
            Assert.Equal((selected, selected == null ? "0" : stored, selected != null), (q.Item.ItemOptionValue, q.Item.ItemValue, q.IsAnswered()));
        }

        // Warn and fail entries follow the items' order; preselecting the stored value never warns.
        [Theory]
        [InlineData(0, false, false, "N", C.Green)]
        [InlineData(2, false, true, "N", C.Green)]
        [InlineData(3, false, true, "Y", C.Red)]
        [InlineData(3, true, false, "Y", C.Red)]
        public void MultipleChoiceWarnAndFail(int index, bool stored, bool warned, string failed, C color)
        {
            // Index 2 (Low) maps to warn "Y" and fail "N". Index 3 (Empty) maps to "Y" for both.
            // Only a failing choice turns red.
            var q = new MultipleChoiceQuestion(new Inspection { MCItems = "1^Full^0~2^Half^0~3^Low^0~4^Empty^0", MCItemsWarn = "N~N~Y~Y",
                MCItemsFail = "N~N~N~Y", Warning = "Refuel.", ItemValue = stored ? $"{index + 1}" : null });
            // Assigning SelectedItem applies the rules at once, without Save. When ItemValue
            // already names the chosen item (index 3 stored as "4"), it still fails and goes red
            // but shows no warning.
            q.SelectedItem = q.Items[index];
            Assert.Equal((warned, failed, true, color), (_Dialogs.Shown.Contains("Refuel."), q.Item.FailedFlag, q.IsChecked, q.CheckColor));
        }

        [Theory]
        [InlineData("All good", true, C.Green)]
        [InlineData("  ", false, C.None)]
        [InlineData(null, false, C.None)]
        public async Task Text(string text, bool isChecked, C color)
        {
            var q = new TextQuestion(new Inspection());
            // Text of only whitespace counts as unanswered, the same as null.
            q.EnteredText = text;
            Assert.Equal((isChecked, color), (q.IsChecked, q.CheckColor));
            await q.Save();
            q.EnteredText = "changed";
            // After Save, ResetToPreviousValue undoes the later edit, restoring the saved text and
            // its checked state.
            q.ResetToPreviousValue();
            Assert.Equal((text, text, isChecked), (q.EnteredText, q.Item.ItemOptionValue, q.IsChecked));
        }

        // A stored date shows checked; a picked date saves as MM/dd/yyyy, whatever the device's culture; with none the stored text stays.
        [Theory]
        [InlineData("03/07/2024", true, "en-US")]
        [InlineData("03/07/2024", true, "es-ES")]
        [InlineData("not a date", false, "en-US")]
        [InlineData(null, false, "en-US")]
        public async Task Date(string stored, bool isChecked, string culture)
        {
            var deviceCulture = CultureInfo.CurrentCulture;
            // The culture is swapped for this test and restored in finally, so a failing assertion
            // can't carry it into later tests.
            CultureInfo.CurrentCulture = new CultureInfo(culture);
            try
            {
                var q = new DateQuestion(new Inspection { ItemOptionValue = stored });
                // Under both cultures "03/07/2024" reads as March 7, so stored dates are parsed
                // month first.
                Assert.Equal(isChecked ? new DateTime(2024, 3, 7) : (DateTime?)null, q.DateEntered);
                await q.Save();
                // Saving without picking a date leaves the stored text unchanged, whether it is
                // unparseable or null.
                Assert.Equal((isChecked, stored), (q.IsChecked, q.Item.ItemOptionValue));
                q.DateEntered = new DateTime(2025, 12, 31);
                await q.Save();
                Assert.Equal((true, "12/31/2025"), (q.IsChecked, q.Item.ItemOptionValue));
            }
            finally { CultureInfo.CurrentCulture = deviceCulture; }
        }

        [Theory]
        [InlineData("2", "Good")]
        [InlineData("9", null)]
        [InlineData(null, null)]
        public async Task Condition(string stored, string selected)
        {
            var q = new ConditionQuestion(new Inspection { ItemValue = stored }, new Conditions());
            // Setup loads the conditions from the provider. The stored ItemValue is matched
            // against the item values, so "2" selects Good and "9" selects nothing.
            await q.Setup(null);
            Assert.Equal((selected, selected != null), (q.SelectedCondition?.Text, q.IsChecked));
            q.SelectedCondition = q.Conditions[0];
            await q.Save();
            q.SelectedCondition = null;
            // Condition questions use the Checked and Unchecked colors, unlike the green and none
            // of the other types.
            Assert.Equal(C.Unchecked, q.CheckColor);
            // Restores the saved Excellent, which was stored as text "Excellent" and value "1",
            // together with its Checked color.
            q.ResetToPreviousValue();
            Assert.Equal(("Excellent", "1", C.Checked), (q.Item.ItemOptionValue, q.Item.ItemValue, q.CheckColor));
        }

        [Theory]
        [InlineData(QuestionType.YesNo, typeof(YesNoQuestion))]
        [InlineData(QuestionType.Text, typeof(TextQuestion))]
        [InlineData(QuestionType.Date, typeof(DateQuestion))]
        [InlineData(QuestionType.Numeric, typeof(NumericQuestion))]
        [InlineData(QuestionType.MultipleChoice, typeof(MultipleChoiceQuestion))]
        [InlineData(QuestionType.Condition, typeof(ConditionQuestion))]
        [InlineData((QuestionType)9, null)]
        public void QuestionFactoryCreatesTheItemsType(QuestionType type, Type expected)
        {
            var item = new Inspection { QuestionTypeId = type };
            // An undefined type gives null, which is why the assertion uses null-conditional
            // access. Every known type wraps the very same item instance.
            var q = new QuestionFactory().GetQuestionForInspection(item);
            Assert.Equal((expected, expected == null ? null : item), (q?.GetType(), q?.Item));
        }

        EditQuestionViewModel OpenEditor(Inspection item)
        {
            // The question is handed over through the static PassedQuestion, so each call replaces
            // it for any editor opened afterwards. The properties below are read only after
            // PageAppearingCommand has run.
            EditQuestionViewModel.PassedQuestion = new TextQuestion(item);
            var ed = new EditQuestionViewModel(null, _Offline, _Dialogs);
            ed.PageAppearingCommand.Execute(null);
            return ed;
        }

        // Notes and corrected for checked red or yellow; monitor always.
        [Theory]
        [InlineData(true, C.Red, true, true)]
        [InlineData(true, C.Green, false, false)]
        [InlineData(true, C.Yellow, true, true)]
        [InlineData(false, C.Yellow, false, false)]
        public void EditorFlags(bool isChecked, C color, bool notes, bool corrected)
        {
            var ed = OpenEditor(new Inspection { FailedFlag = "Y", MonitorFlag = "Y", Notes = "Worn" });
            // Set after the editor opens, yet ShowNotes and ShowWasCorrected follow them, so those
            // flags reflect the question's current state.
            ed.CurrentQuestion.IsChecked = isChecked;
            ed.CurrentQuestion.CheckColor = color;
            Assert.Equal((notes, corrected, true), (ed.ShowNotes, ed.ShowWasCorrected, ed.ShowShouldMonitor));
            // IsFailed and ShouldMonitor load from the item's flags, while WasCorrected starts
            // false regardless.
            Assert.Equal((true, true, false, "Worn"), (ed.IsFailed, ed.ShouldMonitor, ed.WasCorrected, ed.Notes));
        }

        // The list holds the photos not marked for deletion; its changes reach the item's photo at that position.
        [Fact]
        public void EditorPhotoList()
        {
            var photos = new List<Photo>
            {
                new Photo { InspectionItemPicId = 1, Description = "a", PhotoBytes = new byte[] { 1 } },
                new Photo { InspectionItemPicId = 2, ShouldDelete = true },
                new Photo { InspectionItemPicId = 3, Description = "c", PhotoBytes = new byte[] { 3 } },
            };
            var ed = OpenEditor(new Inspection { Photos = photos });
            // Photo 2 is marked for deletion and left out of the list, so index 1 is photo 3.
            ed.CurrentPhotoIndex = 1;
            Assert.Equal((2, "c"), (ed.Photos.Count, ed.CurrentPhotoDescription));
            // Removing from the list sets ShouldDelete on the matching photo instead of taking it
            // out of the item. Adding appends a new photo with id 0.
            ed.Photos.RemoveAt(1);
            // Set while CurrentPhotoIndex still points at position 1, now past the end of the
            // list. The fourth expected entry shows it lands on the photo added next.
            ed.CurrentPhotoDescription = "new";
            ed.Photos.Add(new byte[] { 4 });
            ed.CurrentPhotoIndex = 0;
            ed.CurrentPhotoDescription = "first";
            // Replacing a list entry writes the new bytes into the item's photo at that position,
            // keeping its id and description.
            ed.Photos[0] = new byte[] { 5 };
            // Photo 3 keeps its description and bytes after removal; only its flag changes.
            Assert.Equal(new[] { "1 first False 5", "2  True ", "3 c True 3", "0 new False 4" },
                photos.Select(p => $"{p.InspectionItemPicId} {p.Description} {p.ShouldDelete} {string.Join("", p.PhotoBytes ?? new byte[0])}"));
        }

        // Unanswered: may be neither monitored nor given photos; nothing is sent.
        [Theory]
        [InlineData(true, false)]
        [InlineData(false, true)]
        public async Task EditorRefusesMonitorOrPhotosUnanswered(bool monitor, bool photo)
        {
            var ed = OpenEditor(new Inspection());
            ed.ShouldMonitor = monitor;
            if (photo)
                ed.Photos.Add(new byte[] { 1 });
            // Both rows must end with a single dialog, the refusal message, so nothing reaches
            // _Offline, whose calls throw.
            await ed.SaveCommand.ExecuteAsync();
            Assert.Equal(monitor ? AppResources.AlertMessageMonitor : AppResources.AlertMessageSavePhoto, Assert.Single(_Dialogs.Shown));
        }

        // One answer (an option value, or an item value other than "0") is needed; a failed send shows the problem toast.
        [Theory]
        [InlineData(null, null, false, "AlertMessageAnswer")]
        [InlineData("", "0", true, "AlertMessageAnswer")]
        [InlineData("P", null, false, "ToastMessageProblemInspection")]
        [InlineData(null, "12", true, "ToastMessageProblemInspection")]
        public void InspectionSaveNeedsAnAnswer(string option, string value, bool complete, string message)
        {
            var vm = new EditInspectionViewModel(null, _Offline, null, _Dialogs);
            // The first question is left unanswered. The rows show that one answered question is
            // enough for the save to go on to sending.
            vm.Questions.Add(new TextQuestion(new Inspection()));
            vm.Questions.Add(new TextQuestion(new Inspection { ItemOptionValue = option, ItemValue = value }));
            (complete ? vm.SaveAndCompleteCommand : vm.SaveCommand).Execute(null);
            // An empty option with value "0" counts as no answer. Once there is an answer, the
            // send through _Offline fails and the problem toast is the only dialog.
            Assert.Equal(AppResources.ResourceManager.GetString(message), Assert.Single(_Dialogs.Shown));
        }
    }
}
