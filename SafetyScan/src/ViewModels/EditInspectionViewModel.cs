/*
 * Loads the inspection items for one asset and checklist from the REST service when the page
 * appears, wraps each one in a question object made by the question factory, and lets the user
 * open a question for editing, save everything, or cancel. A question is opened by setting
 * SelectedQuestion, either through the command or through the callback each question receives, and
 * the property-change override then routes to the question editor. Saving has every question save
 * its own state, requires at least one answered question, and sends all items in one call. It
 * navigates back and shows a toast only when that call succeeds. AssetId and ChecklistId arrive as
 * query parameters and are read by the fetch when the page appears.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Splat;
using SafetyScan.Models;
using SafetyScan.Services;
using SafetyScan.ViewModels.Questions;
using Sri.Xamarin.Services;
using SafetyScan.LocalizationResources;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using System.Runtime.CompilerServices;

namespace SafetyScan.ViewModels
{
    /// <summary>
    /// The query attributes fill AssetId and ChecklistId from the route keys "assetid" and
    /// "checklistid".
    /// </summary>
    [QueryProperty(nameof(AssetId), "assetid")]
    [QueryProperty(nameof(ChecklistId), "checklistid")]
    public class EditInspectionViewModel : BaseViewModel
    {
        // Services
        readonly IRestService _RestService;
        readonly IQuestionFactory _QuestionFactory;
        readonly IDialogService _DialogService;

        // Private fields
        string _AssetId;
        string _ChecklistId;
        string _ChecklistName;
        QuestionBase _SelectedQuestion;

        // Properties
        public string AssetId { get => _AssetId; set => SetProperty(ref _AssetId, value); }
        public string ChecklistId { get => _ChecklistId; set => SetProperty(ref _ChecklistId, value); }
        public string ChecklistName { get => _ChecklistName; set => SetProperty(ref _ChecklistName, value); }
        public ObservableCollection<QuestionBase> Questions { get; }
        public QuestionBase SelectedQuestion
        {
            get => _SelectedQuestion;
            set => SetProperty(ref _SelectedQuestion, value);
        }

        // Commands
        public Command SetSelectedQuestionCommand { get; }
        public Command CancelCommand { get; }
        public Command SaveCommand { get; }
        public Command SaveAndCompleteCommand { get; }

        public EditInspectionViewModel(
            IRoutingService routing,
            IRestService restService,
            IQuestionFactory questionFactory,
            IDialogService dialogService)
            : base(routing)
        {
            // Each service falls back to the Splat locator when none is passed, which is how the
            // parameterless constructor gets its services.
            _RestService = restService ?? Locator.Current.GetService<IRestService>();
            _QuestionFactory = questionFactory ?? Locator.Current.GetService<IQuestionFactory>();
            _DialogService = dialogService ?? Locator.Current.GetService<IDialogService>();

            Questions = new ObservableCollection<QuestionBase>();

            SetSelectedQuestionCommand = new Command(SetSelectedQuestion);
            // Command does not await these async lambdas, so each run continues after the command
            // returns; IsBusy is the only sign that a save is still in progress.
            CancelCommand = new Command(async () => await Cancel());
            SaveCommand = new Command(async () => await Save());
            SaveAndCompleteCommand = new Command(async () => await SaveAndComplete());
        }
        public EditInspectionViewModel() : this(null, null, null, null) { }

        /// <summary>
        /// Items load before the header because LoadHeaderInfo reads the checklist name from the
        /// first question. SelectedQuestion is cleared last so that no question stays selected on
        /// return. Setting it to null does not navigate.
        /// </summary>
        protected override async Task OnPageAppearing()
        {
            IsBusy = true;
            await LoadInspectionItems();
            LoadHeaderInfo();
            SelectedQuestion = null;
            IsBusy = false;
        }
        /// <summary>
        /// The override must stay void to match its base, so it is async void; it lets a change of
        /// SelectedQuestion start navigation to the editor.
        /// </summary>
        protected override async void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            base.OnPropertyChanged(propertyName);

            if (propertyName == nameof(SelectedQuestion))
            {
                await OnSelectedQuestionChanged();
            }
        }
        /// <summary>
        /// A back press gets the same yes/no confirmation as the cancel command.
        /// </summary>
        protected override Task OnBackButton(BackNavigationSource? source) =>
            Cancel();
        async Task Cancel()
        {
            if (await _DialogService.DisplayYesNoAlert(AppResources.AlertTitleCancelInspection, AppResources.AlertMessageCancelInspection, AppResources.AlertBtnYes, AppResources.AlertBtnNo))
            {
                // Cancel leaves without saving anything.
                await NavigateBackToAssetDetails();
            }
        }
        async Task Save()
        {
            IsBusy = true;
            await SaveInspectionAndNavigateBack(false);
            IsBusy = false;
        }
        async Task SaveAndComplete()
        {
            IsBusy = true;
            await SaveInspectionAndNavigateBack(true);
            IsBusy = false;
        }

        /// <summary>
        /// Every question's Save(false) runs before validation and before the items are collected,
        /// so it runs even when the save is then refused. showValidationErrors only controls the
        /// validation alert; the server-failure toast always shows.
        /// </summary>
        async Task<bool> SaveInspection(bool complete, bool showValidationErrors = true)
        {
            Questions.ForEach(x =>
                {
                    x.Save(false);
                });

            if (!await ValidateBeforeSave(showValidationErrors))
            {
                return false;
            }

            // All items go to the service in one call, and the complete flag is passed through
            // unchanged.
            var inspectionsSaved = await TryToSaveInspectionItemsInService(Questions.Select(x => x.Item).ToList(), complete);

            if (!inspectionsSaved)
            {
                await _DialogService.DisplayToast(AppResources.ToastMessageProblemInspection, 3.5);
                return false;
            }

            // Here inspectionsSaved can only be true.
            return inspectionsSaved;
        }

        async Task SaveInspectionAndNavigateBack(bool complete)
        {
            if (!await SaveInspection(complete))
            {
                return;
            }

            // Navigation comes first and the toast second, and nothing here reloads the questions.
            await NavigateBackToMainPageOrTasksPage();

            string saveInspectionToast = AppResources.ToastMessageSaveInspection;
            // With complete true the toast reads the saved text, a space, then the completed text;
            // with false it reads the saved text followed by ".".
            saveInspectionToast += complete ? $" {AppResources.ToastMessageCompleted}" : ".";

            await _DialogService.DisplayToast(saveInspectionToast, 5d);
        }

        Task NavigateBackToMainPageOrTasksPage() =>
            Routing.NavigateTo("../../../../");
        Task NavigateBackToAssetDetails() =>
            Routing.NavigateTo(Device.RuntimePlatform == "iOS" ? "../../../" : "../../");
        /// <summary>
        /// Any exception, or no item id back (the service refused the save), turns into false, and
        /// the caller reports it as a toast, so no error detail reaches the user.
        /// </summary>
        async Task<bool> TryToSaveInspectionItemsInService(List<Inspection> items, bool complete)
        {
            try
            {
                return !string.IsNullOrWhiteSpace(await _RestService.SaveInspection(items, complete));
            }
            catch
            {
                return false;
            }
        }

        async Task<bool> ValidateBeforeSave(bool showValidationErrors = true)
        {
            // One answered question is enough to pass. An empty list fails because Any returns
            // false.
            var atLeastOneQuestionIsAnswered = Questions.Any(x => x.IsAnswered());

            if (!atLeastOneQuestionIsAnswered)
            {
                if (showValidationErrors)
                {
                    await _DialogService.DisplayAlert(string.Empty, AppResources.AlertMessageAnswer, AppResources.BtnAlertOK);
                }
                return false;
            }

            return true;
        }
        /// <summary>
        /// A null selection returns early. This is what lets OnPageAppearing clear the selection
        /// without opening the editor.
        /// </summary>
        async Task OnSelectedQuestionChanged()
        {
            if (SelectedQuestion == null)
            {
                return;
            }

            IsBusy = true;
            await Routing.EditQuestion(SelectedQuestion);
            IsBusy = false;
        }
        async Task LoadInspectionItems()
        {
            var inspectionData = await TryToGetInspectionFromService();

            // If the fetch fails, its alert has been shown and the questions already shown are kept
            // rather than cleared.
            if (inspectionData == null)
            {
                return;
            }

            // Clearing before the refill stops the items from doubling each time the page appears
            // again.
            if (Questions.Count > 0)
            {
                Questions.Clear();
            }

            foreach (var inspectionItem in inspectionData)
            {
                // Each question is set up with OpenQuestionDetails as its callback, so a tap
                // inside a question selects it and opens the editor.
                var question = _QuestionFactory.GetQuestionForInspection(inspectionItem);
                await question.Setup(OpenQuestionDetails);
                Questions.Add(question);
            }
        }
        Task OpenQuestionDetails(QuestionBase question)
        {
            SelectedQuestion = question;
            return Task.CompletedTask;
        }

        /// <summary>
        /// Only an exception shows the connection alert. A null returned by the service passes
        /// through without an alert and is treated the same by LoadInspectionItems.
        /// </summary>
        async Task<List<Inspection>> TryToGetInspectionFromService()
        {
            try
            {
                return await _RestService.GetInspection(AssetId, ChecklistId);
            }
            catch
            {
                await _DialogService.DisplayAlert(AppResources.AlertTitleConnection, AppResources.AlertMessageConnection, AppResources.BtnAlertOK);
                return null;
            }
        }

        /// <summary>
        /// The header name comes from the first question's item. If there are no questions or that
        /// item is null, the current ChecklistName stays as it is.
        /// </summary>
        void LoadHeaderInfo()
        {
            if (Questions == null || Questions.Count <= 0 || Questions[0]?.Item == null)
            {
                return;
            }

            ChecklistName = Questions[0].Item.ChecklistName;
        }
        /// <summary>
        /// Any command parameter that is not a QuestionBase is ignored.
        /// </summary>
        void SetSelectedQuestion(object obj)
        {
            if (!(obj is QuestionBase question))
            {
                return;
            }

            SelectedQuestion = question;
        }
    }
}
