using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using SafetyScan.LocalizationResources;
using SafetyScan.Models;
using SafetyScan.Models.Enums;
using Sri.Xamarin.Models.Enums;
using Sri.Xamarin.Services;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Essentials;

using Splat;
namespace SafetyScan.ViewModels.Questions
{
    public abstract class QuestionBase : INotifyPropertyChanged
    {
        bool _IsChecked;
        CheckboxColor _CheckColor;
        bool _HasReferenceLink;
        string _ReferenceLinkName;

        public Inspection Item { get; }
        public bool CanChangeWithoutEditing { get; protected set; }
        protected Func<QuestionBase, Task> OpenQuestionDetailsFunc { get; private set; }
        protected IDialogService DialogService { get; }
        public bool IsChecked
        {
            get { return _IsChecked; }
            set { SetProperty(ref _IsChecked, value); }
        }
        public CheckboxColor CheckColor
        {
            get { return _CheckColor; }
            set { SetProperty(ref _CheckColor, value); }
        }
        public bool HasReferenceLink
        {
            get { return _HasReferenceLink; }
            set { SetProperty(ref _HasReferenceLink, value); }
        }
        public string ReferenceLinkName
        {
            get => _ReferenceLinkName;
            set => SetProperty(ref _ReferenceLinkName, value);
        }
        /// <summary>
        /// A null Item gives false.
        /// </summary>
        public bool ShowQuestionInfo => !string.IsNullOrWhiteSpace(Item?.QuestionInfo);
        public IAsyncCommand OpenReferenceLinkCommand { get; }
        public QuestionBase(Inspection item)
        {
            Item = item;

            DialogService = Locator.Current.GetService<IDialogService>();


            // True only for a non-blank Reference that parses as an absolute URI. A relative path
            // or a null Item gives false.
            HasReferenceLink = !string.IsNullOrWhiteSpace(Item?.Reference) && Uri.TryCreate(Item.Reference, UriKind.Absolute, out Uri _);

            // A blank Standard falls back to the localized default label.
            ReferenceLinkName = string.IsNullOrWhiteSpace(Item?.Standard) ? AppResources.QuesBaseViewReference : Item.Standard;

            OpenReferenceLinkCommand = new AsyncCommand(OpenReferenceLink);
        }

        public abstract QuestionType QuestionTypeId { get; }

        public virtual void TearDown()
        {
        }

        public virtual Task Setup(Func<QuestionBase, Task> openQuestionDetailsFunc)
        {
            OpenQuestionDetailsFunc = openQuestionDetailsFunc;
            return Task.Run(() => { });
        }

        public abstract void ResetToPreviousValue();

        public bool IsAnswered()
        {
            // Item must not be null here. A non-blank option value counts as an answer; otherwise
            // ItemValue must be non-blank and not "0", so ItemValue "0" with no option reads as
            // unanswered.
            return !String.IsNullOrWhiteSpace(Item.ItemOptionValue) || (!String.IsNullOrWhiteSpace(Item.ItemValue) && Item.ItemValue != "0");
        }

        protected bool SetProperty<T>(ref T backingStore, T value, [CallerMemberName] string propertyName = "", Action onChanged = null)
        {
            // An equal value returns false and raises no PropertyChanged. On a change, onChanged
            // runs before the notification.
            if (EqualityComparer<T>.Default.Equals(backingStore, value))
            {
                return false;
            }

            backingStore = value;

            onChanged?.Invoke();

            OnPropertyChanged(propertyName);
            return true;
        }

        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            // Copying the handler first means an unsubscribe between the null check and the call
            // cannot null it.
            var changed = PropertyChanged;
            if (changed == null)
                return;

            changed.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        protected void OnQuestionValueChanged(string newValue)
        {
        }

        public abstract Task<bool> Save(bool showWarnings = true);

        /// <summary>
        /// Item.Reference is passed unchanged. Whether it is an absolute URI is recorded only in
        /// HasReferenceLink.
        /// </summary>
        private Task OpenReferenceLink()
        {
            return Launcher.OpenAsync(Item.Reference);
        }
    }

}
