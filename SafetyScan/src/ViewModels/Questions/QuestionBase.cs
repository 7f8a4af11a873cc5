/*
 * Holds the shared state of every question view model: the inspection record it edits, the
 * checkbox state and color shown beside it, and callbacks that the hosting page supplies for the
 * camera, the details view and saved results. Subclasses report a QuestionType, which the factory
 * and template selector key on. They also implement Save and ResetToPreviousValue. The view-only
 * properties carry JsonIgnore, so serializing a question leaves them out.
 */
using Newtonsoft.Json;
using SafetyScan.Models;
using SafetyScan.Models.Enums;
using System;
using System.Threading.Tasks;
using Sri.Xamarin.Models.Enums;
using SafetyScan.Services;

namespace SafetyScan.ViewModels.Questions
{
    public abstract partial class QuestionBase : BaseViewModel
    {
        //Note: This is also saved as "Item"
        Inspection _Inspection;

        /// <summary>
        /// The checkbox color and checked state together encode a question's answer status. Each
        /// subclass sets them when its answer changes.
        /// </summary>
        CheckboxColor _CheckColor;
        bool _IsChecked;
        bool _CanChangeWithoutEditing;
        string _QuestionText;
        string _ToolId;
        string _MessageTaskRequired;
        DelegateCommand<object> _SwitchViewCommand;

        [JsonIgnore]
        public CheckboxColor CheckColor
        {
            get => _CheckColor;
            set => SetProperty(ref _CheckColor, value);
        }

        [JsonIgnore]
        public string MessageTaskRequired
        {
            get => _MessageTaskRequired;
            set => SetProperty(ref _MessageTaskRequired, value);
        }

        [JsonIgnore]
        public bool IsChecked
        {
            get => _IsChecked;
            set => SetProperty(ref _IsChecked, value);
        }

        [JsonIgnore]
        public bool CanChangeWithoutEditing
        {
            get => _CanChangeWithoutEditing;
            set => SetProperty(ref _CanChangeWithoutEditing, value);
        }

        public string ToolId
        {
            get => _ToolId;
            set => SetProperty(ref _ToolId, value);
        }

        /// <summary>
        /// Created on first access and then reused. Executing it awaits OpenQuestionDetailsFunc
        /// when one is set and otherwise does nothing.
        /// </summary>
        public DelegateCommand<object> SwitchViewCommand =>
            _SwitchViewCommand ?? (_SwitchViewCommand = new DelegateCommand<object>(ExecuteSwitchViewCommand));

        public Func<QuestionBase, string, string, Task<string>> OpenCameraFunc { get; set; }
        public Func<QuestionBase, Task> OpenQuestionDetailsFunc { get; set; }
        public Action<QuestionValueChangedEventArgs> OnResultSaved { get; set; }

        public abstract QuestionType QuestionTypeId { get; }

        /// <summary>
        /// This is true only when the inspection's AutoComFlag is exactly "Y" or "T". It is false
        /// when Item or the flag is null.
        /// </summary>
        public bool CanAddComments
        {
            get
            {
                if (Item != null && (Item.AutoComFlag?.Equals("Y") == true || Item.AutoComFlag?.Equals("T") == true))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        public string QuestionText
        {
            get => _QuestionText;
            set => SetProperty(ref _QuestionText, value);
        }

        public string MessageInitial { get => "Add comments"; }

        /// <summary>
        /// This will be the Id of this Question in the "Inspection" database table. Note that would be "InspectionResultId" in the API.
        /// </summary>
        public int LocalInspectionId { get; set; }

        /// <summary>
        /// Note the Item is actually the "Inspection" obj in the API.
        /// </summary>
        public Inspection Item
        {
            get => _Inspection;
            set => SetProperty(ref _Inspection, value);
        }
        
        public Action<QuestionBase> OnValueChanged { get; set; }

        async void ExecuteSwitchViewCommand(object obj)
        {
            if (OpenQuestionDetailsFunc != null)
            {
                await OpenQuestionDetailsFunc.Invoke(this);
            }
        }

        /// <summary>
        /// Implementations write the edited answer into Item and make it the new baseline for
        /// ResetToPreviousValue. A false result means the user declined and nothing was written.
        /// </summary>
        public abstract Task<bool> Save(bool showWarnings = true);
        public abstract void ResetToPreviousValue();
    }
}
