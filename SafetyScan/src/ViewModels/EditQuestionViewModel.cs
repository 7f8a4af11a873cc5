/*
 * Edits one question passed in through the static PassedQuestion, which must hold it before the
 * page appears; OnPageAppearing copies it into CurrentQuestion and loads its flags, notes and
 * photos. Photos mirrors the item's photos that are not marked for deletion. Its change handler
 * writes adds, removes and replaces back to the item's Photo list by the same index, except while
 * LoadPhotos refills it. Save copies the flags and notes onto the item, validates, sends this one
 * item to the service, then uploads or deletes photos and goes back. Cancel rolls the question
 * back and drops photo changes that were not sent.
 */
using System;
using System.Runtime.CompilerServices;
using System.Linq;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using Xamarin.CommunityToolkit.ObjectModel;
using System.Threading.Tasks;
using SafetyScan.Models;
using SafetyScan.Services;
using SafetyScan.ViewModels.Questions;
using Sri.Xamarin.Services;
using Sri.Xamarin.Models.Enums;
using SafetyScan.LocalizationResources;
using SafetyScan.ViewModels;
using Splat;
using Xamarin.Forms.Internals;

namespace SafetyScan.ViewModels
{
    public class EditQuestionViewModel : BaseViewModel
    {
        // Services
        readonly IRestService _RestService;
        readonly IDialogService _DialogService;

        // Private fields
        static QuestionBase _PassedQuestion;
        /// <summary>
        /// True while LoadPhotos rebuilds Photos, so the collection handler does not treat the
        /// refill as user edits.
        /// </summary>
        bool _IsLoadingPhotos;
        bool _ShouldMonitor;
        bool _WasCorrected;
        /// <summary>
        /// Stops flag values the user has already changed from being overwritten by the Item again.
        /// It is never cleared, so the flags are read from the Item once per view model.
        /// </summary>
        bool _FlagsWereLoaded;
        bool _IsFailed;
        string _Notes;
        ObservableCollection<byte[]> _Photos;
        bool _ShowNotes;
        bool _ShowShouldMonitor;
        bool _ShowWasCorrected;
        QuestionBase _CurrentQuestion;
        string _CurrentPhotoDescription;
        /// <summary>
        /// Position in Photos, which matches the position among the item's photos not marked for
        /// deletion. A value of -1 means no photo is selected.
        /// </summary>
        int _CurrentPhotoIndex;

        // Properties
        public static QuestionBase PassedQuestion
        {
            get => _PassedQuestion;
            set => _PassedQuestion = value;
        }

        public bool ShouldMonitor
        {
            get => _ShouldMonitor;
            set => SetProperty(ref _ShouldMonitor, value);
        }
        public bool WasCorrected
        {
            get => _WasCorrected;
            set => SetProperty(ref _WasCorrected, value);
        }
        public bool IsFailed
        {
            get => _IsFailed;
            set => SetProperty(ref _IsFailed, value);
        }
        public string Notes
        {
            get => _Notes;
            set => SetProperty(ref _Notes, value);
        }
        public ObservableCollection<byte[]> Photos
        {
            get => _Photos;
            set => SetProperty(ref _Photos, value);
        }
        public bool ShowNotes
        {
            get => _ShowNotes;
            set => SetProperty(ref _ShowNotes, value);
        }
        public bool ShowShouldMonitor
        {
            get => _ShowShouldMonitor;
            set => SetProperty(ref _ShowShouldMonitor, value);
        }
        public bool ShowWasCorrected
        {
            get => _ShowWasCorrected;
            set => SetProperty(ref _ShowWasCorrected, value);
        }
        public QuestionBase CurrentQuestion
        {
            get => _CurrentQuestion;
            set => SetProperty(ref _CurrentQuestion, value);
        }
        public string CurrentPhotoDescription
        {
            get => _CurrentPhotoDescription;
            set => SetProperty(ref _CurrentPhotoDescription, value);
        }
        public int CurrentPhotoIndex
        {
            get => _CurrentPhotoIndex;
            set => SetProperty(ref _CurrentPhotoIndex, value);
        }

        // Commands
        public IAsyncCommand CancelCommand { get; }
        public IAsyncCommand SaveCommand { get; }

        public EditQuestionViewModel(
            IRoutingService routing,
            IRestService restService,
            IDialogService dialogService)
            : base(routing)
        {
            Photos = new ObservableCollection<byte[]>();

            // With multiple executions disallowed, a tap while a save or cancel is still running
            // does nothing.
            CancelCommand = new AsyncCommand(Cancel, allowsMultipleExecutions: false);
            SaveCommand = new AsyncCommand(Save, allowsMultipleExecutions: false);

            _RestService = restService ?? Locator.Current.GetService<IRestService>();
            _DialogService = dialogService ?? Locator.Current.GetService<IDialogService>();

            // Subscribed once, for the life of the view model. Every change to Photos outside
            // LoadPhotos goes through this handler.
            Photos.CollectionChanged += Photos_CollectionChanged;
        }
        public EditQuestionViewModel() : this(null, null, null) { }

        /// <summary>
        /// The question's PropertyChanged handler is attached here and removed when the page
        /// disappears, so a question not on screen does not drive this view model. Photos load last
        /// and may call the service.
        /// </summary>
        protected override async Task OnPageAppearing()
        {
            CurrentQuestion = PassedQuestion;
            LoadFlagsFromQuestion();
            SetShowFlags();
            LoadNotesFromQuestion();

            if (CurrentQuestion != null)
            {
                CurrentQuestion.PropertyChanged += CurrentQuestion_PropertyChanged;
            }
			
            await LoadPhotos();
        }

        protected override Task OnPageDisappearing()
        {
            if (CurrentQuestion != null)
            {
                CurrentQuestion.PropertyChanged -= CurrentQuestion_PropertyChanged;
            }

            return base.OnPageDisappearing();
        }
        protected override Task OnBackButton(BackNavigationSource? source) =>
            Cancel();
        /// <summary>
        /// Every change of index, including the reset to -1, reloads the description, so -1 yields
        /// an empty description.
        /// </summary>
        protected override void OnPropertyChanged([CallerMemberName]string propertyName = "")
        {
            base.OnPropertyChanged(propertyName);

            if (propertyName == nameof(CurrentPhotoIndex))
            {
                LoadCurrentPhotoDescription();
            }
        }

        void CurrentQuestion_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A change to the question's answer keeps the flags the user set and updates which
            // fields are shown.
            LoadFlagsFromQuestion();
            SetShowFlags();
        }
        async Task Cancel()
        {
            // Cancel rolls the question back to its last saved value, including changes made by
            // the answer control. Its photo changes go too: the photos load again from the service
            // when it opens next.
            CurrentQuestion?.ResetToPreviousValue();
            CurrentQuestion?.Item?.Photos.Clear();
            await Routing.GoBack();
        }
        /// <summary>
        /// Unchecked questions get their option value cleared here, even when validation then
        /// fails. Rule: a question flagged for monitoring, or with any photo kept, must be
        /// answered. For example, ShouldMonitor true on an unanswered question shows the monitor
        /// alert and returns false.
        /// </summary>
        async Task<bool> Validate()
        {
            bool questionIsAnswered = CurrentQuestion?.IsAnswered() ?? false;

            if (!CurrentQuestion.IsChecked)
            {
                CurrentQuestion.Item.ItemOptionValue = "";
            }

            if (ShouldMonitor && !questionIsAnswered)
            {
                await _DialogService.DisplayAlert(AppResources.AlertTitleCannotSave, AppResources.AlertMessageMonitor, AppResources.BtnAlertOK);
                return false;
            }
            // Counts only photos not marked for deletion. With two photos, one of them marked, the
            // count is 1, so the question must be answered.
            if ((CurrentQuestion?.Item.Photos.Count(x => !x.ShouldDelete) ?? 0) > 0 && !questionIsAnswered)
            {
                await _DialogService.DisplayAlert(AppResources.AlertTitleCannotSave, AppResources.AlertMessageSavePhoto, AppResources.BtnAlertOK);
                return false;
            }

            return true;
        }

        /// <summary>
        /// The failed flag is written before the question's own Save(true), and a false result
        /// stops here. Notes and the other flags are copied only for fields that are shown, and
        /// validation runs only after that. An empty id from the service stops the save, and the
        /// page stays open.
        /// </summary>
        async Task Save()
        {
            IsBusy = true;
            // The item stores flags as "Y" or "N" strings.
            CurrentQuestion.Item.FailedFlag = IsFailed ? "Y" : "N";
            if (!await (CurrentQuestion?.Save(true)))
            {
                IsBusy = false;
                return;
            }
            // Hidden fields keep whatever value the item already held.
            if (ShowNotes)
            {
                CurrentQuestion.Item.Notes = Notes;
            }
            if (ShowShouldMonitor)
            {
                CurrentQuestion.Item.MonitorFlag = ShouldMonitor ? "Y" : "N";
            }
            if (ShowWasCorrected)
            {
                CurrentQuestion.Item.CorrectedImmediately = WasCorrected ? "Y" : "N";
            }
            if (!await Validate())
            {
                IsBusy = false;
                return;
            }
            var id = await TryToSaveInspectionInService();

            if (string.IsNullOrWhiteSpace(id))
            {
                IsBusy = false;
                return;
            }

            // An item not yet on the server has no id or "0". It takes the returned id, so an item
            // with id "0" and a reply of "57" becomes "57", and its photos are then sent under
            // that id.
            if (string.IsNullOrWhiteSpace(CurrentQuestion.Item.InspectionItemId) || CurrentQuestion.Item.InspectionItemId == "0")
            {
                CurrentQuestion.Item.InspectionItemId = id;
            }

            // Photos are sent after the item so that the item id exists. An exception here shows
            // the save error and leaves the page open.
            try
            {
                await SavePhotosIfNeeded(CurrentQuestion.Item);
            }
            catch
            {
                await _DialogService.DisplayAlert(AppResources.AssetTitleSavePhoto, AppResources.AssetMessageErrorSavePhoto, AppResources.BtnAlertOK);
                IsBusy = false;
                return;
            }

            await Routing.GoBack();
            IsBusy = false;
        }

        /// <summary>
        /// Only this item is sent, with complete false. An exception shows a server alert and
        /// returns null, which Save treats as a failure.
        /// </summary>
        async Task<string> TryToSaveInspectionInService()
        {
            try
            {
                return await _RestService.SaveInspection( new List<Inspection> { CurrentQuestion.Item }, false);
            }
            catch
            {
                await _DialogService.DisplayAlert(AppResources.AssetTitleSavePhoto, AppResources.AlertMessageErrorServer, AppResources.BtnAlertOK);
                return null;
            }
        }
        /// <summary>
        /// A flag is true only for exactly "Y"; any other value, null included, gives false.
        /// </summary>
        void LoadFlagsFromQuestion()
        {
            if (CurrentQuestion?.Item == null || _FlagsWereLoaded)
            {
                return;
            }
            IsFailed = CurrentQuestion.Item.FailedFlag == "Y";
            ShouldMonitor = CurrentQuestion.Item.MonitorFlag == "Y";
            WasCorrected = CurrentQuestion.Item.CorrectedImmediately == "Y";
            _FlagsWereLoaded = true;
        }

        /// <summary>
        /// Monitoring is always shown. Example: a checked red or checked yellow question shows
        /// notes and the corrected flag, while a checked green or unchecked gray one hides both.
        /// </summary>
        void SetShowFlags()
        {
            if (CurrentQuestion == null)
            {
                return;
            }

            var checkMarkGrayNotChecked = (!CurrentQuestion.IsChecked && CurrentQuestion.CheckColor == CheckboxColor.Gray);
            var checkMarkRed = (CurrentQuestion.IsChecked && CurrentQuestion.CheckColor == CheckboxColor.Red);
            var checkMarkYellow = (CurrentQuestion.IsChecked && CurrentQuestion.CheckColor == CheckboxColor.Yellow);

            ShowShouldMonitor = true;

            // Notes and corrected show for checked red or checked yellow.
            ShowNotes = ((checkMarkRed && !checkMarkGrayNotChecked) || checkMarkYellow);
            ShowWasCorrected = ((checkMarkRed && !checkMarkGrayNotChecked) || checkMarkYellow);
        }
        /// <summary>
        /// The service is asked only when the item holds no photos. Photos already in memory use
        /// their bytes and others are downloaded by file link. A failed download adds an empty
        /// array, so positions still match the item's list.
        /// </summary>
        async Task LoadPhotos()
        {
            var currentItem = CurrentQuestion?.Item;
            if (currentItem == null)
            {
                return;
            }
            if (currentItem.Photos.Count <= 0)
            {
                // A failed or null fetch gives an empty list, so the loop below does nothing.
                currentItem.Photos = await TryToGetPhotosFromService(currentItem);
            }

            _IsLoadingPhotos = true;
            Photos.Clear();
            foreach (var photo in currentItem.Photos)
            {
                if (!photo.ShouldDelete)
                {
                    Photos.Add(photo.PhotoBytes ?? await TryToGetPhotoBytesFromServer(photo.File));
                }
            }

            ResetCurrentPhotoIndex();
            _IsLoadingPhotos = false;
        }

        async Task<List<Photo>> TryToGetPhotosFromService(Inspection currentItem)
        {
            try
            {
                return await _RestService.GetPhotos(currentItem.InspectionId.ToString(), currentItem.InspectionItemId) ?? new List<Photo>();
            }
            catch
            {
                return new List<Photo>();
            }
        }
        async Task<byte[]> TryToGetPhotoBytesFromServer(string url)
        {
            try
            {
                return await _RestService.GetBytes(url);
            }
            catch
            {
                return new byte[0];
            }
        }

        /// <summary>
        /// Each user change is mapped by index. Example: removing the photo at index 1 of Photos
        /// marks the second non-deleted item photo for deletion.
        /// </summary>
        void Photos_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (_IsLoadingPhotos)
            {
                return;
            }
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                // Adds carry new byte arrays in NewItems. Removes and replaces are located by
                // their old index.
                AddPhotos(e.NewItems.Cast<byte[]>());
            }
            else if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                DeletePhoto(e.OldStartingIndex);
            }
            else if (e.Action == NotifyCollectionChangedAction.Replace)
            {
                UpdatePhoto(e.OldStartingIndex);
            }
        }

        async Task SavePhotosIfNeeded(Inspection item)
        {
            if (item.Photos.Count > 0)
            {
                foreach (var photo in item.Photos)
                {
                    // Deleted photos are removed on the server by id, unless they never reached it,
                    // and are never uploaded. A photo with bytes in memory is uploaded, and one that
                    // only has a file link is left alone.
                    if (photo.ShouldDelete && photo.InspectionItemPicId != 0)
                    {
                        await _RestService.DeletePhoto(photo.InspectionItemPicId.ToString());
                    }
                    else if (!photo.ShouldDelete && photo.PhotoBytes != null)
                    {
                        await _RestService.UpdatePhotoAsync(item.InspectionId.ToString(), item.InspectionItemId, photo.InspectionItemPicId.ToString(), photo.Description ?? string.Empty, photo.PhotoBytes);
                    }
                }
                // Once sent, the photos load again from the service, with their ids, when the
                // question opens next, so nothing is sent twice.
                item.Photos.Clear();
            }
        }
        /// <summary>
        /// Called after every photo change, so the description field is cleared for the next
        /// selection.
        /// </summary>
        void ResetCurrentPhotoIndex()
        {
            CurrentPhotoIndex = -1;
            CurrentPhotoDescription = string.Empty;
        }
        void LoadCurrentPhotoDescription()
        {
            var currentItem = CurrentQuestion?.Item;
            if (currentItem == null)
            {
                return;
            }

            if (CurrentPhotoIndex >= 0 && currentItem.Photos.Where(x => !x.ShouldDelete).Count() > CurrentPhotoIndex)
            {
                CurrentPhotoDescription = currentItem.Photos.Where(x => !x.ShouldDelete).ElementAt(CurrentPhotoIndex).Description;
            }
            else
            {
                CurrentPhotoDescription = string.Empty;
            }
        }
        /// <summary>
        /// New photos get pic id 0, meaning they are not on the server yet, and take the
        /// description currently typed.
        /// </summary>
        void AddPhotos(IEnumerable<byte[]> addedPhotos)
        {
            var currentItem = CurrentQuestion?.Item;
            if (currentItem == null)
            {
                return;
            }

            addedPhotos.ForEach(x => currentItem.Photos.Add(new Photo() { PhotoBytes = x, InspectionItemPicId = 0, Description = CurrentPhotoDescription }));
            ResetCurrentPhotoIndex();
        }

        void DeletePhoto(int indexOfRemove)
        {
            var currentItem = CurrentQuestion?.Item;
            if (currentItem == null)
            {
                return;
            }

            if (currentItem.Photos.Where(x => !x.ShouldDelete).Count() > indexOfRemove)
            {
                // A delete only sets a mark. The server call happens in SavePhotosIfNeeded, and
                // Cancel drops the mark with the other photo changes.
                currentItem.Photos.Where(x => !x.ShouldDelete).ElementAt(indexOfRemove).ShouldDelete = true;
            }
            ResetCurrentPhotoIndex();
        }

        /// <summary>
        /// A replace copies the new bytes from Photos at the same index and applies the current
        /// description.
        /// </summary>
        void UpdatePhoto(int indexOfExisting)
        {
            var currentItem = CurrentQuestion?.Item;
            if (currentItem == null)
            {
                return;
            }

            if (currentItem.Photos.Where(x => !x.ShouldDelete).Count() > indexOfExisting)
            {
                var currentPhoto = currentItem.Photos.Where(x => !x.ShouldDelete).ElementAt(indexOfExisting);
                currentPhoto.PhotoBytes = Photos[indexOfExisting];
                currentPhoto.Description = CurrentPhotoDescription;
            }
            ResetCurrentPhotoIndex();
        }
        /// <summary>
        /// Notes are read from the item every time the page appears.
        /// </summary>
        void LoadNotesFromQuestion()
        {
            Notes = CurrentQuestion.Item.Notes;
        }
    }
}
