/*
 * Exposes a static signed-in flag kept in the application's properties dictionary under the auth
 * key.
 */
using System;
using SafetyScan.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyScan
{
    [XamlCompilation(XamlCompilationOptions.Compile)]

    public partial class App : Application
    {
        public static bool IsUserLoggedIn
        {
            // A missing key reads as false rather than throwing.
            get => Current.Properties.ContainsKey(Constants.IS_AUTH_KEY) && Convert.ToBoolean(Current.Properties[Constants.IS_AUTH_KEY]);
            set => Current.Properties[Constants.IS_AUTH_KEY] = value;
        }
    }
}
