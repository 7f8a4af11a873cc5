using System;
using SafetyScan.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyScan
{
    [XamlCompilation(XamlCompilationOptions.Compile)]

    public partial class App : Application
    {
        public App()
        {
            InitializeComponent();

            // Database is static, so this check lets a later App instance reuse the existing
            // helper instead of opening the file again.
            if (Database == null)
            {
                var path = DependencyService.Get<ISQLite>().GetDatabasePath("safetyscan.db");

                Database = new SQLiteDatabaseHelper(path);
            }

            // Set default service if user has not authenticated
            if (!IsUserLoggedIn)
            {
                // When the user is already logged in, MainPage is not assigned here.
                MainPage = new AuthenticationPage();
            }

            InitLanguage();
        }

        protected override void OnStart()
        {
        }

        protected override void OnSleep()
        {
        }

        protected override void OnResume()
        {
        }

        // data connection
        public static SQLiteDatabaseHelper Database { get; private set; }

        public static bool IsUserLoggedIn
        {
            // A missing key counts as logged out; the stored object is converted because
            // Properties holds untyped values.
            get => Current.Properties.ContainsKey(Constants.IS_AUTH_KEY) && Convert.ToBoolean(Current.Properties[Constants.IS_AUTH_KEY]);
            set => Current.Properties[Constants.IS_AUTH_KEY] = value;
        }

        private void InitLanguage()
        {
            Language.CultureInfo = Language.Id.de;
        }
    }
}
