/*
 * Drives the page that swaps one asset for another. The asset to replace and the chosen
 * replacement live in static properties, so they carry across navigation and across instances.
 * LoadAssetProperties copies them into the bound fields, and CanReplace enables the Replace
 * command only once both are set. A replacement is found by a typed or scanned tag through the
 * REST service, with an offer to create a new asset when nothing matches. After confirmation the
 * service performs the swap, and the view model goes back two pages and opens the replacement's
 * details, passing on the route schedule id and frequency received as query parameters.
 */
using System;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using SafetyScan.LocalizationResources;
using SafetyScan.Models;
using SafetyScan.Services;
using SafetyScan.Utilities;
using Splat;
using Sri.Xamarin.Services;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;

namespace SafetyScan.ViewModels
{
    [QueryProperty(nameof(RouteScheduleId), "routeScheduleId")]
    [QueryProperty(nameof(RouteFrequency), "routeFrequency")]
    public class ReplaceAssetViewModel : BaseViewModel
    {
        private readonly IDialogService _DialogService;
        private readonly IRestService _RestService;

        string _Name;
        string _BarcodeTag;
        string _SerialNumber;

        string _AssetTagToLookup;

        string _ScannedAssetTag;

        bool _IsLookupShown;

        bool _IsReplacementInfoShown;

        string _ReplacementName;
        string _ReplacementBarcodeTag;
        string _ReplacementSerialNumber;

        /// <summary>
        /// Nothing in this class resets these, so once a replacement is found it stays set here.
        /// </summary>
        public static Asset PassedAssetToReplace { get; set; }
        public static Asset PassedReplacementAsset { get; set; }

        public int RouteScheduleId { get; set; }
        public string RouteFrequency { get; set; }

        public string Name { get => _Name; set => SetProperty(ref _Name, value); }
        public string BarcodeTag { get => _BarcodeTag; set => SetProperty(ref _BarcodeTag, value); }
        public string SerialNumber { get => _SerialNumber; set => SetProperty(ref _SerialNumber, value); }

        public string AssetTagToLookup { get => _AssetTagToLookup; set => SetProperty(ref _AssetTagToLookup, value); }

        public string ScannedAssetTag { get => _ScannedAssetTag; set => SetProperty(ref _ScannedAssetTag, value); }

        public bool IsLookupShown { get => _IsLookupShown; set => SetProperty(ref _IsLookupShown, value); }

        public bool IsReplacementInfoShown { get => _IsReplacementInfoShown; set => SetProperty(ref _IsReplacementInfoShown, value); }

        public string ReplacementName { get => _ReplacementName; set => SetProperty(ref _ReplacementName, value); }
        public string ReplacementBarcodeTag { get => _ReplacementBarcodeTag; set => SetProperty(ref _ReplacementBarcodeTag, value); }
        public string ReplacementSerialNumber { get => _ReplacementSerialNumber; set => SetProperty(ref _ReplacementSerialNumber, value); }

        public IAsyncCommand LookupCommand { get; }

        public IAsyncCommand CancelCommand { get; }

        public IAsyncCommand ReplaceCommand { get; }

        public ReplaceAssetViewModel(IRoutingService routing, IDialogService dialogService, IRestService restService)
            : base(routing)
        {
            // With multiple executions off, each command cannot run again until its current run
            // has finished.
            LookupCommand = new AsyncCommand(Lookup, allowsMultipleExecutions: false);
            CancelCommand = new AsyncCommand(Cancel, allowsMultipleExecutions: false);
            // CanReplace is only re-read when RaiseCanExecuteChanged is called, which is why
            // OnPageAppearing and FindReplacement call it after the static assets may have
            // changed.
            ReplaceCommand = new AsyncCommand(Replace, CanReplace, allowsMultipleExecutions: false);
            // Null arguments, as from the parameterless constructor, fall back to services
            // registered with Splat's locator.
            _DialogService = dialogService ?? Locator.Current.GetService<IDialogService>();
            _RestService = restService ?? Locator.Current.GetService<IRestService>();
        }

        public ReplaceAssetViewModel()
            : this(null, null, null)
        { }

        protected override Task OnPageAppearing()
        {
            // Rebuilds the shown fields from the static assets on each appearance, also after
            // returning from the new-asset page. PassedAssetToReplace must be set before
            // navigating here or this throws. The Replace button re-queries, as a new asset may
            // have been saved as the replacement.
            LoadAssetProperties();
            ReplaceCommand.RaiseCanExecuteChanged();
            return base.OnPageAppearing();
        }

        /// <summary>
        /// async void: setting ScannedAssetTag starts the lookup, and the setter returns before the
        /// lookup has finished.
        /// </summary>
        protected override async void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            base.OnPropertyChanged(propertyName);

            if (propertyName == nameof(ScannedAssetTag))
            {
                await FindReplacement(ScannedAssetTag);
            }
        }

        private Task Lookup()
        { return FindReplacement(AssetTagToLookup); }

        /// <summary>
        /// Shared by the typed lookup and the scan path; every return clears IsBusy, which was set
        /// at the start.
        /// </summary>
        private async Task FindReplacement(string assetTag)
        {
            IsBusy = true;

            var (failed, replacement) = await TryToGetAssetFromService(assetTag);
            // A failed lookup is reported; an empty one offers to create a new asset with this tag.
            if (failed)
            {
                await _DialogService.DisplayAlert(AppResources.AlertTitleConnection, AppResources.AlertMessageConnection, AppResources.BtnAlertOK);
                IsBusy = false;
                return;
            }
            // A successful call returning null is the not-found case; declining the offer leaves
            // the page as it was.
            if (replacement == null)
            {
                bool createNewAssetConfirmed = await _DialogService.DisplayYesNoAlert(AppResources.AlertTitleEnterNewAsset, AppResources.AlertMessageEnterNewAsset, AppResources.AlertBtnYes, AppResources.AlertBtnNo);
                if (createNewAssetConfirmed)
                {
                    await CreateNewAsset(assetTag);
                }
                IsBusy = false;
                return;
            }

            // Set before LoadAssetProperties so that the page switches from the lookup panel to
            // the replacement details.
            PassedReplacementAsset = replacement;

            Device.BeginInvokeOnMainThread(() => ReplaceCommand.RaiseCanExecuteChanged());

            LoadAssetProperties();

            IsBusy = false;
        }

        private async Task<(bool Failed, Asset Asset)> TryToGetAssetFromService(string assetTag)
        {
            // A service error is told apart from "not found".
            try { return (false, await _RestService.GetAsset(assetTag)); }
            catch { return (true, null); }
        }

        private Task CreateNewAsset(string assetTag)
        {
            // Only the tag and a status are set; the asset is handed to Routing.EditAsset rather
            // than saved here.
            Asset newAsset = new Asset { TagId = assetTag, AssetStatus = "I" };
            return Routing.EditAsset(newAsset, true);
        }

        private Task Cancel()
        { return Routing.GoBack(); }

        private void LoadAssetProperties()
        {
            // PassedAssetToReplace is read without a null check; only the replacement fields
            // tolerate null.
            Name = PassedAssetToReplace.Name;
            BarcodeTag = PassedAssetToReplace.TagId;
            SerialNumber = PassedAssetToReplace.SerialNumber;

            // Exactly one of the lookup and replacement panels is visible at a time.
            IsLookupShown = PassedReplacementAsset is null;
            IsReplacementInfoShown = PassedReplacementAsset is not null;

            ReplacementName = PassedReplacementAsset?.Name;
            ReplacementBarcodeTag = PassedReplacementAsset?.TagId;
            ReplacementSerialNumber = PassedReplacementAsset?.SerialNumber;
        }

        private bool CanReplace()
        { return PassedAssetToReplace is not null && PassedReplacementAsset is not null; }

        private async Task Replace()
        {
            IsBusy = true;

            // For Name "Pump 1" and ReplacementName "Pump 2", the message reads "<text> 'Pump 1'
            // <text> 'Pump 2'?", with the two resource texts in place of <text>.
            bool yes = await _DialogService.DisplayYesNoAlert(AppResources.AlertTitleReplace, AppResources.AlertMessageReplace + " '" + Name + "' " + AppResources.AlertMessageReplaceWith + " '" + ReplacementName + "'?", AppResources.AlertBtnYes, AppResources.AlertBtnNo);
            if (yes)
            {
                bool success = await TryToReplaceAssetInService();
                if (success)
                {
                    // The replacement is fetched again by its tag so the details page shows the
                    // state after the server-side swap; if that fails, it shows it as looked up.
                    Asset newAsset = (await TryToGetAssetFromService(ReplacementBarcodeTag)).Asset ?? PassedReplacementAsset;
                    // Two pages are removed before the details page opens, and the toast is shown
                    // once that page has opened.
                    await Routing.GoBack();
                    await Routing.GoBack();
                    await Routing.AssetDetails(newAsset, false, RouteScheduleId, RouteFrequency);

                    await _DialogService.DisplayToast(AppResources.ToastMessageReplaced, 5);
                }
            }

            // Also reached when the user declines or the swap fails, which leaves the page open
            // with both assets still set.
            IsBusy = false;
        }

        private async Task<bool> TryToReplaceAssetInService()
        {
            try
            {
                // As with an asset's save, an empty reply or "Success" means replaced; any other
                // text is the service's error, shown as it is.
                var reply = await _RestService.ReplaceAsset(PassedAssetToReplace.AssetId, PassedReplacementAsset.AssetId);
                if (!string.IsNullOrWhiteSpace(reply) && reply != "Success")
                {
                    await _DialogService.DisplayAlert(AppResources.AlertTitleError, reply, AppResources.BtnAlertOK);
                    return false;
                }
                return true;
            }
            catch
            {
                // Any exception from the call counts as not replaced, after an alert.
                await _DialogService.DisplayAlert(AppResources.AssetTitleSavePhoto,
                                                  AppResources.AssetMessageErrorSavePhoto,
                                                  AppResources.BtnAlertOK);
                return false;
            }
        }
    }
}
