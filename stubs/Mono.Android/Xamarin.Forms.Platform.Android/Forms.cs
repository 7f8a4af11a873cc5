// Stand-in for Xamarin.Forms' Android platform start (Forms.Init): a headless platform for Xamarin.Forms.
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Forms
{
    public static class Forms
    {
        /// <summary>
        /// Gives Xamarin.Forms an Android phone without a screen: platform services on the main
        /// thread, phone idiom, screen size and the system resources.
        /// </summary>
        public static void Init(global::Android.Content.Context activity, global::Android.OS.Bundle bundle)
        {
            // The activity and bundle are ignored, whereas Android's Forms.Init takes its context
            // from the activity.
            Device.PlatformServices = new HeadlessPlatformServices();
            Device.Info = new HeadlessDeviceInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.RegisterSingleton<ISystemResourcesProvider>(new HeadlessSystemResources());
        }

        private sealed class HeadlessSystemResources : ISystemResourcesProvider
        {
            /// <summary>
            /// Always gives an empty dictionary, so the platform text styles are absent; Android's
            /// provider fills in styles such as the title and body styles.
            /// </summary>
            public IResourceDictionary GetSystemResources() => new ResourceDictionary();
        }

        /// <summary>The 1080x1920 pixel phone at density 2.625 that Xamarin.Essentials' DeviceDisplay also reports.</summary>
        private sealed class HeadlessDeviceInfo : DeviceInfo
        {
            public override Size PixelScreenSize => new Size(1080, 1920);

            public override Size ScaledScreenSize => new Size(1080 / ScalingFactor, 1920 / ScalingFactor);

            public override double ScalingFactor => 2.625;
        }

        private sealed class HeadlessPlatformServices : IPlatformServices
        {
            private static readonly HttpClient _Http = new HttpClient();

            public bool IsInvokeRequired => !Headless.IsMainThread;

            public string RuntimePlatform => Device.Android;

            /// <summary>
            /// Always Light, unlike Android, which follows the system's night mode.
            /// </summary>
            public OSAppTheme RequestedTheme => OSAppTheme.Light;

            public void BeginInvokeOnMainThread(Action action) => Headless.Post(action);

            public void StartTimer(TimeSpan interval, Func<bool> callback)
            {
                async void Tick()
                {
                    do
                        await Task.Delay(interval);
                    while (callback());
                }
                Headless.Post(Tick);
            }

            public Ticker CreateTicker() => new HeadlessTicker();

            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

            public string GetHash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input)));

            public string GetMD5Hash(string input) => GetHash(input);

            /// <summary>Android's font sizes, in device units.</summary>
            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
            {
                NamedSize.Micro => 10,
                NamedSize.Small => 14,
                NamedSize.Medium => 17,
                NamedSize.Large => 22,
                NamedSize.Body => 16,
                NamedSize.Caption => 12,
                NamedSize.Header => 96,
                NamedSize.Title => 24,
                NamedSize.Subtitle => 16,
                _ => 14,
            };

            /// <summary>
            /// Always Color.Default, whatever the name; Android's implementation resolves some
            /// platform color names.
            /// </summary>
            public Color GetNamedColor(string name) => Color.Default;

            public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => _Http.GetStreamAsync(uri, cancellationToken);

            public IIsolatedStorageFile GetUserStoreForApplication() => new HeadlessStorage();

            /// <summary>
            /// Only prints the address; Android opens it with a view intent.
            /// </summary>
            public void OpenUriAction(Uri uri) => Headless.Print("Open: " + uri);

            public void QuitApplication() => Headless.Print("Quit");

            /// <summary>Nothing is drawn, so views have no native size.</summary>
            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest();
        }

        /// <summary>The app's private files (Xamarin.Forms keeps its image cache there): a folder under the local application data.</summary>
        private sealed class HeadlessStorage : IIsolatedStorageFile
        {
            private static string Full(string path) =>
                Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify), "IsolatedStorage", path);

            public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(Full(path)));

            public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));

            public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));

            public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult<DateTimeOffset>(File.GetLastWriteTime(Full(path)));

            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);

            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) =>
                Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
        }

        /// <summary>Animation frames every 16 ms on the main thread.</summary>
        private sealed class HeadlessTicker : Ticker
        {
            private Timer _Timer;

            protected override void EnableTimer() => _Timer = new Timer(_ => Headless.Post(() => SendSignals()), null, 16, 16);

            protected override void DisableTimer()
            {
                _Timer?.Dispose();
                _Timer = null;
            }
        }
    }
}
