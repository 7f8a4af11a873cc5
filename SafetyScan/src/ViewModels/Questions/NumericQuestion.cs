/*
 * Edits a numeric reading against a min and max parsed from the inspection. Each change of
 * CurrentReading first sets the inspection's fail flag and then the checkbox. The checkbox is Red
 * when a parsable reading is out of range and Green otherwise. It is unchecked only when the
 * reading is blank. Save asks for confirmation when warnings are on and a parsable reading is out
 * of range. It then writes the reading back and makes it the baseline, which ResetToPreviousValue
 * reloads from the inspection.
 */
using SafetyScan.LocalizationResources;
using SafetyScan.Models;
using SafetyScan.Models.Enums;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Xamarin.Forms;
using Sri.Xamarin.Models.Enums;

namespace SafetyScan.ViewModels.Questions
{
    public class NumericQuestion : QuestionBase
    {
        string _InitialValue;
        string _InitialFailFlag;
        /// <summary>
        /// These default to 0 and keep their previous value when the text fails to parse. With both
        /// at 0, any nonzero reading counts as out of range.
        /// </summary>
        decimal _Min;
        decimal _Max;

        string _MinText;
        public string MinText
        {
            get => _MinText;
            set => SetProperty(ref _MinText, value);
        }

        string _MaxText;
        public string MaxText
        {
            get => _MaxText;
            set => SetProperty(ref _MaxText, value);
        }


        string _CurrentReading;
        public string CurrentReading
        {
            get => _CurrentReading;
            set => SetProperty(ref _CurrentReading, value);
        }


        public NumericQuestion(Inspection item)
            : base (item)
        {
            _InitialValue = item?.ItemValue;
            _InitialFailFlag = item?.FailedFlag;

            LoadValuesFromItem();
        }

        public override QuestionType QuestionTypeId => QuestionType.Numeric;

        public override void ResetToPreviousValue()
        {
            Item.ItemValue = _InitialValue;
            Item.FailedFlag = _InitialFailFlag;
            LoadValuesFromItem();
        }

        public override async Task<bool> Save(bool showWarnings = true)
        {
            var doSave = true;

            // Text that does not parse skips the prompt and is saved exactly as typed.
            var isLegitReading = decimal.TryParse(CurrentReading, out decimal reading);
            if (isLegitReading && showWarnings)
            {
                if (reading < _Min || reading > _Max)
                {
                    var failureMessage = string.Empty;
                    if (FailureIsNeeded())
                    {
                        failureMessage = AppResources.NumericQuesFailureMessage + " \r\n";
                    }
                    // The message joins the inspection's Warning, an optional failure line and a
                    // closing question. Answering No returns false and leaves the inspection
                    // untouched.
                    doSave = await DialogService.DisplayYesNoAlert(AppResources.NumericQuesSaveMessage, Item.Warning + "\r\n\r\n" + failureMessage + AppResources.NumericQuesAreYouSureMessage, AppResources.AlertBtnYes, AppResources.AlertBtnNo);
                }
            }


            if (!doSave)
            {
                return false;
            }

            Item.ItemValue = CurrentReading;
            _InitialValue = Item.ItemValue;
            // FailedFlag was already set by FailIfNeeded on the last change of CurrentReading, so
            // the baseline captures the matching fail state.
            _InitialFailFlag = Item.FailedFlag;

            return true;
        }

        protected override void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName == nameof(CurrentReading))
            {
                OnCurrentReadingChanged();
            }
        }

        void OnCurrentReadingChanged()
        {
            FailIfNeeded();
            SetCheckbox();
        }

        void SetCheckbox()
        {
            if (string.IsNullOrWhiteSpace(CurrentReading))
            {
                IsChecked = false;
                CheckColor = CheckboxColor.None;
                return;
            }

            var reading = 0m;
            var isLegitReading = decimal.TryParse(CurrentReading, out reading);
            if (isLegitReading)
            {
                if (reading < _Min || reading > _Max)
                {
                    IsChecked = true;
                    CheckColor = CheckboxColor.Red;
                    return;
                }
            }

            IsChecked = true;
            CheckColor = CheckboxColor.Green;
        }

        void FailIfNeeded()
        {
            if (FailureIsNeeded())
            {
                Item.FailedFlag = "Y";
                return;
            }
            Item.FailedFlag = "N";
        }

        /// <summary>
        /// MCItemsFail holds two '~'-separated flags: index 0 for below min and index 1 for above
        /// max. For example, with min 10, max 20 and "N~Y", a reading of 25 fails while 5 and 15 do
        /// not. A blank or unparsable reading never fails.
        /// </summary>
        bool FailureIsNeeded()
        {
            if (string.IsNullOrWhiteSpace(Item?.MCItemsFail) || string.IsNullOrWhiteSpace(CurrentReading))
            {
                return false;
            }

            var fails = Item.MCItemsFail.Split('~');
            var fail = false;
            var reading = 0m;
            var isLegitReading = decimal.TryParse(CurrentReading, out reading);

            if (isLegitReading && reading < _Min)
            {
                fail = fails.Length >= 1 && fails[0] == "Y";
            }
            if (isLegitReading && reading > _Max)
            {
                fail = fails.Length >= 2 && fails[1] == "Y";
            }

            return fail;
        }

        void LoadValuesFromItem()
        {
            if (Item == null)
            {
                return;
            }

            // The labels use the raw min and max text even when it does not parse as a number.
            MinText = $"{AppResources.TxtMin} {Item.ItemMinValue} {Item.ItemUnitOfMeasure}";
            MaxText = $"{AppResources.TxtMax} {Item.ItemMaxValue} {Item.ItemUnitOfMeasure}";

            if (decimal.TryParse(Item.ItemMinValue, out decimal minVal))
            {
                _Min = minVal;
            }
            if (decimal.TryParse(Item.ItemMaxValue, out decimal maxVal))
            {
                _Max = maxVal;
            }

            // Cleared first, so a stored value that is not a number shows as empty. A parsed value
            // is shown in decimal's own formatting, so "07.50" becomes "7.50".
            CurrentReading = string.Empty;
            if (decimal.TryParse(Item.ItemValue, out decimal curVal))
            {
                CurrentReading = curVal.ToString();
            }
        }
    }

    /// <summary>
    /// This is the argument type of QuestionBase.OnResultSaved and carries a new value as text.
    /// </summary>
    public class QuestionValueChangedEventArgs : System.EventArgs
    {
        public string NewValue { get; set; }
    }
}
