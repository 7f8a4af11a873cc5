/*
 * Lists the scheduled routes from the REST service, refetched on every appearance, and opens a
 * route's inspection list when one is selected. For the WatchEHS app in a language other than
 * English, each route's Status is replaced through a resource lookup before display.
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

namespace SafetyScan.ViewModels
{
    public class ScheduledRoutesViewModel : BaseViewModel
    {
        private readonly IRestService _RestService;
        private readonly IVariables _Variables;
        private readonly ResourceManagerUtility _ResourceManagerUtility;

        public ObservableCollection<RouteSchedule> Routes { get; }

        public IAsyncCommand<RouteSchedule> SelectRouteCommand { get; }

        public ScheduledRoutesViewModel(IRoutingService routing, IRestService restService)
            : base(routing)
        {
            Routes = new ObservableCollection<RouteSchedule>();
            // The command's parameter is the tapped route, passed straight to SelectRoute.
            SelectRouteCommand = new AsyncCommand<RouteSchedule>(SelectRoute);
            _RestService = restService ?? Locator.Current.GetService<IRestService>();
            _Variables = Locator.Current.GetService<IVariables>();
            _ResourceManagerUtility = Locator.Current.GetService<ResourceManagerUtility>() ?? new ResourceManagerUtility();
        }

        public ScheduledRoutesViewModel()
            : this (null, null)
        {
        }

        protected override async Task OnPageAppearing()
        {
            await LoadRoutes();
        }

        private async Task LoadRoutes()
        {
            // Cleared first, so a failed or empty fetch leaves the list empty.
            Routes.Clear();

            List<RouteSchedule> routes = await TryToGetRouteSchedulesFromService();
            if (routes?.Count > 0)
            {
                if ((_Variables.SelectedApp == (int)ApplicationSettings.ApplicationEnum.WatchEHS) && !_Variables.IsEnglish())
                {
                    routes.ForEach(route =>
                    {
                        route.Status = _ResourceManagerUtility.GetRouteValueFromResource(route.Status);
                    });
                }
                routes.ForEach(x => Routes.Add(x));
            }
        }

        private async Task<List<RouteSchedule>> TryToGetRouteSchedulesFromService()
        {
            // Any exception becomes null, shown as an empty list with no alert.
            try { return await _RestService.GetRouteSchedules(); }
            catch { return null; }
        }

        /// <summary>
        /// For RouteScheduleId 12 and RouteFrequency "W", this navigates to the inspections route
        /// followed by "?scheduleId=12&amp;routeFrequency=W", the keys that
        /// RouteInspectionsViewModel's query attributes read. A null route throws.
        /// </summary>
        Task SelectRoute(RouteSchedule route)
        { return Routing.NavigateTo(string.Format("{0}?scheduleId={1}&routeFrequency={2}", Constants.RouteInspectionsRoute, route.RouteScheduleId, route.RouteFrequency)); }

    }
}
