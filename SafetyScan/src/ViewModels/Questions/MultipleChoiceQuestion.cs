/*
 * Turns an inspection's '~'-separated option list into selectable items and keeps the inspection's
 * value, option text and fail flag in step with the chosen item. Setting SelectedItem goes through
 * OnPropertyChanged, which may show a warning dialog and then updates the fail flag and the
 * checkbox. Warn and fail flags are read by the selected item's position in Items. Save copies the
 * selection into the inspection and makes it the baseline that ResetToPreviousValue restores.
 */
using SafetyScan.LocalizationResources;
using SafetyScan.Models;
using SafetyScan.Models.Enums;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Xamarin.Forms;
using Sri.Xamarin.Models;
using Sri.Xamarin.Models.Enums;

namespace SafetyScan.ViewModels.Questions
{
    public class MultipleChoiceQuestion : QuestionBase
    {
        /// <summary>
        /// The _Initial fields hold the inspection's values as of construction or the last Save.
        /// </summary>
        DropDownListItem _SelectedItem;
        string _InitialValue;
        string _InitialOptionValue;
        string _InitialFailFlag;

        /// <summary>
        /// True while LoadItems runs, so that selecting the stored answer during loading does not
        /// show the warning dialog.
        /// </summary>
        bool _IsLoadingItems;

        public override QuestionType QuestionTypeId => QuestionType.MultipleChoice;

        public ObservableCollection<DropDownListItem> Items { get; }
        public DropDownListItem SelectedItem
        {
            get => _SelectedItem;
            set => SetProperty(ref _SelectedItem, value);
        }

        public MultipleChoiceQuestion(Inspection item) 
            : base(item)
        {
            _InitialOptionValue = item?.ItemOptionValue;
            _InitialValue = item?.ItemValue;
            _InitialFailFlag = item?.FailedFlag;

            Items = new ObservableCollection<DropDownListItem>();
            LoadItems();
        }

        /// <summary>
        /// The warning is awaited before base.OnPropertyChanged runs. When a dialog shows, bindings
        /// hear of the new SelectedItem only after it is dismissed and the fail flag and checkbox
        /// are updated.
        /// </summary>
        protected override async void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            if (propertyName == nameof(SelectedItem))
            {
                await OnSelectedItemChanged();
            }

            base.OnPropertyChanged(propertyName);
        }

        public override void ResetToPreviousValue()
        {
            Item.ItemOptionValue = _InitialOptionValue;
            Item.ItemValue = _InitialValue;
            Item.FailedFlag = _InitialFailFlag;
            // This reselects the item whose Value matches the restored ItemValue, or null when
            // none matches. The assignment runs the change path again, which recomputes the fail
            // flag and checkbox and may show the warning.
            SelectedItem = Items.FirstOrDefault(x => x.Value == _InitialValue);
        }

        public override Task<bool> Save(bool showWarnings = true)
        {
            Item.ItemOptionValue = SelectedItem?.Text;
            // With nothing selected, the option text becomes null and the stored value becomes
            // "0".
            Item.ItemValue = SelectedItem?.Value ?? "0";
            _InitialOptionValue = Item.ItemOptionValue;
            _InitialValue = Item.ItemValue;
            _InitialFailFlag = Item.FailedFlag;

            return Task.FromResult(true);
        }

        /// <summary>
        /// MCItems holds entries separated by '~', with fields separated by '^'. Field 0 becomes
        /// Value and field 1 becomes Text. For example, "1^Good^x~2^Bad^y" yields (1, Good) and (2,
        /// Bad). A null Item returns at once, leaving Items empty.
        /// </summary>
        void LoadItems()
        {
            if (string.IsNullOrWhiteSpace(Item?.MCItems))
            {
                return;
            }

            _IsLoadingItems = true;

            var mcItems = Item.MCItems.Split('~');
            foreach (var mcitem in mcItems)
            {
                var parts = mcitem.Split('^');
                // Entries with two or fewer fields are skipped, so "1^Good" alone adds nothing.
                // Entries with blank text are also skipped, which shifts the positions used for
                // the warn and fail lists.
                if (parts.Length > 2)
                {
                    var ddItem = new DropDownListItem
                    {
                        Value = parts[0],
                        Text = parts[1]
                    };

                    if (!string.IsNullOrWhiteSpace(ddItem.Text))
                    {
                        Items.Add(ddItem);
                        if (ddItem.Value == Item.ItemValue)
                        {
                            SelectedItem = ddItem;
                        }
                    }
                    
                }
            }

            _IsLoadingItems = false;
        }

        async Task OnSelectedItemChanged()
        {
            if (ShouldShowWarning() && !_IsLoadingItems)
            {
                await ShowWarning();
            }
            SetFailFlag();
            SetChecked();
        }

        /// <summary>
        /// MCItemsWarn is a '~'-separated list of flags matched by position in Items. For example,
        /// "N~Y" with the second item selected gives index 1 and flag "Y", so the method returns
        /// true. An index past the end of the list means no warning.
        /// </summary>
        bool ShouldShowWarning()
        {
            if (SelectedItem == null || string.IsNullOrWhiteSpace(Item.Warning) || string.IsNullOrWhiteSpace(Item.MCItemsWarn))
            {
                return false;
            }
            var mcItemsWarn = Item.MCItemsWarn.Split('~');

            //to get the array index I need to get the index of the item in the "Items" observable collection, not from the db prop Item.MCItems
            var thisItemIndex = Items.IndexOf(SelectedItem);

            return mcItemsWarn.Length > thisItemIndex && mcItemsWarn[thisItemIndex] == "Y";
        }

        Task ShowWarning()
        {
            return DialogService.DisplayAlert(null, Item.Warning, AppResources.BtnAlertOK);
        }

        /// <summary>
        /// No selection gives None and a selection gives Green, but a failed answer overrides both
        /// with Red.
        /// </summary>
        void SetChecked()
        {
            IsChecked = SelectedItem != null;
            CheckColor = IsChecked ? CheckboxColor.Green : CheckboxColor.None;

            if (Item.FailedFlag == "Y")
            {
                CheckColor = CheckboxColor.Red;
            }
        }

        /// <summary>
        /// With no selection, no Item or no fail list, the existing fail flag is left unchanged.
        /// </summary>
        void SetFailFlag()
        {
            if (SelectedItem == null)
            {
                return;
            }
            if (Item == null)
            {
                return;
            }
            if (string.IsNullOrWhiteSpace(Item.MCItemsFail))
            {
                return;
            }

            var mcItemsFail = Item.MCItemsFail.Split('~');

            //to get the array index I need to get the index of the item in the "Items" observable collection, not from the db prop Item.MCItems
            var thisItemIndex = Items.IndexOf(SelectedItem);

            // For example, MCItemsFail "N~Y" gives "Y" when the second item is selected and "N"
            // when the first is.
            Item.FailedFlag = thisItemIndex < mcItemsFail.Length && mcItemsFail[thisItemIndex] == "Y" ? "Y" : "N";
        }
    }
}
