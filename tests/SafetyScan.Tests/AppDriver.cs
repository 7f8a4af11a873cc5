using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.ExceptionServices;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Logging;
using SafetyScan.Services;
using Splat;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace SafetyScan.Tests
{
    /// <summary>
    /// Starts the app as Android does (the MainLauncher activity's OnCreate) against the web service
    /// stand-in on a free loopback port, and drives it through the platform stand-in.
    /// </summary>
    public static class AppDriver
    {
        public static readonly string Url;
        public static readonly string User = "inspector@example.com", Password = "Passw0rd!", AccessCode = "482913";
        static readonly string _DataHome;
        static readonly ConcurrentQueue<string> _Lines = new ConcurrentQueue<string>();
        static WebApplication _Server;

        /// <summary>(title, message, accept, cancel) of every alert since the last start, with the answer given.</summary>
        public static readonly List<string> Alerts = new List<string>();

        /// <summary>Answers alerts: true for the accept button. Null takes cancel, as the stand-in does.</summary>
        public static Func<string, string, bool> Answer;

        static AppDriver()
        {
            _DataHome = Path.Combine(Path.GetTempPath(), "safetyscan-tests-" + Environment.ProcessId);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", _DataHome);
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Url = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Environment.SetEnvironmentVariable("SAFETYSCAN_SERVER", Url);
            Environment.SetEnvironmentVariable("SAFETYSCAN_SIGNIN", Url);
            Headless.Shown += line => _Lines.Enqueue(line);
            Headless.AlertAnswer = (title, message, accept, cancel) =>
            {
                var answer = Answer?.Invoke(title, message) ?? cancel == null;
                lock (Alerts) Alerts.Add($"{title} | {message} | {(answer ? accept : cancel)}");
                return answer;
            };
        }

        /// <summary>
        /// A fresh server (its seed), an optionally wiped device, then the app started as Android
        /// starts it; waits for the page that start ends on.
        /// </summary>
        public static async Task StartAsync(bool newDevice = true, string expectedPage = "LoginPage")
        {
            if (_Server != null)
                await _Server.DisposeAsync();
            _Server = await SafetyScanServer.ServerHost.StartAsync(Url);
            // The stored session goes; the menu database stays, as App keeps it open for the process.
            if (newDevice && Directory.Exists(Path.Combine(_DataHome, "SafetyScan")))
                Directory.Delete(Path.Combine(_DataHome, "SafetyScan"), true);
            Directory.CreateDirectory(_DataHome);
            _Lines.Clear();
            lock (Alerts) Alerts.Clear();
            Answer = null;
            RestProxy.Failing.Clear();
            Android.App.Launcher.Start();
            await WaitForPage(expectedPage);
        }

        /// <summary>Signs the seed's inspector in on a new device (password, then the access code) and waits for the main page.</summary>
        public static async Task LoginAsync()
        {
            await StartAsync();
            var login = await Vm<ViewModels.LoginViewModel>();
            await OnMain(() => { login.Username = User; login.Password = Password; });
            await OnMain(() => login.LoginCommand.ExecuteAsync());
            await OnMain(() => login.AccessCode = AccessCode);
            await OnMain(() => login.LoginCommand.ExecuteAsync());
            await WaitForPage("MainPage");
            RestProxy.Use();
        }

        /// <summary>
        /// The app's web service client as the pages opened from now on get it: a call named in
        /// Failing throws, as when the server is out of reach.
        /// </summary>
        public class RestProxy : DispatchProxy
        {
            public static readonly HashSet<string> Failing = new HashSet<string>();
            IRestService _Real;

            public static void Use()
            {
                var proxy = Create<IRestService, RestProxy>();
                ((RestProxy)(object)proxy)._Real = Locator.Current.GetService<IRestService>();
                Locator.CurrentMutable.RegisterConstant(proxy);
            }

            protected override object Invoke(MethodInfo method, object[] args)
            {
                if (Failing.Contains(method.Name))
                    throw new HttpRequestException("Connection refused");
                try { return method.Invoke(_Real, args); }
                catch (TargetInvocationException e) { ExceptionDispatchInfo.Throw(e.InnerException); throw; }
            }
        }

        /// <summary>Puts a bare server with these handlers in the stand-in's place, for replies the stand-in never gives.</summary>
        public static async Task ReplaceServerAsync(Action<WebApplication> map)
        {
            await _Server.DisposeAsync();
            var builder = WebApplication.CreateSlimBuilder();
            builder.Logging.ClearProviders();
            builder.WebHost.UseUrls(Url);
            _Server = builder.Build();
            map(_Server);
            await _Server.StartAsync();
        }

        public static Task OnMain(Action action) => Headless.RunOnMainThread(() => { action(); return true; });

        public static Task OnMain(Func<Task> action) => Headless.RunOnMainThread(action);

        public static Task<T> OnMain<T>(Func<T> func) => Headless.RunOnMainThread(func);

        public static bool Saw(string line) => _Lines.Contains(line);

        public static async Task WaitFor(Func<bool> condition, string what)
        {
            for (var i = 0; i < 300; i++)
            {
                if (await OnMain(condition))
                    return;
                await Task.Delay(50);
            }
            throw new TimeoutException(what + "\n" + string.Join("\n", _Lines));
        }

        public static Task WaitForPage(string name) =>
            WaitFor(() => Shell.Current?.CurrentPage?.GetType().Name == name && Saw("Page: " + name), "page " + name);

        /// <summary>The current page's view model, once the current page has one of that type.</summary>
        public static async Task<T> Vm<T>() where T : class
        {
            await WaitFor(() => Shell.Current?.CurrentPage?.BindingContext is T, typeof(T).Name);
            return await OnMain(() => (T)Shell.Current.CurrentPage.BindingContext);
        }

        public static string LastAlert()
        {
            lock (Alerts) return Alerts.LastOrDefault();
        }
    }
}
