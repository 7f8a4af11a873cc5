/*
 * Shows one asset's details and inspection history, and sends the user on to inspect, edit or
 * replace it. When the page appears, the display fields are copied from the static PassedAsset and
 * the history is fetched through the REST service. The route schedule id and frequency arrive as
 * navigation query values. Inspect checks route membership before passing the frequency on to
 * checklist selection. Picking a history row navigates to its detail because OnPropertyChanged
 * watches SelectedHistoryItem. PassedAsset must be set before navigating here, since the page,
 * history fetch and commands all read it.
 */
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using SafetyScan.Models;
using SafetyScan.Services;
using Sri.Xamarin.Services;
using SafetyScan.Utilities;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;
using SafetyScan.LocalizationResources;

namespace SafetyScan.ViewModels
{
    /// <summary>
    /// When the query has no routeScheduleId, RouteScheduleId stays 0, which Inspect treats as no
    /// route being selected.
    /// </summary>
    [QueryProperty("RouteScheduleId", "routeScheduleId")]
    [QueryProperty("RouteFrequency", "routeFrequency")]
    public class AssetDetailsViewModel : BaseViewModel
    {
        /// <summary>
        /// Each null service argument is resolved from the Splat locator. ResourceManagerUtility
        /// has no parameter and comes from the locator or, failing that, a new instance.
        /// </summary>
        public AssetDetailsViewModel(IRoutingService routing, IRestService restService,
            IVariables variables, IDialogService dialogService) : base(routing)
        {
            _RestService = restService
                ?? Splat.Locator.Current.GetService<IRestService>();
            _Variables = variables
                ?? Splat.Locator.Current.GetService<IVariables>();
            _ResourceManagerUtility = Splat.Locator.Current
                .GetService<ResourceManagerUtility>() ?? new ResourceManagerUtility();
            _DialogService = dialogService
                ?? Splat.Locator.Current.GetService<IDialogService>();
            InspectionHistory = new ObservableCollection<InspectionHistory>();
            SetHistoryItemCommand = new Command(SetHistoryItem);
            InspectCommand = new AsyncCommand(Inspect);
            EditAssetCommand = new AsyncCommand(EditAsset);
            ReplaceAssetCommand = new AsyncCommand(ReplaceAsset);
            ToggleEnlargedPhotoCommand = new Command(ToggleEnlargedPhoto);
        }

        /// <summary>
        /// Passes null for every dependency, so all the services come from the locator.
        /// </summary>
        public AssetDetailsViewModel() : this(routing: null, restService: null, variables: null, dialogService: null) { }

        /// <summary>
        /// Static, so one value is shared by every instance and is read again each time the page
        /// appears.
        /// </summary>
        public static Asset PassedAsset { get; set; }

        public int RouteScheduleId { get; set; }
        public string RouteFrequency { get; set; }

        public string AssetType { get => _AssetType; set => SetProperty(ref _AssetType, value); }
        public string Name { get => _Name; set => SetProperty(ref _Name, value); }
        public string BarcodeTag { get => _BarcodeTag; set => SetProperty(ref _BarcodeTag, value); }
        public string SerialNumber { get => _SerialNumber; set => SetProperty(ref _SerialNumber, value); }
        public string Location { get => _Location; set => SetProperty(ref _Location, value); }
        public string Building { get => _Building; set => SetProperty(ref _Building, value); }
        public string Floor { get => _Floor; set => SetProperty(ref _Floor, value); }
        public string Area { get => _Area; set => SetProperty(ref _Area, value); }
        public string Zone { get => _Zone; set => SetProperty(ref _Zone, value); }
        public string Category { get => _Category; set => SetProperty(ref _Category, value); }
        public string Division { get => _Division; set => SetProperty(ref _Division, value); }
        public string Condition { get => _Condition; set => SetProperty(ref _Condition, value); }
        public string Status { get => _Status; set => SetProperty(ref _Status, value); }
        public string Monitor { get => _Monitor; set => SetProperty(ref _Monitor, value); }
        public string Failed { get => _Failed; set => SetProperty(ref _Failed, value); }
        public string MaintenanceName { get => _MaintenanceName; set => SetProperty(ref _MaintenanceName, value); }
        public string MaintenanceDate { get => _MaintenanceDate; set => SetProperty(ref _MaintenanceDate, value); }
        public ObservableCollection<InspectionHistory> InspectionHistory { get; }
        public InspectionHistory SelectedHistoryItem { get => _SelectedHistoryItem; set => SetProperty(ref _SelectedHistoryItem, value); }
        public bool HasInspectionHistory { get => _HasInspectionHistory; set => SetProperty(ref _HasInspectionHistory, value); }
        public bool UserCanEdit { get => _UserCanEdit; set => SetProperty(ref _UserCanEdit, value); }
        public bool UserCanReplace { get => _UserCanReplace; set => SetProperty(ref _UserCanReplace, value); }
        public string PhotoUrl { get => _PhotoUrl; set => SetProperty(ref _PhotoUrl, value); }
        public bool IsEnlargedPhotoShown { get => _IsEnlargedPhotoShown; set => SetProperty(ref _IsEnlargedPhotoShown, value); }
        public Command SetHistoryItemCommand { get; }
        public IAsyncCommand InspectCommand { get; }
        public IAsyncCommand EditAssetCommand { get; }
        public IAsyncCommand ReplaceAssetCommand { get; }
        public ICommand ToggleEnlargedPhotoCommand { get; }

        /// <summary>
        /// IsBusy is cleared only after the history load has been awaited. The history load has no
        /// try/catch of its own, so it relies on TryGetInspectionHistory to turn service failures
        /// into an empty list.
        /// </summary>
        protected override async Task OnPageAppearing()
        {
            IsBusy = true;
            // Only the exact string "Y" grants the permission; any other value, null included,
            // denies it.
            UserCanEdit = _Variables.AllowEditAsset == "Y";
            UserCanReplace = _Variables.AllowReplaceAsset == "Y";
            LoadFromPassedAsset();
            await LoadInspectionHistory();
            IsBusy = false;
        }

        /// <summary>
        /// The base notification is raised first, so bindings see the new selection before
        /// navigation starts. The override cannot return a Task, so whoever set the property does
        /// not wait for the navigation to finish.
        /// </summary>
        protected override async void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName == nameof(SelectedHistoryItem))
            {
                await OnSelectedHistoryItemChanged();
            }
        }

        private void LoadFromPassedAsset()
        {
            // With no asset, every display field keeps whatever value it already held.
            if (PassedAsset == null)
            {
                return;
            }
            AssetType = PassedAsset.AssetTypeDescription;
            Name = PassedAsset.Name;
            BarcodeTag = PassedAsset.TagId;
            SerialNumber = PassedAsset.SerialNumber;
            Location = PassedAsset.LocationDescription;
            Building = PassedAsset.BuildingName;
            Floor = PassedAsset.FloorName;
            Area = PassedAsset.AreaName;
            Zone = PassedAsset.ZoneDescription;
            Category = PassedAsset.CategoryName;
            Division = PassedAsset.DivisionDescription;
            // Condition and Status are translated only for the WatchEHS app in a non-English
            // language. The lookup uses the enum description as a key prefix and the raw name as
            // the key. In every other case the raw name is shown.
            Condition = _Variables.SelectedApp == (int)ApplicationSettings.ApplicationEnum.WatchEHS && !_Variables.IsEnglish() ? 
                _ResourceManagerUtility.GetKeyValueFromResource(MasterResourcePrefixEnum.EqpCondition.GetDescription(), PassedAsset.ConditionName) : 
                PassedAsset.ConditionName;
            Status = _Variables.SelectedApp == (int)ApplicationSettings.ApplicationEnum.WatchEHS && !_Variables.IsEnglish() ?
                _ResourceManagerUtility.GetKeyValueFromResource(MasterResourcePrefixEnum.EqpStatus.GetDescription(), PassedAsset.AssetStatusName) : 
                PassedAsset.AssetStatusName;
            // A flag of "Y" shows the localized Yes; any other value, null included, shows the
            // localized No.
            Monitor = PassedAsset.MonitorFlag == "Y" ? AppResources.AlertBtnYes : AppResources.AlertBtnNo; 
            Failed = PassedAsset.FailedFlag == "Y" ? AppResources.AlertBtnYes : AppResources.AlertBtnNo;  
            MaintenanceName = PassedAsset.MaintenanceName;
            MaintenanceDate = PassedAsset.MaintenanceDate;
            PhotoUrl = PassedAsset.PictureFileName;
        }

        /// <summary>
        /// Clearing first keeps rows from doubling when the page appears again.
        /// HasInspectionHistory stays false on a null or empty result.
        /// </summary>
        private async Task LoadInspectionHistory()
        {
            InspectionHistory.Clear();
            HasInspectionHistory = false;
            var history = await TryGetInspectionHistory();
            if (history == null || history.Count <= 0)
            {
                return;
            }
            if (_Variables.SelectedApp == (int)ApplicationSettings.ApplicationEnum.WatchEHS && !_Variables.IsEnglish())
            {
                history.ForEach((p) =>
                {
                    // Only an exact "Yes" is replaced by the localized Yes; every other value is
                    // kept as the service returned it.
                    p.Monitor = p.Monitor == "Yes" ? AppResources.AlertBtnYes : p.Monitor;
                    p.Failed = p.Failed == "Yes" ? AppResources.AlertBtnYes : p.Failed;
                });   
            }
            // The flag is set only after all rows are added, so a view bound to it never shows a
            // partly filled list as loaded.
            history.ForEach((x) => InspectionHistory.Add(x));
            HasInspectionHistory = true;
        }
        
        /// <summary>
        /// Any exception, including one from a null PassedAsset, shows the connection alert and
        /// becomes null, which LoadInspectionHistory shows as no history.
        /// </summary>
        private async Task<System.Collections.Generic.List<InspectionHistory>> TryGetInspectionHistory()
        {
            try
            {
                return await _RestService.GetInspectionHistory(PassedAsset.AssetId.ToString());
            }
            catch
            {
                await _DialogService.DisplayAlert(AppResources.AlertTitleConnection, AppResources.AlertMessageConnection, AppResources.BtnAlertOK);
                return null;
            }
        }
        
        /// <summary>
        /// Any argument that is not an InspectionHistory, null included, is ignored. Setting
        /// SelectedHistoryItem triggers the navigation through OnPropertyChanged.
        /// </summary>
        private void SetHistoryItem(object obj)
        {
            if (!(obj is InspectionHistory record))
            {
                return;
            }
            SelectedHistoryItem = record;
        }
        
        private async Task OnSelectedHistoryItemChanged()
        {
            // A null selection does not navigate.
            if (SelectedHistoryItem == null)
            {
                return;
            }
            await Routing.NavigateTo("inspectiondetail?id=" + SelectedHistoryItem.InspectionId);
        }
        
        /// <summary>
        /// The nullable result has three outcomes. False shows the not-in-route alert and sends an
        /// empty frequency. True passes RouteFrequency on. Null means the connection alert was
        /// already shown, and an empty frequency is sent. Navigation happens in all three cases.
        /// For example, with RouteScheduleId 0 no check is made and the query ends in
        /// routefrequency=&amp;assetid=….
        /// </summary>
        private async Task Inspect()
        {
            var isRouteSelected = RouteScheduleId > 0;
            var routeFrequency = string.Empty;
            if (isRouteSelected)
            {
                var assetIsInRoute = await TryToGetIsAssetInRoute();
                if (assetIsInRoute == false)
                {
                    await _DialogService.DisplayAlert(AppResources.AssetAlertTitle, AppResources.AssetAlertMessage, AppResources.BtnAlertOK);
                }
                // Send the route frequency to the ChooseChecklistViewModel if
                // the selected asset is actually in the selected route
                if (assetIsInRoute == true)
                {
                    routeFrequency = RouteFrequency;
                }
            }
            // The query keys match the QueryProperty names declared on ChooseChecklistViewModel:
            // assettypeid, routefrequency and assetid.
            await Routing.NavigateTo("choosechecklist" +
                $"?assettypeid={PassedAsset.AssetTypeId}" +
                $"&routefrequency={routeFrequency}" +
                $"&assetid={PassedAsset.AssetId}");
        }

        // Returns NULL on failure
        private async Task<bool?> TryToGetIsAssetInRoute()
        {
            // Route membership is looked up by the asset's TagId together with the route schedule
            // id, not by AssetId.
            try
            {
                return await _RestService.GetIsAssetInRoute(PassedAsset.TagId, RouteScheduleId);
            }
            catch
            {
                await _DialogService.DisplayAlert(AppResources.AlertTitleConnection, 
                    AppResources.AlertMessageConnection, 
                    AppResources.BtnAlertOK);
                return null;
            }
        }

        private Task EditAsset()
        {
            // Hands the shared static asset to the routing service, which opens the edit flow.
            return Routing.EditAsset(PassedAsset, false);
        }

        private Task ReplaceAsset()
        {
            // Passes the route id and frequency unchecked, unlike Inspect, which first confirms
            // that the asset is in the route.
            return Routing.ReplaceAsset(PassedAsset, RouteScheduleId, RouteFrequency);
        }

        /// <summary>
        /// The command parameter is unused; each call flips the current state.
        /// </summary>
        private void ToggleEnlargedPhoto(object obj)
        {
            IsEnlargedPhotoShown = !IsEnlargedPhotoShown;
        }

        private readonly IRestService _RestService;
        private readonly IVariables _Variables;
        private readonly IDialogService _DialogService;
        private readonly ResourceManagerUtility _ResourceManagerUtility;
        private string _AssetType;
        private string _Name;
        private string _BarcodeTag;
        private string _SerialNumber;
        private string _Location;
        private string _Building;
        private string _Floor;
        private string _Area;
        private string _Zone;
        private string _Category;
        private string _Division;
        private string _Condition;
        private string _Status;
        private string _Monitor;
        private string _Failed;
        private string _MaintenanceName;
        private string _MaintenanceDate;
        private InspectionHistory _SelectedHistoryItem;
        private bool _HasInspectionHistory;
        private bool _UserCanEdit;
        private bool _UserCanReplace;
        private string _PhotoUrl;
        private bool _IsEnlargedPhotoShown;
    }
}
