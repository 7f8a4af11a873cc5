/*
 * Lists the checklists available for an asset type and route frequency, then opens the inspection
 * editor for the one chosen. AssetId, AssetTypeId and RouteFrequency arrive as query values,
 * matching the keys AssetDetailsViewModel.Inspect sends. When the page appears, the provider is
 * queried, and a single result is selected automatically. Selecting a checklist triggers
 * navigation through OnPropertyChanged.
 */
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Collections.Generic;
using Sri.Xamarin.Models;
using SafetyScan.Services;
using Xamarin.Forms;

namespace SafetyScan.ViewModels
{
    [QueryProperty("AssetId", "assetid")]
    [QueryProperty("AssetTypeId", "assettypeid")]
    [QueryProperty("RouteFrequency", "routefrequency")]
    public class ChooseChecklistViewModel : BaseViewModel
    {
        public ChooseChecklistViewModel(
            IRoutingService routing, IRestService restService,
            IListItemProvider checklistProvider) : base(routing)
        {
            Checklists = new ObservableCollection<DropDownListItem>();
            
            _RestService = restService
                ?? Splat.Locator.Current.GetService<IRestService>();
            
            // Set up Picker providers
            var parameters = _RestService.CreateServiceParameters();
            
            // The default provider is built from the checklist URL and the service parameters
            // created above, with "c" and "cn" passed as they stand. Its Parameters dictionary
            // persists between loads, and LoadChecklists overwrites two of its keys each time.
            _ChecklistProvider = checklistProvider ?? 
                new WebServiceListItemProvider(RestService.LoadChecklistsUrl, parameters,
                "c", "cn");
        }

        public ChooseChecklistViewModel() : this(
            routing: null, restService: null, checklistProvider: null)
        { }

        public string AssetId { get => _AssetId; set => SetProperty(ref _AssetId, value); }
        public string AssetTypeId { get => _AssetTypeId; set => SetProperty(ref _AssetTypeId, value); }
        public string RouteFrequency { get => _RouteFrequency; set => SetProperty(ref _RouteFrequency, value); }
        public ObservableCollection<DropDownListItem> Checklists { get; }
        public DropDownListItem SelectedChecklist { get => _SelectedChecklist; set => SetProperty(ref _SelectedChecklist, value); }
        
        protected override async Task OnPageAppearing()
        {
            await LoadChecklists();
            // In case there is only one checklist, we should not
            // make the user pick it
            if (Checklists.Count == 1)
            {
                // This assignment immediately triggers navigation to the inspection editor through
                // OnPropertyChanged.
                SelectedChecklist = Checklists[0];
            }
        }

        protected override async void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName == nameof(SelectedChecklist))
            {
                await OnSelectedChecklistChanged();
            }
        }
        
        private async Task OnSelectedChecklistChanged()
        {
            // A cleared selection does not navigate.
            if (SelectedChecklist == null)
            {
                return;
            }
            // The chosen item's Value is sent as the checklist id.
            await Routing.NavigateTo(
                $"editinspection?assetid={AssetId}" +
                $"&checklistid={SelectedChecklist.Value}");
        }
        
        private async Task LoadChecklists()
        {
            // Clearing first keeps rows from doubling when the page appears again.
            Checklists.Clear();
            _ChecklistProvider.Parameters["assetTypeId"] = AssetTypeId;
            // An empty frequency is sent when AssetDetailsViewModel found no route or no route
            // membership.
            _ChecklistProvider.Parameters["routeFreq"] = RouteFrequency;
            var checklists = await TryToGetAllFromChecklistProvider();
            // On failure the list simply stays empty; no alert is shown, unlike the history load
            // in AssetDetailsViewModel.
            if (checklists == null)
            {
                return;
            }
            checklists.ForEach((x) => Checklists.Add(x));
        }

        private async Task<List<DropDownListItem>> TryToGetAllFromChecklistProvider()
        {
            try
            {
                return await _ChecklistProvider.GetAll();
            }
            catch
            {
                // Any exception becomes null, with no message to the user.
                return null;
            }
        }

        readonly IRestService _RestService;
        readonly IListItemProvider _ChecklistProvider;
        string _AssetId;
        string _AssetTypeId;
        string _RouteFrequency;
        DropDownListItem _SelectedChecklist;
    }
}
