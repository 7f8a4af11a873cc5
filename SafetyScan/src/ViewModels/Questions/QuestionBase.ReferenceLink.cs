/*
 * Adds reference-link support to the question view model. The constructor takes the dialog service
 * from the Splat locator, marks a link available only when the item's Reference parses as an
 * absolute URI, and names it from Standard or a localized fallback. The async command passes that
 * reference to the system launcher. Setup stores the callback that opens question details.
 */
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
    public abstract partial class QuestionBase : INotifyPropertyChanged
    {
        bool _HasReferenceLink;
        string _ReferenceLinkName;

        protected IDialogService DialogService { get; }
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
        public bool ShowQuestionInfo => !string.IsNullOrWhiteSpace(Item?.QuestionInfo);
        public IAsyncCommand OpenReferenceLinkCommand { get; }
        public QuestionBase(Inspection item)
        {
            Item = item;

            DialogService = Locator.Current.GetService<IDialogService>();


            // Absolute parsing rejects relative text such as "docs/a.pdf", so only full URIs set
            // this flag.
            HasReferenceLink = !string.IsNullOrWhiteSpace(Item?.Reference) && Uri.TryCreate(Item.Reference, UriKind.Absolute, out Uri _);

            ReferenceLinkName = string.IsNullOrWhiteSpace(Item?.Standard) ? AppResources.QuesBaseViewReference : Item.Standard;

            OpenReferenceLinkCommand = new AsyncCommand(OpenReferenceLink);
        }

        public virtual void TearDown()
        {
        }

        public virtual Task Setup(Func<QuestionBase, Task> openQuestionDetailsFunc)
        {
            OpenQuestionDetailsFunc = openQuestionDetailsFunc;
            // Base Setup does no async work beyond storing the callback; overrides can add their
            // own.
            return Task.Run(() => { });
        }

        public bool IsAnswered()
        {
            // An ItemValue of "0" with no option value counts as unanswered. Item must be non-null
            // here, unlike the constructor's null-conditional checks.
            return !String.IsNullOrWhiteSpace(Item.ItemOptionValue) || (!String.IsNullOrWhiteSpace(Item.ItemValue) && Item.ItemValue != "0");
        }

        protected void OnQuestionValueChanged(string newValue)
        {
        }

        private Task OpenReferenceLink()
        {
            return Launcher.OpenAsync(Item.Reference);
        }
    }

}
