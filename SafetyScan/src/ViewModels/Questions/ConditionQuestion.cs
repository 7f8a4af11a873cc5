/*
 * Presents an inspection question answered by picking one condition from a list. The constructor
 * snapshots the item's option value, value and fail flag. Setup then loads the list, through the
 * injected provider or a web-service one, and reselects the entry whose Value matches the stored
 * value. Every change of SelectedCondition updates the checked state. Save writes the chosen
 * entry's Text and Value into the item and retakes the snapshot, and ResetToPreviousValue restores
 * the item and the selection from that snapshot.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using SafetyScan.Models;
using SafetyScan.Models.Enums;
using SafetyScan.Services;
using Splat;
using Sri.Xamarin.Models;
using Sri.Xamarin.Models.Enums;

namespace SafetyScan.ViewModels.Questions
{
    public class ConditionQuestion : QuestionBase
    {
        /// <summary>
        /// May be null, as from the one-argument constructor; LoadConditions then builds a
        /// web-service provider on each call.
        /// </summary>
        private readonly IListItemProvider _ConditionsProvider;
        
        private DropDownListItem _SelectedCondition;

        private string _InitialValue, _InitialOptionValue, _InitialFailFlag;

        public override QuestionType QuestionTypeId { get => QuestionType.Condition; }

        public ObservableCollection<DropDownListItem> Conditions { get; }
        public DropDownListItem SelectedCondition { get => _SelectedCondition; set => SetProperty(ref _SelectedCondition, value); }

        public ConditionQuestion(Inspection item, IListItemProvider conditionsProvider)
            : base (item)
        {
            _ConditionsProvider = conditionsProvider;
            _InitialOptionValue = item?.ItemOptionValue;
            _InitialValue = item?.ItemValue;
            _InitialFailFlag = item?.FailedFlag;
            Conditions = new ObservableCollection<DropDownListItem>();
        }

        public ConditionQuestion(Inspection item)
            : this (item, null)
        { }

        protected override void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            // Handled before the base call, so IsChecked and CheckColor already hold their new
            // values when SelectedCondition's own notification goes out.
            if (propertyName == nameof(SelectedCondition))
            { OnSelectedConditionChanged(); }

            base.OnPropertyChanged(propertyName);
        }

        public override async Task Setup(Func<QuestionBase, Task> openQuestionDetailsFunc)
        {
            await base.Setup(openQuestionDetailsFunc);

            // Until this finishes, Conditions is empty, so any lookup by value in it finds
            // nothing.
            await LoadConditions();
        }

        public override void ResetToPreviousValue()
        {
            Item.ItemOptionValue = _InitialOptionValue;
            Item.ItemValue = _InitialValue;
            Item.FailedFlag = _InitialFailFlag;
            // Matched by Value against the restored snapshot; if no entry matches, the selection
            // becomes null and the question unchecked.
            SelectedCondition = Conditions.FirstOrDefault(x => x.Value == _InitialValue);
        }

        public override Task<bool> Save(bool showWarnings = true)
        {
            // With nothing selected, both fields become null. FailedFlag is not set here, only
            // copied into the snapshot.
            Item.ItemOptionValue = SelectedCondition?.Text;
            Item.ItemValue = SelectedCondition?.Value;
            _InitialOptionValue = Item.ItemOptionValue;
            _InitialValue = Item.ItemValue;
            _InitialFailFlag = Item.FailedFlag;
            return Task.FromResult(true);
        }

        private async Task LoadConditions()
        {
            IListItemProvider listItemProvider = _ConditionsProvider ?? new WebServiceListItemProvider(RestService.LoadConditionsUrl, Locator.Current.GetService<IRestService>().CreateServiceParameters(), "c", "cn", null);
            List<DropDownListItem> conditions = await listItemProvider.GetAll();
            if (conditions?.Count > 0)
            {
                // Entries are appended without clearing Conditions first; a null or empty result
                // adds nothing.
                conditions.ForEach(x => Conditions.Add(x));
            }

            if (!string.IsNullOrWhiteSpace(Item?.ItemValue))
            {
                SelectedCondition = Conditions.FirstOrDefault(x => x.Value == Item.ItemValue);
            }
        }

        private void OnSelectedConditionChanged()
        { SetChecked(); }

        private void SetChecked()
        {
            IsChecked = SelectedCondition is not null;
            CheckColor = IsChecked ? CheckboxColor.Checked : CheckboxColor.Unchecked;
        }
    }
}
