/*
 * Serves the home screen. Three commands route to tasks, scheduled routes and an asset search, and
 * each time the page appears the view model fetches today, week and month scan counts into one
 * display string. IsBusy is set while the fetch runs. A failed fetch keeps the previous text,
 * which starts with all counts at zero.
 */
using System;
using System.Net.NetworkInformation;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;

using SafetyScan.Models;
using SafetyScan.Services;
using SafetyScan.LocalizationResources;
using Splat;

namespace SafetyScan.ViewModels
{
    public class MainViewModel : BaseViewModel
    {
        private readonly IRestService _RestService;

        string _InspectionCounts;
        public string InspectionCounts
        {
            get => _InspectionCounts;
            set => SetProperty(ref _InspectionCounts, value);
        }

        public IAsyncCommand AdhocInspectionCommand { get; }
        public IAsyncCommand ScheduledRoutesCommand { get; }
        public IAsyncCommand TasksCommand { get; }

        public MainViewModel(IRoutingService routing, IRestService restService) : base(routing)
        {
            AdhocInspectionCommand = new AsyncCommand(AdhocInspection, allowsMultipleExecutions: false);
            ScheduledRoutesCommand = new AsyncCommand(ScheduledRoutes, allowsMultipleExecutions: false);
            TasksCommand = new AsyncCommand(Tasks, allowsMultipleExecutions: false);
            // Zero counts are shown until the first successful fetch, in the same layout
            // LoadSummaries uses.
            InspectionCounts = AppResources.TxtCountToday + " 0" + " | " + AppResources.TxtCountWeek + " 0" + " | " + AppResources.TxtCountMonth + " 0";

            _RestService = restService ?? Locator.Current.GetService<IRestService>();
        }

        public MainViewModel() : this(null, null)
        {
        }

        /// <summary>
        /// The service exception is caught in TryToGetSummariesFromService, so a failed fetch still
        /// clears IsBusy.
        /// </summary>
        protected override async Task OnPageAppearing()
        {
            IsBusy = true;

            await LoadSummaries();

            IsBusy = false;
        }

        private Task Tasks()
        {
            return Routing.NavigateTo("tasks");
        }

        private Task ScheduledRoutes()
        {
            return Routing.NavigateTo("scheduled");
        }

        private Task AdhocInspection()
        {
            return Routing.FindAsset(0, "");
        }

        private async Task LoadSummaries()
        {
            var summaries = await TryToGetSummariesFromService();

            // A null result keeps whatever counts are already shown.
            if (summaries == null)
                return;

            // With Today 3, Week 10 and Month 42, this produces "<today text> 3 | <week text> 10 |
            // <month text> 42".
            InspectionCounts = AppResources.TxtCountToday + string.Format(" {0} | {1}", summaries.Today, AppResources.TxtCountWeek) + string.Format(" {0} | {1}", summaries.Week, AppResources.TxtCountMonth) + string.Format(" {0}", summaries.Month);
        }

        /// <summary>
        /// Any exception becomes null, so LoadSummaries keeps the previous text.
        /// </summary>
        private async Task<ScanSummary> TryToGetSummariesFromService()
        {
            try
            {
                return await _RestService.GetScanSummary();
            }
            catch
            {
                // The task will figure out what to do in response to a null return
                return null;
            }
        }



    }
}
