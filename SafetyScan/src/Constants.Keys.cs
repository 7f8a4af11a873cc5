/*
 * Collects shared constants: service endpoint names, storage keys and default counts.
 */
namespace SafetyScan
{
    public partial class Constants
    {
        public const string SAFETY_SCAN_BASE_URL = "https://safetyscan-api.example/v1/";
        public const string USER_ENDPOINT = "user";
        public const string DEVICE_ENDPOINT = "device";
        public const string MEASURMENT_POINT_ENDPOINT = "point";
        public const string INTERVAL_ENDPOINT = "task";

        public const string APP_NAME = "SafetyScan";
        public const string DB_INFO = "ancestor";

        /// <summary>
        /// Keys into the application's properties store; IS_AUTH_KEY backs App.IsUserLoggedIn, so
        /// changing a value loses flags stored under the old one.
        /// </summary>
        public const string TOKEN_KEY = "jwt";
        public const string EMAIL_KEY = "email";
        public const string IS_AUTH_KEY = "authenticated";
        public const string UPDATE_KEY = "update-required";
        public const string LAST_CALL_KEY = "last";
        public const string CURRENT_USER_ID_KEY = "current_user_id";

        // Default Values
        public static int DEFAULT_POINT_INSTANCE_COUNT = 1;
        /// <summary>
        /// Unlike these const fields, DEFAULT_POINT_INSTANCE_COUNT above is a static field and can
        /// be changed at run time.
        /// </summary>
        public const char DEFAULT_SEPARATOR = '.';
        public const int DEFAULT_QR_INSTANCE_COUNT = 1; // QR 1 default value
        public const int DEFAULT_QR_INSTANCE2_COUNT = 2; // QR 2 default value
        public const int DEFAULT_QR_INSTANCE3_COUNT = 3; // QR 3 default value
    }
}
