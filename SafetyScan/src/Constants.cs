/*
 * Holds compile-time constants used across the app: server and OAuth settings, SQLite open flags,
 * answer and result codes, navigation routes, contact details, a language key and a regular
 * expression. Being const, each value is copied into the code that uses it at compile time, so
 * changing one needs a rebuild of that code.
 */
using SQLite;

namespace SafetyScan {

    public partial class Constants {
        public const string ServerDomain = "https://login.vendor.example/";
        public const string SystemKeyPassword = "SYSTEM_KEY_PASSWORD_PLACEHOLDER";
        public const string SafetyDocsProductId = "7";
        /// <summary>
        /// The token and authorize endpoints both use the common tenant, so they should be changed
        /// together.
        /// </summary>
        public const string OAuthTokenURL = "https://login.microsoftonline.com/common/oauth2/token";
        public const string OAuthLoginURL = "https://login.microsoftonline.com/common/oauth2/authorize";
        public const string OAuthClientId = "OAUTH_CLIENT_ID_PLACEHOLDER";
        public const string OAuthResponseUrl = "safetyscan://auth";
        public const string SentryDsn = "SENTRY_DSN_PLACEHOLDER";
        /// <summary>
        /// Opens the database for reading and writing, creates the file if it is missing, and
        /// enables SQLite shared cache.
        /// </summary>
        public const SQLiteOpenFlags Flags = SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create | SQLiteOpenFlags.SharedCache;
        /// <summary>
        /// Single-letter codes pair with the full words below: Y with Yes, N with No.
        /// </summary>
        public const string Yes = "Y";
        public const string No = "N";
        public const string YesFullWord = "Yes";
        public const string NoFullWord = "No";
        public const string Pass = "P";
        public const string Fail = "F";
        public const string DialogOK = "OK";
        public const string MainPageRoute = "///main";
        public const string LoadingPageRoute = "//loading";
        public const string LoginPageRoute = "///login";
        public const string FindAssetRoute = "findasset";
        public const string ScheduledRoutesRoute = "scheduled";
        public const string TasksRoute = "tasks";
        public const string AssetDetailRoute = "assetdetail";
        public const string InspectionDetailRoute = "inspectiondetail";
        public const string ChooseChecklistRoute = "choosechecklist";
        public const string EditInspectionRoute = "editinspection";
        public const string EditQuestionRoute = "editquestion";
        public const string EditAssetRoute = "editasset";
        public const string ReplaceAssetRoute = "replaceasset";
        public const string RouteInspectionsRoute = "routeinspections";
        /// <summary>
        /// A preformatted zero state for the counts for today, the week and the month.
        /// </summary>
        public const string DefaultInspectionCounts = "Today: 0 | Week: 0 | Month: 0";
        public const string SubscribePhoneNumber = "(555) 010-0100 ext. 1";
        public const string SalesEmailAddress = "sales@vendor.example";
        public const string languageKeyName = "UserPreferedLanguage";
        public const string languageSpanish = "es";
        /// <summary>
        /// Matches each run of characters outside 1-9 and ASCII letters; in "AB-12 x" it matches
        /// "-" and " ".
        /// </summary>
        public const string RegularExpression = "[^1-9a-zA-Z]+";
    }
}
