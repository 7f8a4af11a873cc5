/*
 * Builds and maintains the app's Shell flyout menu and guards its navigation. The constructor
 * applies any saved language, builds a fixed default menu with an optional exit entry, and
 * registers the pushable page routes. GetMenuHttp fetches the menu from the REST service, replaces
 * the local database copy, rebuilds the flyout from the database through ReLoadMenuFromDB, and
 * then navigates to the main route. OnNavigating turns the exit route into a call to the injected
 * command, keeps users with Auth at 0 on the login page, and uses _StartUpAuthChecked to block a
 * return to the loading route once startup has passed through it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Splat;
using SafetyScan.Views;
using SafetyScan.Services;
using SafetyScan.Helpers;
using Sri.Xamarin.Pages;
using Sri.Xamarin.Models;
using System.Windows.Input;
using Xamarin.Essentials;

namespace SafetyScan
{
    public partial class AppShell : Xamarin.Forms.Shell
    {
        /// <summary>
        /// Shared settings: IsValvoToEHS picks the branding colour and menu titles, Auth gates
        /// navigation in OnNavigating, and AccountID feeds the docs provider.
        /// </summary>
        private readonly IVariables _Variables;
        private readonly IRestService _RestService;
        /// <summary>
        /// Stays 0 until a non-cancellable navigation to the loading route is seen, then becomes 1,
        /// after which cancellable navigations to that route are refused.
        /// </summary>
        private int _StartUpAuthChecked;
        /// <summary>
        /// When null, no exit menu item is created and the //exit route is not intercepted.
        /// </summary>
        private readonly ICommand _ExitCommand;

        /// <summary>
        /// Services are resolved before GetDefaultMenu because SetupExitShellItem reads _Variables.
        /// LoadMultilingual runs before any menu is built, since the titles come from the localized
        /// resources.
        /// </summary>
        public AppShell(ICommand exitCommand)
        {
            InitializeComponent();
            _ExitCommand = exitCommand;
            _Variables = Locator.Current.GetService<IVariables>();
            _RestService = Locator.Current.GetService<IRestService>();
            LoadMultilingual();
            GetDefaultMenu();
            // The factory registration makes Splat call the lambda on each resolve, so every
            // lookup gets a new ResourceManagerUtility.
            Locator.CurrentMutable.Register(() => new Utilities.ResourceManagerUtility(), typeof(Utilities.ResourceManagerUtility));
            Routing.RegisterRoute("findasset", typeof(FindAssetPage));
            Routing.RegisterRoute("scheduled", typeof(ScheduledRoutesPage));
            Routing.RegisterRoute("tasks", typeof(TasksPage));
            Routing.RegisterRoute("assetdetail", typeof(AssetDetailsPage));
            Routing.RegisterRoute("inspectiondetail", typeof(InspectionDetailsPage));
            Routing.RegisterRoute("choosechecklist", typeof(ChooseChecklistPage));
            Routing.RegisterRoute("editinspection", typeof(EditInspectionPage));
            Routing.RegisterRoute("editquestion", typeof(EditQuestionPage));
            Routing.RegisterRoute("editasset", typeof(EditAssetPage));
            Routing.RegisterRoute("replaceasset", typeof(ReplaceAssetPage));
            Routing.RegisterRoute("routeinspections", typeof(RouteInspections));
            // The same constant is what OnNavigating compares lowercased targets against, so it
            // must be lowercase to match.
            Routing.RegisterRoute(Constants.LoginPageRoute, typeof(LoginPage));
        }

        /// <summary>
        /// Chained with a null command, so this shell has neither an exit item nor exit handling.
        /// </summary>
        public AppShell() : this(null)
        {
        }

        /// <summary>
        /// Replaces the local menu with the server's copy and rebuilds the flyout from it. If the
        /// server returns no items, the table ends up empty and ReLoadMenuFromDB leaves the current
        /// flyout as it is.
        /// </summary>
        public async Task GetMenuHttp()
        {
            var menuItems = await _RestService.GetMenuAsync();
            //After getting the new JSON menu, check the number of rows in the local menu table.
            //If there are any, delete them all and then reinsert the new
            if ((await App.Database.GetMenuAsync()).Count > 0)
            {
                await App.Database.DropMenuAsync();
            }
            // Rows are saved one at a time in server order; CustomMenuReorder later moves settings
            // to the end.
            foreach (Models.MenuItem m in menuItems)
            {
                await App.Database.SaveMenuAsync(m);
            }
            await ReLoadMenuFromDB();
            await base.GoToAsync(Constants.MainPageRoute);
        }

        /// <summary>
        /// The loop runs for priority 1 (settings) and then 2 (safety scan). Because each section
        /// is inserted at index 0, the later one ends above the earlier one. The exit item is then
        /// inserted above both, giving the order exit, safety scan, settings.
        /// </summary>
        private void GetDefaultMenu()
        {
            var shellContent = new ShellContent();
            string sTitle = "";
            string sRoute = "";
            string sIcon = "";
            string sStyle = "BaseStyle";
            // hard code for the time being.
            for (int priority = 1; priority < 3; priority++)
            {
                switch (priority)
                {
                    case 1:
                        {
                            shellContent = new LoginPage();
                            new DataTemplate(typeof(LoginPage));
                            sTitle = LocalizationResources.AppResources.MenuTitleSettings;
                            sRoute = "login";
                            sIcon = "icon_about.png";
                            break;
                        }
                    

                    case 2:
                        {
                            shellContent = new MainPage();
                            new DataTemplate(typeof(MainPage));
                            sTitle = LocalizationResources.AppResources.MenuTitleSafetyScan;
                            sRoute = "main";
                            sIcon = "icon_feed.png";
                            break;
                        }
                }

                bool enabled = true;
                if (priority == 0)
                {
                    enabled = false;
                }

                var shell = new ShellSection
                {
                    Title = sTitle,
                    Icon = sIcon,
                    Route = sRoute,
                    Style = GenFunctions.GetStyleFromLocalResource(Resources, sStyle),
                    IsEnabled = enabled
                };

                // Only the page's Content goes into a fresh ShellContent; the page object is not
                // added to the shell.
                shell.Items.Add(new ShellContent { Content = shellContent.Content });

                MainShell.Items.Insert(0, shell);
            }
            // Jump over to the exit button to set up its style and command behavior
            SetupExitShellItem();
        }

        /// <summary>
        /// Called from both GetDefaultMenu and ReLoadMenuFromDB. After a reload has cleared the
        /// items, this puts exit back at the top. The title check stops a second exit item when an
        /// item with the same title already exists.
        /// </summary>
        private void SetupExitShellItem()
        {
            // Setup the Exit Menu button with the correct command behavior
            if (_ExitCommand != null)
            {
                var shell = new ShellSection
                {
                    Title = _Variables.IsValvoToEHS ? LocalizationResources.AppResources.TxtEHSMainMenuBack ?? "" : LocalizationResources.AppResources.LblTextBackToSafetyMenu,
                    Icon = "btnSubg.png",
                    Route = "exit",
                    Style = GenFunctions.GetStyleFromLocalResource(Resources, "BaseStyle"),
                    IsEnabled = true
                };
                // The content page is never shown when selected, because OnNavigating cancels
                // navigation to //exit after running the command.
                shell.Items.Add(new ShellContent { Title = _Variables.IsValvoToEHS ? LocalizationResources.AppResources.TxtEHSMainMenuBack ?? "" : LocalizationResources.AppResources.LblTextBackToSafetyMenu, Content = new MainPage() });
                if (!MainShell.Items.Any(i => i.Title == shell.Title)) MainShell.Items.Insert(0, shell);
                // ValvoTo EHS has a different branding color
                foreach (var s in (DevicesStyleGeneral.SharedInstance["Btn_Green_Submit"] as Style).Setters)
                {
                    if (s.Property.PropertyName == "BackgroundColor")
                    {
                        if (_Variables.IsValvoToEHS)
                            s.Value = Color.FromHex("#4c84fc");
                        else
                            s.Value = Color.FromHex("#0A9C4A");
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the whole flyout from the database rows. It does nothing when the table is
        /// empty, so the default menu stays in place.
        /// </summary>
        public async Task ReLoadMenuFromDB()
        {
            // Unlike GetDefaultMenu, this appends sections in list order instead of inserting them
            // at the top.
            void addShellItem(string titleStr, string routeStr, string iconStr, ShellContent menuShellContent)
            {
                var shell = new ShellSection
                {
                    Title = titleStr,
                    Icon = iconStr,
                    Route = routeStr,
                    Style = GenFunctions.GetStyleFromLocalResource(Resources, "BaseStyle"),
                    IsEnabled = true
                };

                shell.Items.Add(new ShellContent { Content = menuShellContent.Content });

                MainShell.Items.Add(shell);
            }

            var menus = await App.Database.GetMenuAsync();

            if (menus.Count > 0)
            {
                // For rows settings, docs, safetyscan the list becomes docs, safetyscan, settings;
                // after SetupExitShellItem the flyout reads exit, docs, safety scan, settings.
                menus = CustomMenuReorder(menus);

                MainShell.Items.Clear();

                // These are reused across iterations; each recognised case sets all four before
                // addShellItem reads them.
                ShellContent shellContent = new ShellContent();
                string menuTitle = string.Empty;
                string menuRoute = string.Empty;
                string menuImageSource = string.Empty;

                foreach (var item in menus)
                {
                    // An unrecognised action adds no item.
                    switch (item.Action)
                    {
                        case "settings":
                            {
                                shellContent = new LoginPage();
                                menuTitle = LocalizationResources.AppResources.MenuTitleSettings;
                                menuRoute = "login";
                                menuImageSource = "icon_about.png";
                                break;
                            }
                        

                        case "safetyscan":
                            {
                                shellContent = new MainPage();
                                menuTitle = LocalizationResources.AppResources.MenuTitleSafetyScan;
                                menuRoute = "main";
                                menuImageSource = "icon_feed.png";
                                break;
                            }

                        case "docs":
                            {
                                // The EHS variant gets its own search placeholder and menu title.
                                var placeholderText = _Variables.IsValvoToEHS ? LocalizationResources.AppResources.TxtSearchDocumentCentral : LocalizationResources.AppResources.TxtSearchSafetyDocs;

                                var safetyDocDictionary = new Dictionary<string, string>
                                {
                                    { "accountId", _Variables.AccountID.ToString() },
                                    { "productId", Constants.SafetyDocsProductId },
                                    { "syskey", "YOUR_SYSKEY" }
                                };

                                // The provider takes the docs URL plus the account and product
                                // parameters built above.
                                var safetyDocsProvider = new WebServiceSafetyDocItemProvider(Services.RestService.SafetyDocsUrl, safetyDocDictionary);

                                var safetyDocsPage = new SafetyDocsPage
                                {
                                    SafetyDocProvider = safetyDocsProvider,
                                    ShellTitleView = await _Variables.GetScanHeaderAsync(),
                                    PlaceholderText = placeholderText
                                };

                                shellContent = safetyDocsPage;
                                menuTitle = _Variables.IsValvoToEHS ? LocalizationResources.AppResources.TxtDocumentCentral : LocalizationResources.AppResources.TxtSafetyDocs;
                                menuRoute = "docs";
                                menuImageSource = "icon_feed.png";
                                break;
                            }

                        default:
                            // Continuing the loop skips addShellItem, so unknown actions leave no
                            // trace in the flyout.
                            continue;
                    }
                    addShellItem(menuTitle, menuRoute, menuImageSource, shellContent);
                }

                SetupExitShellItem();
            }
        }

        // Used to reorder the menu to show the settings last
        private List<Models.MenuItem> CustomMenuReorder(List<Models.MenuItem> menus)
        {
            // Matches case-insensitively and takes only the first settings row; any further
            // settings rows keep their positions.
            var settingsMenu = menus.Where(x => x.Action.ToLower() == "settings").FirstOrDefault();
            if (settingsMenu != null)
            {
                // The list is changed in place and the same instance is returned.
                menus.Remove(settingsMenu);
                menus.Add(settingsMenu);
            }

            return menus;
        }

        // Apply the user's preferred language if one is saved in preferences
        private void LoadMultilingual()
        {
            // Without a saved value the current culture is left unchanged; a saved name that .NET
            // does not know makes GetCultureInfo throw CultureNotFoundException.
            if (Preferences.Get(Constants.languageKeyName, null) != null)
            {
                string CurrCulture = Preferences.Get(Constants.languageKeyName, null);
                LocalizationResourceManager.Instance.SetCulture(System.Globalization.CultureInfo.GetCultureInfo(CurrCulture));
            }
        }

        protected override void OnNavigating(ShellNavigatingEventArgs args)
        {
            // Absolute routes arrive as "//exit", compared without regard to case. Cancelling
            // after Execute stops the placeholder exit page from being shown.
            if (_ExitCommand != null && string.Compare(args.Target.Location.OriginalString, "//exit", StringComparison.InvariantCultureIgnoreCase) == 0)
            {
                _ExitCommand.Execute(null);
                args.Cancel();
            }
            else
            {
                // Base handling runs first; the auth checks below can still cancel the navigation.
                base.OnNavigating(args);

                // Capture the navigation
                // This will always reset back to the login page when app first loads for a user without authentication
                if (args.CanCancel)
                {
                    // Targets are trimmed and lowercased, so route constants used in the
                    // comparisons must be lowercase.
                    var location = args.Target.Location.OriginalString.Trim().ToLower();
                    // Don't do the initial check while the user is still on the Loading page with LoadingViewModel
                    // Login Assistance opens over the login page as a modal, which Shell navigates too (its route is named after
                    // the page), and closes again; no other page opens from the login page while signed out
                    if ((_Variables.Auth == 0) && (location != Constants.LoginPageRoute) && !(CurrentPage is LoginPage && location.Contains(nameof(LoginAssistance).ToLower()) || CurrentPage is LoginAssistance && args.Source != ShellNavigationSource.Push) || (_StartUpAuthChecked == 1 && location == Constants.LoadingPageRoute))
                    {
                        args.Cancel();
                    }

                }
                else
                {
                    // Non-cancellable navigations are never blocked here; they only record that
                    // the loading route has been reached.
                    if (args.Target.Location.OriginalString.Trim().ToLower() == Constants.LoadingPageRoute)
                    {
                        _StartUpAuthChecked = 1;
                    }
                }
            }
        }

    }
}
