/*
 * Presents an inspection question answered with a date, kept as text in the item's
 * ItemOptionValue. The constructor snapshots that text and parses it into DateEntered, and each
 * change of DateEntered sets the checked state. Save writes the date back in month/day/year form
 * and retakes the snapshot, which ResetToPreviousValue parses again.
 */
using System;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using SafetyScan.LocalizationResources;
using SafetyScan.Models;
using SafetyScan.Models.Enums;
using SafetyScan.Services;
using Sri.Xamarin.Models;
using Sri.Xamarin.Models.Enums;

namespace SafetyScan.ViewModels.Questions
{
    public class DateQuestion : QuestionBase
    {
        /// <summary>
        /// Raw text of ItemOptionValue, not a parsed date; it is parsed again on each reset.
        /// </summary>
        private string _InitialValue;

        private DateTime? _DateEntered;

        public override QuestionType QuestionTypeId { get => QuestionType.Date; }

        public DateTime? DateEntered { get => _DateEntered; set => SetProperty(ref _DateEntered, value);}

        public DateQuestion(Inspection item)
            : base(item)
        {
            _InitialValue = item?.ItemOptionValue;
            LoadDateFromInitialValue();
        }

        protected override void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            base.OnPropertyChanged(propertyName);

            if (propertyName == nameof(DateEntered))
            {
                OnDateEnteredChanged();
            }
        }

        public override void ResetToPreviousValue()
        {
            if (string.IsNullOrWhiteSpace(_InitialValue))
            {
                DateEntered = null;
                return;
            }

            // Invariant culture reads the month first, so "03/07/2024" becomes March 7. Text that
            // does not parse leaves DateEntered as it is, unlike empty text, which clears it.
            if (DateTime.TryParse(_InitialValue, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime initDate))
            {
                DateEntered = initDate;
            }
        }

        public override Task<bool> Save(bool showWarnings = true)
        {
            // With no date entered, ItemOptionValue keeps whatever it held, and that text becomes
            // the snapshot.
            if (DateEntered.HasValue)
            {
                // Stored as month/day/year with slashes whatever the device's culture, for example
                // "03/07/2024", and read back the same way.
                Item.ItemOptionValue = DateEntered.Value.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture);
            }

            _InitialValue = Item.ItemOptionValue;

            return Task.FromResult(true);
        }

        private void LoadDateFromInitialValue()
        {
            // Empty or unparseable text leaves DateEntered null.
            if (string.IsNullOrWhiteSpace(_InitialValue) || !DateTime.TryParse(_InitialValue, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime initDate))
            {
                return;
            }

            DateEntered = initDate;
        }

        private void OnDateEnteredChanged()
        {
            IsChecked = DateEntered.HasValue;
            CheckColor = IsChecked ? CheckboxColor.Checked : CheckboxColor.Unchecked;
        }
    }
}
