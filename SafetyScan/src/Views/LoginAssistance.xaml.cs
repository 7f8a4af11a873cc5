/*
 * A modal page for users who cannot log in. The email handler sends the typed address to the
 * login-help endpoint through RestService, then reads the reply and picks which localized alert to
 * show. A second handler opens the device's mail composer, already addressed to support, and the
 * dismiss handler closes the page. Each handler runs on its own, and none of them shares state
 * with the others.
 */
using System;
using SafetyScan;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SafetyScan.Helpers;
using Newtonsoft.Json;
using System.Net.Http;
using System.Collections.Generic;
using SafetyScan.Models;
using SafetyScan.Services;
using Xamarin.Essentials;

namespace SafetyScan.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginAssistance : ContentPage
    {
        IVariables _Variables = Splat.Locator.Current.GetService<IVariables>();

        public LoginAssistance()
        {
            InitializeComponent();
        }

		/// <summary>
		/// Pops the top page off the modal stack, so this page is expected to be shown with
		/// PushModalAsync.
		/// </summary>
		async void OnDismissButtonClicked(object sender, EventArgs args) => await Navigation.PopModalAsync();


        //Forgot Password
        private async void EmailMyCredentialsCommand(System.Object sender, EventArgs e)
        {
            // An empty or whitespace-only address shows an alert, and no request is sent.
            if (string.IsNullOrWhiteSpace(EmailEntry.Text))
            {
                await Application.Current.MainPage.DisplayAlert(LocalizationResources.AppResources.AlertTitleNotification, LocalizationResources.AppResources.AlertMessageNotification, LocalizationResources.AppResources.BtnAlertOK);

            }
            else
            {
                var client = new RestService(null, null);
                var parameters = new Dictionary<string, string>();
                // The entry text is sent as typed, without trimming, under the key "email".
                parameters["email"] = EmailEntry.Text;

                var content = await client.PostWebServiceAsync(RestService.LoginHelpUrl, parameters);

                // The reply is a JSON string literal. An empty reply, or one that is not such a
                // string (plain text, or null), gets its own alert and stops here.
                string message = null;
                try { message = string.IsNullOrWhiteSpace(content) ? null : JsonConvert.DeserializeObject<string>(content); }
                catch (JsonException) { }

                if (string.IsNullOrWhiteSpace(message))
                {
                    await Application.Current.MainPage.DisplayAlert(LocalizationResources.AppResources.AlertTitleNotification, LocalizationResources.AppResources.AlertMessageLoginAssistance, LocalizationResources.AppResources.BtnAlertOK);
                    return;
                }

                // Strips every literal "/g" sequence from the reply before it is compared.
                message = message.Replace("/g", "");

                
                // The comparison is exact and case-sensitive, and it runs after the strip above.
                // For example, a reply of "Success-Verification/g" matches here.
                if (message == "Success-Verification")
                {
                    await Application.Current.MainPage.DisplayAlert(LocalizationResources.AppResources.AlertTitleNotification, LocalizationResources.AppResources.AlertMessageVerification, LocalizationResources.AppResources.BtnAlertOK);
                    EmailEntry.Text = "";
                }
                else if (message == "error")
                {
                    // The entry keeps its text in this case, so the user can correct the address
                    // and try again.
                    await Application.Current.MainPage.DisplayAlert(LocalizationResources.AppResources.AlertTitleNotification, LocalizationResources.AppResources.AlertMessageEmailNotFound, LocalizationResources.AppResources.BtnAlertOK);
                }
                else
                {
                    // Any other non-empty reply is treated as the email having been sent, and the
                    // entry is cleared.
                    await Application.Current.MainPage.DisplayAlert(LocalizationResources.AppResources.AlertTitleNotification, LocalizationResources.AppResources.AlertMessageEmailSent, LocalizationResources.AppResources.BtnAlertOK);
                    EmailEntry.Text = "";
                }
            }
        }

        /// <summary>
        /// Opens the platform mail composer with a localized subject and an empty body. Any
        /// failure, including devices without email support, is caught here and nothing is shown to
        /// the user.
        /// </summary>
        private async void EmailSupportCommand(System.Object sender, EventArgs e)
        {
            try {
                var recipients = new List<string>(new[] { "support@helpdesk.example" });
                var message = new EmailMessage
                {
                    Subject = LocalizationResources.AppResources.TxtEmailSubject,
                    Body = "",
                    To = recipients
                };
                // Only opens the composer. The user decides whether to send the message.
                await Email.ComposeAsync(message);
                }
            catch (FeatureNotSupportedException fbsEx)
            {

                // Email is not supported on this device
            } 
            catch (Exception ex)                
            {
                            
                // Some other exception occurred
            }
        }

    }
}
