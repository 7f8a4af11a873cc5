/*
 * Sets up the Xamarin.Forms application and gives lazy, cached access to a platform-specific local
 * database. The constructor runs in a fixed order. It registers services with Splat's locator,
 * initializes the Sri platform library and adds a style dictionary chosen by screen size. It then
 * loads the XAML, sets the shell as the main page, waits for an internet check and starts version
 * tracking. The REST service gets a command for unauthorized requests. That command logs out,
 * shows an alert and navigates to the login route.
 */
using Sri.Xamarin;
using Sri.Xamarin.Logging;
using Sri.Xamarin.Services;

using SafetyScan.LocalizationResources;
using SafetyScan.Services;
using SafetyScan.Services.Identity;
using SafetyScan.Services.Routing;
using SafetyScan.ViewModels.Questions;

using System;
using System.IO;
using System.Windows.Input;
using System.Threading.Tasks;

using Splat;

using Xamarin.Forms;
using Xamarin.Essentials;
using SafetyScan.Models;

namespace SafetyScan
{
    public partial class App : Application
    {
        /// <summary>
        /// Both limits are in device-independent units, and IsASmallDevice requires a screen to be
        /// within both.
        /// </summary>
        private const int _SmallWidthResolution = 460;  // 460dp maximum for a small device
        private const int _SmallHeightResolution = 768; // 768dp maximum for a small device

		#region database

        /// <summary>
        /// Null until Database is first read, then reused for the rest of the process.
        /// </summary>
        static Models.Database _Database;
        /// <summary>
        /// Access to the root database
        /// </summary>
        public static Models.Database Database
		{
			get
			{
				if (_Database == null)
				{
                    string databaseName = "ssdb";
                    if (DeviceInfo.Platform == DevicePlatform.iOS)
					{
                        // On iOS the file is "ssdb.sql" under Library/Private Documents in the
                        // user profile folder.
                        var folder = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.UserProfile), "Library", "Private Documents");
                        var path = Path.Combine(folder, databaseName + ".sql");

                        // The folder is created only when the database file is not already there.
                        if (!File.Exists(path))
                        {
                            Directory.CreateDirectory(folder);
                        }

                        _Database = new Models.Database(path);
					}
					else // android platforms
					{
                        var localApplicationDataPath = Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData);
                        // On Android the file has no extension and sits in local application data.
                        var path = Path.Combine(Path.Combine(new string[] { localApplicationDataPath }), databaseName);

                        // Because of updates from SQLLite2 to SQLLite3, a reconfiguration of the database path is needed.
                        if (!File.Exists(path))
                        {
                            // If nothing exists at the new path, a file at the older databases
                            // folder is moved over, so existing data is kept rather than starting
                            // an empty database.
                            var oldDBPath = "/data/data/" + AppInfo.PackageName + "/databases/" + databaseName;
                            if (File.Exists(oldDBPath))
                            {
                                File.Move(oldDBPath, path);
                            }
                        }

                        _Database = new Models.Database(path);
					}
                }

				return _Database;
			}
		}

		#endregion

		public App()
        {
			// Registration comes first so that anything resolving services through the locator
			// finds them; each constructor runs only on first resolve.
			InitializeDi();
            Sri.Xamarin.Platform.Init();
            LoadStyles();
            InitializeComponent();

            MainPage = new AppShell();
			// Blocks the constructor until the connection check finishes.
			Task.Run(async () => { await Sri.Xamarin.Platform.CheckInternetConnection(); }).Wait();

            VersionTracking.Track();
		}

        /// <summary>
        /// A new command is built on each read; a null parameter falls back to the session-expired
        /// text, then to an empty string.
        /// </summary>
        public ICommand UnauthorizedRequestCommand => new Command<String>(x =>
            { 
                HandleUnauthorizedRequest(x ?? AppResources.ExceptionSessionExpired ?? ""); 
            });

        /// <summary>
        /// Clears the session before the alert, and navigates to login only after the alert is
        /// awaited.
        /// </summary>
        private async void HandleUnauthorizedRequest(string message)
        {
            Locator.Current.GetService<IVariables>().Logout();

            await Locator.Current.GetService<IDialogService>()
                .DisplayAlert(title: AppResources.AlertUnauthorized, message: message, okButton: AppResources.BtnAlertOK);

            await Locator.Current.GetService<IRoutingService>().NavigateTo(Constants.LoginPageRoute);
        }

        private void LoadStyles()
        {
            ResourceDictionary devicesStyle = DevicesStyleGeneral.SharedInstance;

            // For example, 1080x1920 pixels at density 3 gives 360x640, which is small; 1080x2340
            // at 2.625 gives about 411x891, which is not small because of the height.
            if (IsASmallDevice())
            {
                devicesStyle = DevicesStyleSmall.SharedInstance;
            }

            Resources.Add(devicesStyle);
        }

        private void InitializeDi()
        {
            Locator.CurrentMutable.RegisterLazySingleton<IVariables>(() => new Variables());
            // The REST service is given UnauthorizedRequestCommand, which leads into
            // HandleUnauthorizedRequest.
            Locator.CurrentMutable.RegisterLazySingleton<IRestService>(() => new RestService(variables: null, unauthorizedCommand: UnauthorizedRequestCommand));
            Locator.CurrentMutable.RegisterLazySingleton<IRoutingService>(() => new ShellRoutingService());
            Locator.CurrentMutable.RegisterLazySingleton<IIdentityService>(() => new IdentityService(logProvider: null, authServerAddress: null, httpClient: null));
            Locator.CurrentMutable.RegisterLazySingleton<IDialogService>(() => new DialogService());
            Locator.CurrentMutable.RegisterLazySingleton<IQuestionFactory>(()=> new QuestionFactory());
            Locator.CurrentMutable.RegisterLazySingleton<ISentryLogger>(() => new SentryLogger());
        }

        public static bool IsASmallDevice()
        {
            // https://stackoverflow.com/a/57753182
            var mainDisplayInfo = DeviceDisplay.MainDisplayInfo;

            var width = (int)mainDisplayInfo.Width;
            var height = (int)mainDisplayInfo.Height;
            var density = mainDisplayInfo.Density;

            // Pixel sizes are truncated to int first; dividing by the density yields a double in
            // device-independent units.
            var dpWidth = width / density;
            var dpHeight = height / density;

            return dpWidth <= _SmallWidthResolution && dpHeight <= _SmallHeightResolution;
        }

        /// <summary>
        /// The lifecycle hooks are overridden with no work.
        /// </summary>
        protected override void OnStart()
        {
        }

        protected override void OnSleep()
        {
        }

        protected override void OnResume()
        {
        }
    }
}
