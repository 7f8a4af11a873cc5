/*
 * Shows the inspections of one route schedule. The schedule id and frequency arrive as the
 * "scheduleId" and "routeFrequency" query parameters, the keys ScheduledRoutesViewModel puts in
 * its route, and the scan command passes both on to asset lookup. The list is refetched from the
 * REST service on every appearance. For the WatchEHS app in a language other than English,
 * statuses are replaced through resource lookups.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using SafetyScan.Models;
using SafetyScan.Services;
using SafetyScan.Utilities;
using Splat;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;

namespace SafetyScan.ViewModels
{
    [QueryProperty(nameof(RouteScheduleId), "scheduleId")]
    [QueryProperty(nameof(RouteFrequency), "routeFrequency")]
    public class RouteInspectionsViewModel : BaseViewModel
    {
        private readonly IRestService _RestService;
        private readonly IVariables _Variables;
        private readonly ResourceManagerUtility _ResourceManagerUtility;

        public string RouteFrequency { get; set; }
        public int RouteScheduleId { get; set; }

        public ObservableCollection<RouteScheduleInspection> Inspections { get; }

        public IAsyncCommand ScanCommand { get; }

        public RouteInspectionsViewModel(IRoutingService routing, IRestService restService)
            : base(routing)
        {
            _RestService = restService ?? Locator.Current.GetService<IRestService>();
            ScanCommand = new AsyncCommand(Scan);
            Inspections = new ObservableCollection<RouteScheduleInspection>();
            // Unlike the resource utility, this has no fallback when the locator has no
            // IVariables.
            _Variables = Locator.Current.GetService<IVariables>();
            _ResourceManagerUtility = Locator.Current.GetService<ResourceManagerUtility>() ?? new ResourceManagerUtility();
        }

        public RouteInspectionsViewModel()
            : this(null, null)
        {
        }

        protected override async Task OnPageAppearing()
        {
            await LoadInspections();
        }

        private Task Scan()
        { return Routing.FindAsset(RouteScheduleId, RouteFrequency); }

        private async Task LoadInspections()
        {
            // Cleared before the fetch, so a failed or empty fetch shows an empty list rather than
            // the previous one.
            Inspections.Clear();

            List<RouteScheduleInspection> inspections = await TryToGetRouteScheduleInspectionsFromService();
            if (inspections?.Count > 0)
            {
                if ((_Variables.SelectedApp == (int)ApplicationSettings.ApplicationEnum.WatchEHS) && !_Variables.IsEnglish())
                {
                    inspections.ForEach(inspection =>
                    {
                        // Rewrites Status on the fetched objects themselves before they reach the
                        // bound collection.
                        inspection.Status = _ResourceManagerUtility.GetRouteValueFromResource(inspection.Status);
                    });
                }
                inspections.ForEach(x => Inspections.Add(x));
            }
        }

        private async Task<List<RouteScheduleInspection>> TryToGetRouteScheduleInspectionsFromService()
        {
            // Any exception yields null, which LoadInspections shows as an empty list without an
            // alert.
            try { return await _RestService.GetRouteScheduleInspections(RouteScheduleId); }
            catch { return null; }
        }
    }
}
