/*
 * Finds an asset by tag, either typed in and confirmed through LookupCommand, or scanned, where
 * setting ScannedAssetTag starts the same lookup. The lookup asks the REST service for the asset.
 * A thrown error shows a connection alert. When no asset has the tag, the user is offered a new
 * one with that tag. A found asset opens its details page with the route schedule id and frequency
 * taken from the query parameters.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;
using Xamarin.CommunityToolkit.ObjectModel;
using SafetyScan.Services;
using SafetyScan.Models;
using Sri.Xamarin.Services;
using Xamarin.Forms;
using SafetyScan.LocalizationResources;
using Splat;

namespace SafetyScan.ViewModels
{
    /// <summary>
    /// Fills RouteFrequency and RouteScheduleId from the route keys "routeFrequency" and
    /// "routeScheduleId".
    /// </summary>
    [QueryProperty(nameof(RouteFrequency), "routeFrequency")]
    [QueryProperty(nameof(RouteScheduleId), "routeScheduleId")]
    public class FindAssetViewModel : BaseViewModel
    {
        // Services
        readonly IRestService _RestService;
        readonly IDialogService _DialogService;
        string _AssetTag;
        string _ScannedAssetTag;

        // Properties
        public string RouteFrequency { get; set; }
        /// <summary>
        /// Stays 0 when the route gives no schedule id.
        /// </summary>
        public int RouteScheduleId { get; set; }
        public string AssetTag { get => _AssetTag; set => SetProperty(ref _AssetTag, value); }
        public string ScannedAssetTag { get => _ScannedAssetTag; set => SetProperty(ref _ScannedAssetTag, value); }

        // Commands
        public IAsyncCommand LookupCommand { get; }

        public FindAssetViewModel(
            IRoutingService routing,
            IRestService restService,
            IDialogService dialogService)
            : base(routing)
        {
            LookupCommand = new AsyncCommand(Lookup, allowsMultipleExecutions: false);

            _RestService = restService ?? Locator.Current.GetService<IRestService>();
            _DialogService = dialogService ?? Locator.Current.GetService<IDialogService>();
        }
        public FindAssetViewModel() : this(null, null, null) { }

        /// <summary>
        /// The override must stay void to match its base, so it is async void. A blank scanned
        /// value starts no lookup.
        /// </summary>
        protected override async void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            base.OnPropertyChanged(propertyName);

            if (propertyName == nameof(ScannedAssetTag) && !string.IsNullOrWhiteSpace(ScannedAssetTag))
            {
                await LookupScannedTag();
            }
        }
        private async Task LookupScannedTag()
        {
            await PerformLookup(ScannedAssetTag);
        }
        /// <summary>
        /// A blank typed tag shows an alert with a title and no message, and no lookup runs.
        /// </summary>
        private async Task Lookup()
        {
            if (string.IsNullOrWhiteSpace(AssetTag))
            {
                await _DialogService.DisplayAlert(AppResources.AlertTitleEnterId, string.Empty, AppResources.BtnAlertOK);
                return;
            }

            await PerformLookup(AssetTag);
        }
        /// <summary>
        /// The blank check is repeated here because the scan path reaches this method directly.
        /// </summary>
        private async Task PerformLookup(string assetTag)
        {
            if (string.IsNullOrWhiteSpace(assetTag))
            {
                return;
            }

            IsBusy = true;

            // Failed is true only when the service threw an exception. A null asset with Failed
            // false means no asset has that tag.
            var (failed, asset) = await TryGetAssetFromService(assetTag);

            // A failed lookup is told as such; only a tag that no asset has is offered as a new asset.
            if (failed)
            {
                await _DialogService.DisplayAlert(AppResources.AlertTitleConnection, AppResources.AlertMessageConnection, AppResources.BtnAlertOK);
                IsBusy = false;
                return;
            }

            if (asset == null)
            {
                var confirmed = await _DialogService.DisplayYesNoAlert(AppResources.AlertTitleNewAsset, AppResources.AlertMessageNewAsset, AppResources.AlertBtnYes, AppResources.AlertBtnNo);
                if (confirmed)
                {
                    await CreateNewAsset(assetTag);
                }

                IsBusy = false;
                return;
            }

            IsBusy = false;

            // IsBusy is cleared before navigating. A null frequency is passed on as an empty
            // string.
            await Routing.AssetDetails(asset, false, RouteScheduleId, RouteFrequency ?? String.Empty);
        }
        /// <summary>
        /// The new asset only gets the tag and status "I". It is not saved here but handed to the
        /// edit page.
        /// </summary>
        async Task CreateNewAsset(string assetTag)
        {
            var asset = new Asset()
            {
                TagId = assetTag,
                AssetStatus = "I"
            };

            await Routing.EditAsset(asset, false);
        }

        /// <summary>
        /// The Failed flag keeps a thrown error apart from a null reply, which would otherwise look
        /// the same to PerformLookup.
        /// </summary>
        async Task<(bool Failed, Asset Asset)> TryGetAssetFromService(string assetTag)
        {
            try
            {
                return (false, await _RestService.GetAsset(assetTag));
            }
            catch
            {
                return (true, null);
            }
        }
    }
}
