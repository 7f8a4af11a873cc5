/*
 * Backs a Xamarin.Forms page that edits one asset record, held in the static PassedAsset, and
 * saves it through the REST service. When the page appears it fills the ten drop-down collections
 * in parallel from list providers, copies the asset's plain fields into bindable properties, picks
 * each drop-down selection by matching the asset's stored ids, and then tries to download the
 * photo. Saving runs the same mapping the other way: it validates name and tag, writes the
 * properties back onto PassedAsset, posts it, re-reads a newly created asset by tag to learn its
 * id, uploads the photo, then navigates and shows a toast. Setting GeoLocation rebuilds the map
 * link through the OnPropertyChanged override.
 */
using System;
using System.Globalization;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using SafetyScan.Utilities;
using Xamarin.Forms;
using Xamarin.CommunityToolkit.ObjectModel;
using Splat;

using Sri.Xamarin.Models;
using Sri.Xamarin.Services;
using SafetyScan.Models;
using SafetyScan.Services;
using SafetyScan.Models.Enums;

namespace SafetyScan.ViewModels
{
    /// <summary>
    /// The "forReplacement" query parameter on the navigation route sets IsForReplacement. Save
    /// reads it to hand a newly created asset to ReplaceAssetViewModel instead of opening its
    /// detail page.
    /// </summary>
    [QueryProperty(nameof(IsForReplacement), "forReplacement")]
    public class EditAssetViewModel : BaseViewModel
    {
        #region Properties

        /// <summary>
        /// The asset we are editing.
        /// </summary>
        public static Asset PassedAsset { get; set; }

        #region DropDown Lists
        
        /// <summary>
        /// Filled by OnPageAppearing. Items whose provider call passes a resource prefix may show
        /// translated Text, while Value stays the raw server value.
        /// </summary>
        public ObservableCollection<DropDownListItem> AssetTypes { get; }

        /// <summary>
        /// When true, this record is being created to replace another record.
        /// </summary>
        public bool IsForReplacement { get; set; } = false;

        /// <summary>
        /// Set after AssetTypes is loaded. It is null when no item's Value equals
        /// PassedAsset.AssetTypeId as a string, and Save then writes id 0.
        /// </summary>
        private DropDownListItem _SelectedAssetType;
        public DropDownListItem SelectedAssetType
        {
            set => SetProperty(ref _SelectedAssetType, value);
            get => _SelectedAssetType;
        }

        #endregion

        #region Detail

        private string _Name;
        public string Name
        {
            set => SetProperty(ref _Name, value);
            get => _Name;
        }

        private string _AssetTag;
        public string AssetTag
        {
            set => SetProperty(ref _AssetTag, value);
            get => _AssetTag;
        }

        private string _SerialNumber;
        public string SerialNumber
        {
            set => SetProperty(ref _SerialNumber, value);
            get => _SerialNumber;
        }

        private string _Manufacturer;
        public string Manufacturer
        {
            set => SetProperty(ref _Manufacturer, value);
            get => _Manufacturer;
        }

        private string _Model;
        public string Model
        {
            set => SetProperty(ref _Model, value);
            get => _Model;
        }

        private string _Vendor;
        public string Vendor
        {
            set => SetProperty(ref _Vendor, value);
            get => _Vendor;
        }

        private string _Size;
        public string Size
        {
            set => SetProperty(ref _Size, value);
            get => _Size;
        }

        #endregion
        #region Location
        public ObservableCollection<DropDownListItem> Locations { get; }

        private DropDownListItem _SelectedLocation;
        public DropDownListItem SelectedLocation
        {
            set => SetProperty(ref _SelectedLocation, value);
            get => _SelectedLocation;
        }

        #endregion

        #region Building
        public ObservableCollection<DropDownListItem> Buildings { get; }

        private DropDownListItem _SelectedBuilding;
        public DropDownListItem SelectedBuilding
        {
            set => SetProperty(ref _SelectedBuilding, value);
            get => _SelectedBuilding;
        }

        #endregion

        #region Floor
        public ObservableCollection<DropDownListItem> Floors { get; }

        private DropDownListItem _SelectedFloor;
        public DropDownListItem SelectedFloor
        {
            set => SetProperty(ref _SelectedFloor, value);
            get => _SelectedFloor;
        }

        #endregion

        #region Area
        public ObservableCollection<DropDownListItem> Areas { get; }

        private DropDownListItem _SelectedArea;
        public DropDownListItem SelectedArea
        {
            set => SetProperty(ref _SelectedArea, value);
            get => _SelectedArea;
        }

        #endregion

        #region Zone
        public ObservableCollection<DropDownListItem> Zones { get; }

        private DropDownListItem _SelectedZone;
        public DropDownListItem SelectedZone
        {
            set => SetProperty(ref _SelectedZone, value);
            get => _SelectedZone;
        }

        #endregion

        #region Category
        public ObservableCollection<DropDownListItem> Categories { get; }

        private DropDownListItem _SelectedCategory;
        public DropDownListItem SelectedCategory
        {
            set => SetProperty(ref _SelectedCategory, value);
            get => _SelectedCategory;
        }

        #endregion

        #region Division
        public ObservableCollection<DropDownListItem> Divisions { get; }

        private DropDownListItem _SelectedDivision;
        public DropDownListItem SelectedDivision
        {
            set => SetProperty(ref _SelectedDivision, value);
            get => _SelectedDivision;
        }

        #endregion

        #region Condition
        public ObservableCollection<DropDownListItem> Conditions { get; }

        private DropDownListItem _SelectedCondition;
        public DropDownListItem SelectedCondition
        {
            set => SetProperty(ref _SelectedCondition, value);
            get => _SelectedCondition;
        }

        #endregion

        #region Status
        public ObservableCollection<DropDownListItem> Statuses { get; }

        private DropDownListItem _SelectedStatus;
        public DropDownListItem SelectedStatus
        {
            set => SetProperty(ref _SelectedStatus, value);
            get => _SelectedStatus;
        }

        #endregion

        #region Maintenance 

        private string _MaintenanceName;
        public string MaintenanceName
        {
            set => SetProperty(ref _MaintenanceName, value);
            get => _MaintenanceName;
        }
        /// <summary>
        /// Null means no date. It is parsed from the asset's date string in LoadNonDropdownFields
        /// and written back in the current culture's short date form.
        /// </summary>
        private DateTime? _MaintenanceDate;
        public DateTime? MaintenanceDate
        {
            set => SetProperty(ref _MaintenanceDate, value);
            get => _MaintenanceDate;
        }
        /// <summary>
        /// Mirrors the asset's MonitorFlag. "Y" reads as true, and any other value, including null,
        /// reads as false. On save it becomes "Y" or "N".
        /// </summary>
        private bool _Monitor;
        public bool Monitor
        {
            set => SetProperty(ref _Monitor, value);
            get => _Monitor;
        }
        private bool _Failed;
        public bool Failed
        {
            set => SetProperty(ref _Failed, value);
            get => _Failed;
        }

        #endregion

        #region Location

        /// <summary>
        /// Only assigned from the asset when both latitude and longitude are non-zero. Each new
        /// value recomputes GeoLocationMapUrl through OnPropertyChanged.
        /// </summary>
        private Location _GeoLocation;
        public Location GeoLocation
        {
            set => SetProperty(ref _GeoLocation, value);
            get => _GeoLocation;
        }
        /// <summary>
        /// Derived only from GeoLocation by OnGeoLocationChanged. It is null when there is no
        /// usable position.
        /// </summary>
        private string _GeoLocationMapUrl;
        public string GeoLocationMapUrl
        {
            set => SetProperty(ref _GeoLocationMapUrl, value);
            get => _GeoLocationMapUrl;
        }

        #endregion

        #region Photo
        /// <summary>
        /// Holds the downloaded or newly chosen image. A failed download leaves an empty array,
        /// which Save treats as no photo to upload.
        /// </summary>
        private byte[] _Photo;
        public byte[] Photo
        {
            set => SetProperty(ref _Photo, value);
            get => _Photo;
        }

        #endregion

        #region Commands

        public IAsyncCommand SaveCommand { get; }
        public IAsyncCommand CancelCommand { get; }

        #endregion

        #region private

        /// <summary>
        /// Used for the shared request parameters, the photo download, the asset save and re-read,
        /// and the photo upload.
        /// </summary>
        private readonly IRestService _RestService;
        private readonly IDialogService _DialogService;
        private readonly IListItemProvider _AssetTypesProvider;
        private readonly IListItemProvider _LocationsProvider;
        private readonly IListItemProvider _BuildingsProvider;
        private readonly IListItemProvider _FloorsProvider;
        private readonly IListItemProvider _AreasProvider;
        private readonly IListItemProvider _ZonesProvider;
        private readonly IListItemProvider _CategoriesProvider;
        private readonly IListItemProvider _DivisionsProvider;
        private readonly IListItemProvider _ConditionProvider;
        private readonly IListItemProvider _StatusProvider;
        /// <summary>
        /// Fetched only from the Splat locator, with no fallback. It supplies the app and language
        /// checks used when translating list text and when choosing the map language.
        /// </summary>
        private readonly IVariables _Variables;
        private readonly ResourceManagerUtility _ResourceManagerUtility;

        #endregion
        #endregion

        #region Constructor

        /// <summary>
        /// Each null argument falls back to a Splat-registered service, or to a
        /// WebServiceListItemProvider built from a RestService URL and two column keys. This lets
        /// tests inject fakes while the app uses the parameterless constructor.
        /// </summary>
        public EditAssetViewModel(
            IRoutingService routing,
            IRestService restService,
            IDialogService dialogService,
            IListItemProvider assetTypesProvider,
            IListItemProvider locationsProvider,
            IListItemProvider buildingsProvider,
            IListItemProvider floorsProvider,
            IListItemProvider areasProvider,
            IListItemProvider zonesProvider,
            IListItemProvider categoriesProvider,
            IListItemProvider divisionsProvider,
            IListItemProvider conditionProvider,
            IListItemProvider statusProvider
            )
            : base(routing)
        {
            _RestService = restService ?? Locator.Current.GetService<IRestService>();
            _DialogService = dialogService ?? Locator.Current.GetService<IDialogService>();
            _Variables = Locator.Current.GetService<IVariables>();
            _ResourceManagerUtility = Locator.Current.GetService<ResourceManagerUtility>() ?? new ResourceManagerUtility();

            // One parameter object is built once and passed to all ten default providers.
            var restParameters = _RestService.CreateServiceParameters();
            _AssetTypesProvider = assetTypesProvider ?? new WebServiceListItemProvider(RestService.LoadAssetTypesUrl, restParameters, "a", "n");
            _LocationsProvider = locationsProvider ?? new WebServiceListItemProvider(RestService.LoadLocationsUrl, restParameters, "l", "ln");
            _BuildingsProvider = buildingsProvider ?? new WebServiceListItemProvider(RestService.LoadBuildingsUrl, restParameters, "b", "bn");
            _FloorsProvider = floorsProvider ?? new WebServiceListItemProvider(RestService.LoadFloorsUrl, restParameters, "f", "fn");
            // Uses the same first key as the asset-type provider but a different second key, so
            // each provider keeps its own key pair.
            _AreasProvider = areasProvider ?? new WebServiceListItemProvider(RestService.LoadAreasUrl, restParameters, "a", "an");
            _ZonesProvider = zonesProvider ?? new WebServiceListItemProvider(RestService.LoadZonesUrl, restParameters, "z", "zn");
            _CategoriesProvider = categoriesProvider ?? new WebServiceListItemProvider(RestService.LoadCategoriesUrl, restParameters, "c", "cn");
            _DivisionsProvider = divisionsProvider ?? new WebServiceListItemProvider(RestService.LoadDivisionsUrl, restParameters, "d", "dn");
            _ConditionProvider = conditionProvider ?? new WebServiceListItemProvider(RestService.LoadConditionsUrl, restParameters, "c", "cn");
            _StatusProvider = statusProvider ?? new WebServiceListItemProvider(RestService.LoadStatusesUrl, restParameters, "s", "sn");

            AssetTypes = new ObservableCollection<DropDownListItem>();
            Locations = new ObservableCollection<DropDownListItem>();
            Buildings = new ObservableCollection<DropDownListItem>();
            Floors = new ObservableCollection<DropDownListItem>();
            Areas = new ObservableCollection<DropDownListItem>();
            Zones = new ObservableCollection<DropDownListItem>();
            Categories = new ObservableCollection<DropDownListItem>();
            Divisions = new ObservableCollection<DropDownListItem>();
            Conditions = new ObservableCollection<DropDownListItem>();
            Statuses = new ObservableCollection<DropDownListItem>();

            // Both commands are async. The page's buttons bind to them, and they run Cancel and
            // Save.
            CancelCommand = new AsyncCommand(Cancel);
            SaveCommand = new AsyncCommand(Save);
        }

        /// <summary>
        /// Passes null for every dependency, so all of them come from the locator or the default
        /// web-service providers.
        /// </summary>
        public EditAssetViewModel() : this(null, null, null, null, null, null, null, null, null, null, null, null, null)
        {
        }

        #endregion

        #region Methods

        /// <summary>
        /// Runs the base notification first and then, only for GeoLocation, rebuilds the map link.
        /// The property name comes from CallerMemberName when no name is passed.
        /// </summary>
        protected override void OnPropertyChanged([CallerMemberName]string propertyName = "")
        {
            base.OnPropertyChanged(propertyName);

            if (propertyName == nameof(GeoLocation)) OnGeoLocationChanged();
        }

        /// <summary>
        /// Waits for every drop-down to finish loading before setting any selection, because
        /// GetItemByValue can only match items that are already in the collections. The photo is
        /// fetched last and is awaited before IsBusy is cleared.
        /// </summary>
        protected override async Task OnPageAppearing()
        {
            //If this has already been loaded, then it doesn't need to be again.
            if (!string.IsNullOrWhiteSpace(AssetTag)) return;

            // Signals the page that loading is in progress until every list, field, selection and
            // the photo are done.
            IsBusy = true;

            //We need to load all drop downs and set the selections for each before the other values are loaded
            await Task.WhenAll(
                LoadItemsFromProvider(_AssetTypesProvider, AssetTypes, GetEnumDescription.GetDescription(MasterResourcePrefixEnum.EqpAssetType)),
                LoadItemsFromProvider(_LocationsProvider, Locations),
                LoadItemsFromProvider(_BuildingsProvider, Buildings),
                LoadItemsFromProvider(_FloorsProvider, Floors),
                LoadItemsFromProvider(_AreasProvider, Areas),
                LoadItemsFromProvider(_ZonesProvider, Zones),
                LoadItemsFromProvider(_CategoriesProvider, Categories),
                LoadItemsFromProvider(_DivisionsProvider, Divisions),
                LoadItemsFromProvider(_ConditionProvider, Conditions, GetEnumDescription.GetDescription(MasterResourcePrefixEnum.EqpCondition)),
                LoadItemsFromProvider(_StatusProvider, Statuses, GetEnumDescription.GetDescription(MasterResourcePrefixEnum.EqpStatus))
                );

            //Fill in inputs with data from the selected asset
            LoadNonDropdownFields();

            //Set the selected items after items are loaded into drop downs
            SelectedAssetType = GetItemByValue(AssetTypes, PassedAsset.AssetTypeId.ToString());
            // Each lookup turns the stored integer id into a string and compares it with item
            // Values by exact string equality. For example, LocationId 12 selects the item whose
            // Value is "12", and no match leaves the selection null.
            SelectedLocation = GetItemByValue(Locations, PassedAsset.LocationId.ToString());
            SelectedBuilding = GetItemByValue(Buildings, PassedAsset.BuildingId.ToString());
            SelectedFloor = GetItemByValue(Floors, PassedAsset.FloorId.ToString());
            SelectedArea = GetItemByValue(Areas, PassedAsset.AreaId.ToString());
            SelectedZone = GetItemByValue(Zones, PassedAsset.ZoneId.ToString());
            SelectedCategory = GetItemByValue(Categories, PassedAsset.CategoryId.ToString());
            SelectedDivision = GetItemByValue(Divisions, PassedAsset.DivisionId.ToString());
            // Condition is stored as a number, so it is stringified like the ids. Status, on the
            // next line, is already a string and is matched as is.
            SelectedCondition = GetItemByValue(Conditions, PassedAsset.Condition.ToString());
            SelectedStatus = GetItemByValue(Statuses, PassedAsset.AssetStatus);

            //Load a photo if one is saved on the server
            await LoadPhoto();

            IsBusy = false;
        }

        /// <summary>
        /// Copies text fields straight across and converts the two flag strings and the date. It
        /// also builds a Location only when the asset has coordinates, which triggers the map link.
        /// </summary>
        private void LoadNonDropdownFields()
        {
            Name = PassedAsset.Name;
            AssetTag = PassedAsset.TagId;
            SerialNumber = PassedAsset.SerialNumber;
            Manufacturer = PassedAsset.Manufacturer;
            Model = PassedAsset.Model;
            Vendor = PassedAsset.Vendor;
            Size = PassedAsset.Size;
            MaintenanceName = PassedAsset.MaintenanceName;
            // Cleared first so that a missing or unparsable date leaves the picker empty rather
            // than keeping an earlier value.
            MaintenanceDate = null;
            if (DateTime.TryParse(PassedAsset.MaintenanceDate, out var maintenanceDate))
            {
                MaintenanceDate = maintenanceDate;
            }
            Monitor = PassedAsset.MonitorFlag == "Y";
            Failed = PassedAsset.FailedFlag == "Y";

            // A zero in either coordinate is taken as no saved position, and GeoLocation keeps its
            // previous value.
            if (PassedAsset.Latitude != 0 && PassedAsset.Longitude != 0)
            {
                GeoLocation = new Location
                {
                    Latitude = PassedAsset.Latitude,
                    Longitude = PassedAsset.Longitude
                };
            }
        }

        /// <summary>
        /// This is the reverse of LoadNonDropdownFields plus the drop-down selections. It must run
        /// before TryToSaveAssetToService, because the service posts PassedAsset itself.
        /// </summary>
        private void SetValuesOnPassedAssetBeforeSave()
        {
            PassedAsset.Name = Name;
            PassedAsset.TagId = AssetTag;
            PassedAsset.SerialNumber = SerialNumber;
            PassedAsset.Manufacturer = Manufacturer;
            PassedAsset.Model = Model;
            PassedAsset.Vendor = Vendor;
            PassedAsset.Size = Size;
            PassedAsset.MaintenanceName = MaintenanceName;
            // "d" is the current culture's short date pattern. A null date is stored as an empty
            // string, not as null.
            PassedAsset.MaintenanceDate = MaintenanceDate?.ToString("d") ?? string.Empty;
            PassedAsset.MonitorFlag = Monitor ? "Y" : "N";
            PassedAsset.FailedFlag = Failed ? "Y" : "N";
            // With no position, both coordinates are saved as 0, which the loader reads back as no
            // location.
            PassedAsset.Latitude = GeoLocation?.Latitude ?? 0;
            PassedAsset.Longitude = GeoLocation?.Longitude ?? 0;

            // Each id is parsed from the selected item's Value, and an empty selection saves as 0.
            // The matching description comes from the item's Text, which may be the translated
            // text.
            PassedAsset.AssetTypeId = GetSelectedValueAsInteger(SelectedAssetType);
            PassedAsset.AssetTypeDescription = _SelectedAssetType?.Text;

            PassedAsset.LocationId = GetSelectedValueAsInteger(SelectedLocation);
            PassedAsset.LocationDescription = SelectedLocation?.Text;

            PassedAsset.BuildingId = GetSelectedValueAsInteger(SelectedBuilding);
            PassedAsset.BuildingName = SelectedBuilding?.Text;

            PassedAsset.FloorId = GetSelectedValueAsInteger(SelectedFloor);
            PassedAsset.FloorName = SelectedFloor?.Text;

            PassedAsset.AreaId = GetSelectedValueAsInteger(SelectedArea);
            PassedAsset.AreaName = SelectedArea?.Text;

            PassedAsset.ZoneId = GetSelectedValueAsInteger(SelectedZone);
            PassedAsset.ZoneDescription = SelectedZone?.Text;

            PassedAsset.CategoryId = GetSelectedValueAsInteger(SelectedCategory);
            PassedAsset.CategoryName = SelectedCategory?.Text;

            PassedAsset.DivisionId = GetSelectedValueAsInteger(SelectedDivision);
            PassedAsset.DivisionDescription = SelectedDivision?.Text;

            PassedAsset.Condition = GetSelectedValueAsInteger(SelectedCondition);
            PassedAsset.ConditionName = SelectedCondition?.Text;

            // Status is kept as the raw string Value rather than an integer, with an empty string
            // when nothing is selected.
            PassedAsset.AssetStatus = SelectedStatus?.Value ?? string.Empty;
            PassedAsset.AssetStatusName = SelectedStatus?.Text;
        }

        /// <summary>
        /// Clears the collection first so a repeated load does not duplicate items. A null or empty
        /// result leaves the collection empty. Several of these run concurrently, but each one
        /// writes only to its own collection.
        /// </summary>
        private async Task LoadItemsFromProvider(IListItemProvider provider, ObservableCollection<DropDownListItem> collection, string attributeName = null)
        {
            collection.Clear();

            var items = await provider.GetAll();
            if (items == null || items.Count <= 0) return;

            // A prefix is given only for asset types, conditions and statuses. For these, the
            // displayed Text is replaced by a resource lookup, but only in the Safety app when the
            // language is not English. Otherwise the provider's text is copied unchanged into a
            // new item.
            if (!string.IsNullOrEmpty(attributeName))
            {
                items.ForEach(x =>
                    {
                        collection.Add(new DropDownListItem
                        {
                            Value = x.Value,
                            Text = _Variables.SelectedApp == ApplicationTitle.Safety && !_Variables.IsEnglish()
                                ? _ResourceManagerUtility.GetKeyValueFromResource(attributeName, x.Text)
                                : x.Text
                        });
                    }
                );
            }
            else
            {
                // Without a prefix, the provider's item objects are added directly rather than
                // copied.
                items.ForEach(x =>
                {
                    collection.Add(x);
                }
                );
            }
        }

        /// <summary>
        /// Returns the first item whose Value equals the given string exactly, or null when there
        /// is none, when the collection is empty, or when the value is null and no item has a null
        /// Value.
        /// </summary>
        private DropDownListItem GetItemByValue(ObservableCollection<DropDownListItem> collection, string valueToSelect)
        {
            return collection.FirstOrDefault(x => x.Value == valueToSelect);
        }

        /// <summary>
        /// A null selection maps to 0. Any other item's Value goes through int.Parse, which throws
        /// if the Value is not numeric text.
        /// </summary>
        private int GetSelectedValueAsInteger(DropDownListItem selectedItem)
        {
            if (selectedItem == null) return 0;
            
            return int.Parse(selectedItem.Value);
        }

        /// <summary>
        /// Skips the download when the asset has no picture file name, leaving Photo unchanged.
        /// </summary>
        private async Task LoadPhoto()
        {
            if (string.IsNullOrWhiteSpace(PassedAsset.PictureFileName)) return;

            Photo = await TryToGetBytesFromServer(PassedAsset.PictureFileName);
        }

        /// <summary>
        /// Any failure of GetBytes, whatever the exception, is turned into an empty array, so a
        /// missing photo never stops the page from loading.
        /// </summary>
        private async Task<byte[]> TryToGetBytesFromServer(string url)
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
        /// Treats a null location, or both coordinates at zero, as having no map. It uses
        /// PassedAsset.AssetId, so the link reflects whatever record is current when the location
        /// changes.
        /// </summary>
        private void OnGeoLocationChanged()
        {
            if (GeoLocation == null || (GeoLocation.Longitude == 0 && GeoLocation.Latitude == 0))
            {
                GeoLocationMapUrl = null;
                return;
            }

            // The map page is only available in 2 languages, spanish or english.
            var lang = AppsLanguages.en.ToString();
            // Any language other than English selects the Spanish map.
            if (!_Variables.IsEnglish()) lang = AppsLanguages.es.ToString();

            // The link carries the position (with decimal points, whatever the device's culture),
            // the record id and a numeric language code from GetLangInt. The AssetId is 0 for a
            // record not yet saved.
            GeoLocationMapUrl = "https://login.assetportal.example/geoLocation.aspx?"
                + $"lat={GeoLocation.Latitude.ToString(CultureInfo.InvariantCulture)}"
                + $"&lon={GeoLocation.Longitude.ToString(CultureInfo.InvariantCulture)}"
                + $"&AssetId={PassedAsset.AssetId}"
                + $"&lang={lang.GetLangInt()}";
        }

        #region Commands

        /// <summary>
        /// Navigates back without writing anything to PassedAsset, but values already loaded into
        /// this instance stay in its properties.
        /// </summary>
        private Task Cancel()
        {
            return Routing.GoBack();
        }

        /// <summary>
        /// Returns one localized line per failed rule, each ending in CRLF. Only name and tag are
        /// required, and whitespace-only values fail the check. An empty result means the record is
        /// valid.
        /// </summary>
        private string GetValidationErrors()
        {
            string returnMessage = string.Empty;

            if (string.IsNullOrWhiteSpace(Name)) returnMessage += LocalizationResources.AppResources.ValidationMessageName + "\r\n";
            if (string.IsNullOrWhiteSpace(AssetTag)) returnMessage += LocalizationResources.AppResources.ValidationBarcodeTag + "\r\n";

            return returnMessage;
        }

        /// <summary>
        /// Follows a fixed order. It validates, copies the inputs onto PassedAsset and saves it.
        /// For a new record it re-reads the asset to get its id, then uploads any photo, and
        /// finally navigates and shows the toast.
        /// </summary>
        private async Task Save()
        {
            string validationErrors = GetValidationErrors();
            if (!string.IsNullOrWhiteSpace(validationErrors))
            {
                await _DialogService.DisplayAlert(LocalizationResources.AppResources.ValidationAlertTitle ?? "", validationErrors, LocalizationResources.AppResources.BtnAlertOK);
                return;
            }

            SetValuesOnPassedAssetBeforeSave();

            var responseFromSave = await TryToSaveAssetToService();
            // A null, blank or "Success" response counts as success. Any other text, including an
            // exception message from TryToSaveAssetToService, is shown as the error and stops the
            // save.
            if (!string.IsNullOrWhiteSpace(responseFromSave) && responseFromSave != "Success")
            {
                await _DialogService.DisplayAlert(LocalizationResources.AppResources.AlertTitleError, responseFromSave, LocalizationResources.AppResources.BtnAlertOK);
                return;
            }

            //At this point, the information was saved successfully.  
            string successMessage = LocalizationResources.AppResources.AssetMessageUpdated;
            // An AssetId of 0 on the local object marks a record that did not exist before this
            // save. The flag is captured before PassedAsset is replaced on the next lines.
            bool newRecordWasCreated = PassedAsset.AssetId == 0;
            if (newRecordWasCreated)
            {
                successMessage = LocalizationResources.AppResources.AssetMessageAdded;
                // Re-reads the asset by its tag so that PassedAsset carries the id assigned by the
                // server. If the lookup fails, an alert has already been shown and the method
                // stops without navigating.
                PassedAsset = await TryToGetAssetFromService();
                if (PassedAsset == null) return;

                // Hands the created record to the replacement flow through that view model's
                // static property.
                if (IsForReplacement) ReplaceAssetViewModel.PassedReplacementAsset = PassedAsset;
            }

            //Must save photo AFTER the Asset exists so the AssetID exists.
            if (Photo?.Length > 0)
            {
                // Runs only for a non-empty photo. A null result means the upload threw and the
                // alert was already shown, so navigation and the toast are skipped. The asset
                // itself is already saved at that point.
                var savePhotoResult = await TryToSavePhotoInService();

                if (savePhotoResult == null) return;
            }

            //only navigate to the new record if it was not the result of a replacement
            if (newRecordWasCreated && !IsForReplacement)
            {
                // A new standalone record opens its detail page. Edits and replacements return to
                // the previous page instead.
                await Routing.AssetDetails(PassedAsset);
            }
            else await Routing.GoBack();

            // The toast is shown after navigation has completed.
            await _DialogService.DisplayToast(successMessage);
        }

        /// <summary>
        /// Uploads the photo under the asset's current id. On any exception it shows an alert and
        /// returns null, which Save checks to stop.
        /// </summary>
        private async Task<string> TryToSavePhotoInService()
        {
            try
            {
                return await _RestService.SaveAssetPhoto(PassedAsset.AssetId, Photo);
            }
            catch
            {
                await _DialogService.DisplayAlert(LocalizationResources.AppResources.AssetTitleSavePhoto, LocalizationResources.AppResources.AssetMessageErrorSavePhoto, LocalizationResources.AppResources.BtnAlertOK);
                return null;
            }
        }

        /// <summary>
        /// Looks the asset up by the tag just saved. On any exception it shows a connection alert
        /// and returns null.
        /// </summary>
        private async Task<Asset> TryToGetAssetFromService()
        {
            try
            {
                return await _RestService.GetAsset(AssetTag);
            }
            catch
            {
                await _DialogService.DisplayAlert(LocalizationResources.AppResources.AssetTitleSavePhoto, LocalizationResources.AppResources.AlertMessageConnection, LocalizationResources.AppResources.BtnAlertOK);
                return null;
            }
        }

        /// <summary>
        /// Turns any exception into its message text, so Save reports a thrown error the same way
        /// as a failure message returned by the service.
        /// </summary>
        private async Task<string> TryToSaveAssetToService()
        {
            try
            {
                return await _RestService.SaveAsset(PassedAsset);
            }
            catch (Exception e)
            {
                return e.Message;
            }
        }

        #endregion
        #endregion
    }
}
