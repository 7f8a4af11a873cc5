/*
 * Drives a three-state pass/fail answer from the checkbox alone. The pair (IsChecked, CheckColor)
 * encodes empty (unchecked, None), pass (checked, Green) and fail (checked, Red). Each user toggle
 * of IsChecked moves empty to pass, pass to fail and fail to empty. Entering pass or fail may show
 * a warning and sets the inspection's fail flag from per-answer lists. Save stores "P", "F" or an
 * empty string in ItemOptionValue.
 */
using SafetyScan.Models;
using SafetyScan.Models.Enums;
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Xamarin.Forms;
using Sri.Xamarin.Models.Enums;
using SafetyScan.LocalizationResources;
using SafetyScan.Services;

namespace SafetyScan.ViewModels.Questions
{
    public class YesNoQuestion : QuestionBase
    {
        string _InitialValue;
        string _InitialFailFlag;
        /// <summary>
        /// Set while the code itself changes IsChecked, so that those changes do not re-enter the
        /// toggle cycle.
        /// </summary>
        bool _InternallySettingIsChecked;

        public YesNoQuestion(Inspection item) 
            : base (item)
        {
            CanChangeWithoutEditing = true;
            _InitialValue = item?.ItemOptionValue;
            _InitialFailFlag = item?.FailedFlag;

            LoadValuesFromItem();
        }

        public override QuestionType QuestionTypeId => QuestionType.YesNo;


        public override void ResetToPreviousValue()
        {
            Item.ItemOptionValue = _InitialValue;
            Item.FailedFlag = _InitialFailFlag;
            LoadValuesFromItem();
        }

        protected override void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            base.OnPropertyChanged(propertyName);
            // Only user-made changes reach the cycle. SetToPassValue and the other setters change
            // IsChecked inside the guard.
            if (propertyName == nameof(IsChecked) && !_InternallySettingIsChecked)
            {
                OnIsCheckedChanged();
            }
        }

        public override Task<bool> Save(bool showWarnings = true)
        {
            // Any state other than pass or fail is saved as an empty string.
            Item.ItemOptionValue 
                = IsPassValue()
                    ? "P"
                    : IsFailValue() ? "F" : string.Empty;

            _InitialValue = Item.ItemOptionValue;
            _InitialFailFlag = Item.FailedFlag;

            return Task.FromResult(true);
        }

        async void OnIsCheckedChanged()
        {
            _InternallySettingIsChecked = true;

            // Each test sees the state the previous branch left. Every target state is checked, so
            // at most one branch runs. For example, unchecking while Green lands on Red and
            // checked, which ShouldBeEmptyValue then rejects.
            if (ShouldBePassValue())
            {
                SetToPassValue();
                WarnIfNeeded();
                FailIfNeeded();
            }

            if (ShouldBeFailValue())
            {
                SetToFailValue();
                WarnIfNeeded();
                FailIfNeeded();
            }

            if (ShouldBeEmptyValue())
            {
                SetToEmptyValue();
                FailIfNeeded();
            }

            OnPropertyChanged(nameof(OnIsCheckedChanged));
            _InternallySettingIsChecked = false;

            // Once the guard is released, a failed flag or a fail answer opens the details view if
            // a handler was supplied.
            if(OpenQuestionDetailsFunc!=null && (IsFailedOrAnsweredNo()))
            {
                await OpenQuestionDetailsFunc.Invoke(this);
            }
        }

        bool IsFailedOrAnsweredNo()
        {
            return Item.FailedFlag == "Y" || (IsChecked && CheckColor == CheckboxColor.Red);
        }

        void SetToEmptyValue()
        {
            IsChecked = false;
            CheckColor = CheckboxColor.None;   
        }

        bool ShouldBeEmptyValue()
        {
            return !IsChecked && CheckColor == CheckboxColor.Red;
        }

        void SetToFailValue()
        {
            CheckColor = CheckboxColor.Red;
            IsChecked = true;
        }

        bool ShouldBeFailValue()
        {
            return !IsChecked && CheckColor == CheckboxColor.Green;
        }

        void SetToPassValue()
        {
            IsChecked = true;
            CheckColor = CheckboxColor.Green;
        }

        bool ShouldBePassValue()
        {
            return IsChecked && CheckColor == CheckboxColor.None;
        }

        /// <summary>
        /// MCItemsWarn flags index 0 for pass and index 1 for fail, so "N~Y" warns only when the
        /// answer becomes fail. The alert is not awaited, so the fail flag is set while the alert
        /// is still showing.
        /// </summary>
        void WarnIfNeeded()
        {
            if (string.IsNullOrWhiteSpace(Item?.Warning) || string.IsNullOrWhiteSpace(Item?.MCItemsWarn))
            {
                return;
            }

            var warningsArray = Item.MCItemsWarn.Split('~');

            var warn = false;
            if (IsPassValue())
            {
                warn = warningsArray.Length >= 1 && warningsArray[0] == "Y";
            }

            if (IsFailValue())
            {
                warn = warningsArray.Length >= 2 && warningsArray[1] == "Y";
            }

            if (warn)
            {
                DialogService
                    .DisplayAlert(string.Empty, Item.Warning, AppResources.BtnAlertOK);
            }
        }

        /// <summary>
        /// MCItemsFail uses the same layout. The flag is reset to "N" first, so an empty answer or
        /// an unflagged answer clears an earlier failure. With no fail list, the flag is left
        /// unchanged.
        /// </summary>
        void FailIfNeeded()
        {
            if (string.IsNullOrWhiteSpace(Item?.MCItemsFail))
            {
                return;
            }

            var failsArray = Item.MCItemsFail.Split('~');

            var fail = false;
            if (IsPassValue())
            {
                fail = failsArray.Length >= 1 && failsArray[0] == "Y";
            }

            if (IsFailValue())
            {
                fail = failsArray.Length >= 2 && failsArray[1] == "Y";
            }

            Item.FailedFlag = "N";
            if (fail)
            {
                Item.FailedFlag = "Y";
            }
        }

        /// <summary>
        /// Maps a stored "P", "F" or blank to the checkbox state inside the guard, so loading
        /// neither warns nor touches FailedFlag. Any other stored value leaves the checkbox as it
        /// was.
        /// </summary>
        void LoadValuesFromItem()
        {
            _InternallySettingIsChecked = true;

            if (Item?.ItemOptionValue == "P")
            {
                SetToPassValue();
            }

            if (Item?.ItemOptionValue == "F")
            {
                SetToFailValue();
            }

            if (string.IsNullOrWhiteSpace(Item?.ItemOptionValue))
            {
                SetToEmptyValue();
            }


            _InternallySettingIsChecked = false;
        }

        bool IsPassValue()
        {
            return IsChecked && CheckColor == CheckboxColor.Green;
        }

        bool IsFailValue()
        {
            return IsChecked && CheckColor == CheckboxColor.Red;
        }
    }
}
