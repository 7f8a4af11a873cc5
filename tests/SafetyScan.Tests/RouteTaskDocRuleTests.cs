/*
 * Tests the app's route and task rules against interface fakes. Fake is a DispatchProxy that logs
 * each call with its arguments, and each test asserts on that log. The tests cover the status
 * colour converter, what the asset inspect command checks before it navigates, and how picking a
 * task frequency reloads the task list.
 */
using System.Globalization;
using System.Reflection;
using SafetyScan.Converters;
using SafetyScan.Models;
using SafetyScan.Services;
using SafetyScan.ViewModels;
using Sri.Xamarin.Services;
using Xamarin.Forms;
using Xunit;

namespace SafetyScan.Tests
{
    public class RouteTaskDocRuleTests
    {
        /// <summary>Any interface: records each call as "Name(args)" and answers through On (Task.CompletedTask or null otherwise).</summary>
        public class Fake : DispatchProxy
        {
            public readonly List<string> Calls = new List<string>();
            public Func<string, object> On = _ => null;

            protected override object Invoke(MethodInfo method, object[] args)
            {
                Calls.Add($"{method.Name}({string.Join(",", args)})");
                // A reply from On wins. A Task-returning method that gets no reply completes at
                // once, so awaiting it does not meet a null task.
                return On(method.Name) ?? (method.ReturnType == typeof(Task) ? Task.CompletedTask : null);
            }

            public static T Of<T>(out Fake fake, Func<string, object> on = null)
            {
                var proxy = Create<T, Fake>();
                // Create returns the proxy typed as T. It is also an instance of Fake, but T has
                // no compile-time conversion to Fake, so the cast goes through object.
                fake = (Fake)(object)proxy;
                fake.On = on ?? fake.On;
                return proxy;
            }
        }

        [Theory]
        [InlineData("Complete", "Green")]
        [InlineData("In Progress", "Orange")]
        [InlineData("Overdue", "Red")]
        [InlineData("Not Started", "Black")]
        [InlineData(null, "Black")]
        public void RouteStatusColour(string status, string colour)
        {
            // A null status falls through to the same Black as any unlisted status.
            var converted = new RouteStatusColorConverter().Convert(status, typeof(Color), null, CultureInfo.InvariantCulture);
            Assert.Equal(new ColorTypeConverter().ConvertFromInvariantString(colour), converted);
        }

        [Theory]
        [InlineData(0, "Yes", null, "")]
        [InlineData(3, "Yes", null, "M")]
        [InlineData(3, "No", "Asset Not In Route", "")]
        [InlineData(3, "error", "Connection Error", "")]
        public async Task InspectPassesRouteFrequencyOnlyForAnAssetInTheRoute(int routeScheduleId, string inRoute, string alert, string frequency)
        {
            // Only GetIsAssetInRoute gets an answer. "error" makes its task fault with
            // HttpRequestException, and otherwise it yields whether the asset is in the route.
            var rest = Fake.Of<IRestService>(out var restCalls, m => m != nameof(IRestService.GetIsAssetInRoute) ? null
                : inRoute == "error" ? Task.FromException<bool>(new HttpRequestException()) : Task.FromResult(inRoute == "Yes"));
            var vm = new AssetDetailsViewModel(Fake.Of<IRoutingService>(out var routing), rest, null, Fake.Of<IDialogService>(out var dialogs))
            { RouteScheduleId = routeScheduleId, RouteFrequency = "M" };
            // PassedAsset is static, so every instance and test shares it.
            AssetDetailsViewModel.PassedAsset = new Asset { AssetId = 1, AssetTypeId = 1, TagId = "FE-1001" };

            await vm.InspectCommand.ExecuteAsync();

            // The route check runs only for a positive RouteScheduleId. It passes the tag and the
            // schedule id, as in "GetIsAssetInRoute(FE-1001,3)".
            Assert.Equal(routeScheduleId > 0 ? new[] { "GetIsAssetInRoute(FE-1001,3)" } : new string[0], restCalls.Calls);
            // Splitting on '(' and ',' leaves the first argument at index 1, so "X(Asset Not In
            // Route,...)" gives "Asset Not In Route". No dialog gives null.
            Assert.Equal(alert, dialogs.Calls.SingleOrDefault()?.Split('(', ',')[1]);
            // Navigation happens once even after an alert or a failed check, but the frequency is
            // sent only when the asset is confirmed in the route.
            Assert.Equal($"NavigateTo(choosechecklist?assettypeid=1&routefrequency={frequency}&assetid=1)", Assert.Single(routing.Calls));
        }

        [Theory]
        [InlineData("All", "")]
        [InlineData("Daily", "D")]
        [InlineData("Weekly", "W")]
        [InlineData("Monthly", "M")]
        [InlineData("Quarterly", "Q")]
        [InlineData("Biannually", "B")]
        [InlineData("Annually", "A")]
        public async Task ChosenFrequencyReloadsTasksWithItsValue(string label, string freq)
        {
            await AppDriver.StartAsync();
            var loads = 0;
            // Every call yields one task tagged with the running load count. The first load gives
            // "T1" and the second gives "T2".
            var rest = Fake.Of<IRestService>(out var restCalls, m => Task.FromResult(new List<ScheduledTask> { new ScheduledTask { AssetTagId = "T" + ++loads } }));
            var tasks = await AppDriver.OnMain(() => new TasksViewModel(Fake.Of<IRoutingService>(out _), rest));
            await AppDriver.OnMain(() => tasks.PageAppearingCommand.Execute(null));
            await AppDriver.OnMain(() => tasks.SelectedFrequency = tasks.Frequencies.Single(f => f.Label == label));

            // "All" is the first selection: appearing loads it once and choosing it again loads nothing.
            Assert.Equal(new[] { "GetTasks()" }.Concat(freq == "" ? new string[0] : new[] { $"GetTasks({freq})" }), restCalls.Calls);
            // A single task tagged with the latest count shows that each load replaces the list.
            // For "Daily", two loads leave only "T2".
            Assert.Equal("T" + loads, Assert.Single(tasks.Tasks).AssetTagId);
        }
    }
}
