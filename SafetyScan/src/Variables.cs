/*
 * Keeps the signed-in user's session state on the device through Xamarin.Essentials. Most values
 * sit in Preferences under the key names below, and the passcode and tokens go through GetSecure
 * and SetSecure into SecureStorage. LoadVariablesAfterSuccessfulLogin fills this state from a
 * ScanUser and Logout resets it. IsTablet chooses the UUID stored at login and sizes the header
 * that GetScanHeaderAsync builds.
 */
using System;
using SafetyScan.Models.Enums;
using Xamarin.Essentials;
using SafetyScan.LocalizationResources;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using SafetyScan.Models;
using System.Threading.Tasks;

namespace SafetyScan
{
    public class Variables : IVariables
    {
        /// <summary>
        /// Evaluated once, when the type is first used, so the text has the form "V " followed by
        /// the installed version.
        /// </summary>
        public static string AppVersion = "V " + VersionTracking.CurrentVersion;

        // Preference key names
        private const string _UserId = "Userid";
        private const string _ScanUserId = "ScanUserid";
        private const string _AccountId = "AccountID";

        private const string _JobStat = "online";

       
        private const string _UuId = "uuid";
        private const string _UsersLogin = "UsersLogin";
        private const string _PassCode = "PassCode";
        private const string _UsersEmail = "UsersEmail";
        private const string _UsersFullName = "UsersFullName";
        private const string _Auth = "Auth";

        //Tokens
        private const string _AccessToken = "AccessToken";
        private const string _RefreshToken = "RefreshToken";
        private const string _AllowEditAsset = "AllowEditAsset";
        private const string _AllowReplaceAsset = "AllowReplaceAsset";
        private const string _SessionToken = "SessionToken";

        
        #region Methods
        /// <summary>
        /// Blocks on the async SecureStorage call and returns its value when one is found. If not,
        /// a value still held in plain Preferences is copied into SecureStorage, and SetSecure
        /// deletes the Preferences copy. Example: an "AccessToken" saved earlier as a preference is
        /// returned once and read from SecureStorage from then on.
        /// </summary>
        private static string GetSecure(string key, string defaultValue)
        {
            var value = SecureStorage.GetAsync(key).GetAwaiter().GetResult();
            if (value != null)
            {
                return value;
            }
            if (Preferences.ContainsKey(key))
            {
                value = Preferences.Get(key, defaultValue);
                SetSecure(key, value);
                return value;
            }
            return defaultValue;
        }

        /// <summary>
        /// The plain preference is removed first so that no copy stays outside SecureStorage. A
        /// null value deletes the secure entry instead of storing it, which is how Logout clears
        /// the tokens.
        /// </summary>
        private static void SetSecure(string key, string value)
        {
            Preferences.Remove(key);
            if (value == null)
            {
                SecureStorage.Remove(key);
            }
            else
            {
                SecureStorage.SetAsync(key, value).GetAwaiter().GetResult();
            }
        }

        /// <summary>
        /// The platform and idiom names are lowercased before the switch. A platform named "ipad"
        /// returns true and Android trusts the idiom. Any other platform falls back to the shorter
        /// screen side in density-independent units, for example Height 2048, Width 1536, Density 2
        /// gives min(1024, 768) = 768, which is at least 460, so it returns true.
        /// </summary>
        public bool IsTablet()
        {
            var idiom = DeviceInfo.Idiom.ToString().ToLower();
            var device = DeviceInfo.Platform.ToString().ToLower();
            var displayInfo = DeviceDisplay.MainDisplayInfo;
            switch (device)
            {
                case "ipad":
                    {
                        return true;
                    }
                
                case "android":
                {
                        return idiom == "tablet";
                    }
            }
            return Math.Min(displayInfo.Height / displayInfo.Density,
            displayInfo.Width / displayInfo.Density)
           >= 460;
        }

        #endregion

        #region Properties
        
        public string JobStat
        {
            get { return Preferences.Get(_JobStat, ""); }
            set { Preferences.Set(_JobStat, value); }
        }

        /// <summary>
        /// Holds 1 after LoadVariablesAfterSuccessfulLogin and 0 after Logout. It is also 0 when
        /// nothing has been stored yet.
        /// </summary>
        public int Auth
        {
            get { return Preferences.Get(_Auth, 0); }
            set { Preferences.Set(_Auth, value); }
        }
        public int ScanUserId
        {
            get
            {
                return Preferences.Get(_ScanUserId, 0);
            }

            set
            {
                Preferences.Set(_ScanUserId, value);
            }
        }

        public int UserId
        {
            get { return Preferences.Get(_UserId, 0); }
            
            set { Preferences.Set(_UserId, value); }
        }

        public int AccountID
        {
            get { return Preferences.Get(_AccountId, 0); }
            set { Preferences.Set(_AccountId, value); }
        }

        public string UUID
        {
            get { return Preferences.Get(_UuId, ""); }
            set { Preferences.Set(_UuId, value); }
        }

        public string UsersLogin
        {
            get { return Preferences.Get(_UsersLogin, ""); }
            set { Preferences.Set(_UsersLogin, value); }
        }

        /// <summary>
        /// Goes through SecureStorage, unlike the plain profile fields around it.
        /// </summary>
        public string PassCode
        {
            get { return GetSecure(_PassCode, ""); }
            set { SetSecure(_PassCode, value); }
        }

        public string UsersEmail
        {
            get { return Preferences.Get(_UsersEmail, ""); }
            set { Preferences.Set(_UsersEmail, value); }
        }

        public string UsersFullName
        {
            get { return Preferences.Get(_UsersFullName, ""); }
            set { Preferences.Set(_UsersFullName, value); }
        }

        public string AccessToken
        {
            get { return GetSecure(_AccessToken, ""); }
            set { SetSecure(_AccessToken, value); }
        }

        public string RefreshToken
        {
            get { return GetSecure(_RefreshToken, ""); }
            set { SetSecure(_RefreshToken, value); }
        }
        public string AllowEditAsset
        {
            get { return Preferences.Get(_AllowEditAsset, ""); }
            set { Preferences.Set(_AllowEditAsset, value); }
        }
        public string AllowReplaceAsset
        {
            get { return Preferences.Get(_AllowReplaceAsset, ""); }
            set { Preferences.Set(_AllowReplaceAsset, value); }
        }
        public string SessionToken
        {
            // Unlike the other secure values, this one defaults to null, so a missing session
            // token reads as null and not as an empty string.
            get { return GetSecure(_SessionToken, null); }
             set { SetSecure(_SessionToken, value); }
        }
        public bool IsValvoToEHS //Safety
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Copies the login result into storage. int.Parse throws for a null or non-numeric
        /// AccountId or ScanUserId, and at that point Auth has already been written. The UUID comes
        /// from TabletUUID on devices that IsTablet accepts and from UUID on all others.
        /// </summary>
        public void LoadVariablesAfterSuccessfulLogin(ScanUser user, string sessionToken)
        {
                     
            Auth = 1;
            AccountID = int.Parse(user.AccountId);
            ScanUserId = int.Parse(user.ScanUserId);
            UUID = IsTablet() ? user.TabletUUID : user.UUID;
            UsersLogin = user.UserName;
            PassCode = user.Password;
            UsersEmail = user.Email;
            UsersFullName = user.FirstName + " " + user.LastName;
            AllowEditAsset = user.AllowEdit;
            AllowReplaceAsset = user.AllowReplace;
            SessionToken = sessionToken;
        }

        /// <summary>
        /// Resets the stored values to their signed-out state. AccountID becomes -1, while a fresh
        /// install reads it as 0. The two null assignments remove the session and refresh tokens
        /// from SecureStorage, while the passcode is stored as an empty string.
        /// </summary>
        public void Logout()
        {
            Auth = 0;
            AccountID = -1;
            ScanUserId = 0;
            UUID = "xxxxxx";
            UsersLogin = string.Empty;
            PassCode = string.Empty;
            UsersEmail = string.Empty;
            UsersFullName = string.Empty;
            AllowEditAsset = string.Empty;
            AllowReplaceAsset = string.Empty;
            SessionToken = null;
            RefreshToken = null;
        }

        /// <summary>
        /// Builds the header bar, a horizontal stack holding the title grid and then the logo
        /// image. Nothing in it is awaited, so the task completes with the finished layout.
        /// </summary>
        public async Task<StackLayout> GetScanHeaderAsync()
        {
            StackLayout headerLayout = new StackLayout();
            headerLayout.Orientation = StackOrientation.Horizontal;
            headerLayout.Spacing = 0;
            headerLayout.BackgroundColor = Color.FromHex("#4a4a4a");
            Grid titleGrid = new Grid() { };

            // The right padding and margins differ between iOS and the other platforms, and they
            // shift the title and logo horizontally.
            if (DeviceInfo.Platform.ToString() == "iOS")
            {
                titleGrid.Padding = new Thickness(0, 0, 60, 0);
            }
            else
            {
                titleGrid.Padding = new Thickness(0, 0, 65, 0);
            }
            titleGrid.RowDefinitions.Add(new RowDefinition());
            // The two star columns share the free width equally on either side of the auto-sized
            // middle column, so the title placed in column 1 stays centred.
            titleGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            titleGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto }); //pill size
            titleGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var label = new Label
            {
                Text = AppResources.MenuTitleSafetyScan,
            };
            if (DeviceInfo.Platform.ToString() == "iOS")
            {
                titleGrid.Margin = new Thickness(0, 0, 0, 0);
            }
            else
            {
                titleGrid.Margin = new Thickness(0, 0, 10, 0);
            }
            label.TextColor = Color.White;
            label.FontAttributes = FontAttributes.Bold;
            label.FontSize = 18;
            // Tablets get a larger title, 20 instead of 18, and further down a taller logo, 25
            // instead of 18.
            if (IsTablet())
            {                
                label.FontSize = 20;
            }
            label.HorizontalOptions = LayoutOptions.Center;
            titleGrid.Children.Add(label, 1, 0);
            headerLayout.Children.Add(titleGrid);

            var image = new Image()
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                HeightRequest = 18,
            };
            if (IsTablet())
            {               
               image.HeightRequest= 25;
            }

            image.Source = "safety_reports_logo.png";
            if (DeviceInfo.Platform.ToString() == "iOS")
            {
                image.Margin = new Thickness(0, 0, 60, 0);
            }
            else
            {
                image.Margin = new Thickness(0, 0, 75, 0);
            }
            headerLayout.Children.Add(image);
            return headerLayout;
        }

      
        #endregion
        public int SelectedApp
        {
            get { return 0; }
        }

        public bool IsEnglish()
        {
            // Returns true when no language preference has been saved. It also returns true when
            // the saved value equals the name of AppsLanguages.en and the platform is not Unknown.
            // For example, a saved "en" on Android gives true, and any other saved language gives
            // false.
            if (Preferences.Get(Constants.languageKeyName, null) == null || (DeviceInfo.Platform != DevicePlatform.Unknown && Preferences.Get(Constants.languageKeyName, null) != null && Preferences.Get(Constants.languageKeyName, null) == AppsLanguages.en.ToString()))
            {
                return true;
            };
            return false;
        }
    }
}
