/*
 * Walks the signed-in app end to end through scheduled routes, tasks and safety documents,
 * checking both what the pages render and view model state. All gathers elements of a type from a
 * page's logical tree, so tests can find labels, grids, radio buttons, search bars and buttons
 * without names. Each flow moves from page to page by running commands on the main thread, then
 * waits for the next page and its data before asserting.
 */
using SafetyScan.ViewModels;
using Xamarin.Forms;
using Xunit;
using static SafetyScan.Tests.AppDriver;

namespace SafetyScan.Tests
{
    public class RouteTaskDocJobTests
    {
        /// <summary>
        /// Descent stops at a match, so an element of type T is returned alone and any T nested
        /// inside it is not listed. A non-matching element must implement IElementController, or
        /// the cast throws.
        /// </summary>
        internal static List<T> All<T>(Element e) => e is T t
            ? new List<T> { t } : ((IElementController)e).LogicalChildren.SelectMany(All<T>).ToList();

        [Fact]
        public async Task ScheduledRouteShowsStatusesAndScanInRouteOpensRouteChecklist()
        {
            await LoginAsync();
            var main = await Vm<MainViewModel>();
            await OnMain(() => main.ScheduledRoutesCommand.ExecuteAsync());
            await WaitForPage("ScheduledRoutesPage");
            var routes = await Vm<ScheduledRoutesViewModel>();
            // Routes load after the page appears, so the test waits for all four before reading
            // labels.
            await WaitFor(() => routes.Routes.Count == 4, "routes");
            var statuses = await OnMain(() => All<Label>(Shell.Current.CurrentPage)
                .Where(l => l.Text?.StartsWith("Status:") == true).Select(l => l.Text + " " + l.TextColor.ToHex()).ToList());
            // Each status label is paired with its text color as ARGB hex, in route order.
            Assert.Equal(new[] { "Status: In Progress #FFFFA500", "Status: Complete #FF008000", "Status: Overdue #FFFF0000", "Status: Not Started #FF000000" }, statuses);

            // Tap the row of the monthly extinguisher round.
            await OnMain(() =>
            {
                // The row is the Grid whose labels include the route name. Its single tap
                // recognizer is run with its own parameter, as a real tap would.
                var tap = All<Grid>(Shell.Current.CurrentPage).First(g => All<Label>(g).Any(l => l.Text == "Monthly extinguisher round"))
                    .GestureRecognizers.OfType<TapGestureRecognizer>().Single();
                tap.Command.Execute(tap.CommandParameter);
            });
            await WaitForPage("RouteInspections");
            var inspections = await Vm<RouteInspectionsViewModel>();
            await WaitFor(() => inspections.Inspections.Count == 2, "route inspections");
            Assert.Equal("FE-1001 Overdue, FE-1002 Overdue", string.Join(", ", inspections.Inspections.Select(i => i.AssetTagId + " " + i.Status)));

            await OnMain(() => inspections.ScanCommand.ExecuteAsync());
            await WaitForPage("FindAssetPage");
            var find = await Vm<FindAssetViewModel>();
            await OnMain(() => find.AssetTag = "FE-1001");
            await OnMain(() => find.LookupCommand.ExecuteAsync());
            await WaitForPage("AssetDetailsPage");
            var details = await Vm<AssetDetailsViewModel>();
            await OnMain(() => details.InspectCommand.ExecuteAsync());
            // In the route: only the monthly checklist is offered, so it opens at once.
            await WaitForPage("EditInspectionPage");
            var inspection = await Vm<EditInspectionViewModel>();
            // The ids come from the route's checklist for the scanned asset.
            Assert.Equal(("1", "1"), (inspection.AssetId, inspection.ChecklistId));
            // Scanning an asset from inside its route must not raise the not-in-route alert.
            Assert.DoesNotContain(Alerts, a => a.StartsWith("Asset Not In Route"));
        }

        [Fact]
        public async Task TasksFilterByFrequencyAndScanWithoutRoute()
        {
            await LoginAsync();
            var main = await Vm<MainViewModel>();
            await OnMain(() => main.TasksCommand.ExecuteAsync());
            await WaitForPage("TasksPage");
            var tasks = await Vm<TasksViewModel>();
            await WaitFor(() => tasks.Tasks.Count > 0 && !tasks.IsBusy, "tasks");
            // Waits a further 300 ms after loading ends before the order is read.
            await Task.Delay(300);
            // EW-2001 appears twice, once for each of its frequencies, so the list has one entry
            // per task, not per asset.
            Assert.Equal("FL-3001 FL-3002 EW-2001 FE-1002 FE-1001 EW-2001", await OnMain(() => string.Join(" ", tasks.Tasks.Select(t => t.AssetTagId))));

            var weekly = await OnMain(() => All<RadioButton>(Shell.Current.CurrentPage).Single(r => (string)r.Content == "Weekly"));
            Assert.Equal(Color.Green, weekly.TextColor);   // SafetyScan's branding; blue is ValvoTo EHS's
            // Checking the radio button filters the list down to the weekly task.
            await OnMain(() => weekly.IsChecked = true);
            await WaitFor(() => tasks.Tasks.Count == 1, "weekly tasks");
            Assert.Equal("EW-2001 Weekly", tasks.Tasks[0].AssetTagId + " " + tasks.Tasks[0].TaskFrequencyName);

            await OnMain(() => tasks.ScanCommand.ExecuteAsync());
            await WaitForPage("FindAssetPage");
            var find = await Vm<FindAssetViewModel>();
            // A scan started from tasks opens asset lookup with no route: schedule id 0 and an
            // empty frequency.
            Assert.Equal((0, ""), (find.RouteScheduleId, find.RouteFrequency));
        }

        [Fact]
        public async Task SafetyDocsListSearchAndOpen()
        {
            await LoginAsync();
            await OnMain(() => Shell.Current.GoToAsync("//docs"));
            await WaitForPage("SafetyDocsPage");
            var page = await OnMain(() => Shell.Current.CurrentPage);
            // Three document buttons mark the list as loaded.
            await WaitFor(() => All<Button>(page).Count == 3, "documents");
            var search = await OnMain(() => All<SearchBar>(page).Single());
            Assert.Equal("Search Safety Docs", search.Placeholder);

            // Typing "fork" leaves only the forklift document, so the search matches inside titles
            // regardless of case.
            await OnMain(() => search.Text = "fork");
            var shown = await OnMain(() => All<Button>(page));
            Assert.Equal("Forklift Operator Rules", Assert.Single(shown).Text);

            // Console output is captured only around the button's command and restored in finally.
            // Opening a document writes an "Open:" line with its full URL there.
            var output = Console.Out;
            var opened = new StringWriter();
            Console.SetOut(opened);
            try { await OnMain(() => shown[0].Command.Execute(null)); }
            finally { Console.SetOut(output); }
            Assert.Contains("Open: " + Url + "/files/forklift-rules.pdf", opened.ToString());
        }
    }
}
