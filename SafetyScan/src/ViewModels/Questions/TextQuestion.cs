/*
 * Edits free text stored in the inspection's ItemOptionValue. The checkbox turns Green once the
 * text is non-blank. Save writes the text back and makes it the baseline, and ResetToPreviousValue
 * restores that baseline into both the inspection and the edited text.
 */
using SafetyScan.Models;
using SafetyScan.Models.Enums;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Xamarin.Forms;
using Sri.Xamarin.Models.Enums;

namespace SafetyScan.ViewModels.Questions
{
    public class TextQuestion : QuestionBase
    {
        /// <summary>
        /// Holds the text as of construction or the last Save.
        /// </summary>
        string _InitialValue;
        string _EnteredText;

        public override QuestionType QuestionTypeId => QuestionType.Text;

        public string EnteredText
        {
            get => _EnteredText;
            set => SetProperty(ref _EnteredText, value);
        }

        public TextQuestion(Inspection item) 
            :base(item)
        {
            _InitialValue = item?.ItemOptionValue;
            EnteredText = item?.ItemOptionValue;
        }

        protected override void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName == nameof(EnteredText))
            {
                OnEnteredTextChanged();
            }
        }

        public override void ResetToPreviousValue()
        {
            Item.ItemOptionValue = _InitialValue;
            EnteredText = _InitialValue;
        }

        public override Task<bool> Save(bool showWarnings = true)
        {
            Item.ItemOptionValue = EnteredText;
            _InitialValue = Item.ItemOptionValue;
            return Task.FromResult(true);
        }

        void OnEnteredTextChanged()
        {
            // Text that is only whitespace counts as unanswered.
            IsChecked = !string.IsNullOrWhiteSpace(EnteredText);
            CheckColor = IsChecked ? CheckboxColor.Green : CheckboxColor.None;
        }
    }
}
