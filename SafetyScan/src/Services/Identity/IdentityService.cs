using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using SafetyScan.Models;
using Splat;
using Sri.Xamarin.Extensions;
using Sri.Xamarin.Logging;

namespace SafetyScan.Services.Identity
{
    /// <summary>
    /// Lets a returning user in with what an earlier start stored: the single sign-on refresh
    /// token, or the login and device id.
    /// </summary>
    public class IdentityService : IIdentityService
    {
        private readonly string _AuthServerAddress;
        private readonly HttpClient _HttpClient;
        private readonly IVariables _Variables;
        private readonly IRestService _RestService;

        /// <summary>
        /// A null address is read from SAFETYSCAN_SIGNIN, else the sign-in service's own; a null
        /// client is created here. Nothing is logged.
        /// </summary>
        public IdentityService(ISentryLogger logProvider, string authServerAddress, HttpClient httpClient)
        {
            _AuthServerAddress = authServerAddress ?? Environment.GetEnvironmentVariable("SAFETYSCAN_SIGNIN") ?? "https://login.microsoftonline.com";
            _HttpClient = httpClient ?? new HttpClient();
            _Variables = Locator.Current.GetService<IVariables>();
            _RestService = Locator.Current.GetService<IRestService>();
        }

        public async Task<bool> VerifyAccessToken()
        {
            try
            {
                var formInputs = new Dictionary<string, string>
                {
                    { "grant_type", "refresh_token" },
                    { "client_id", Constants.OAuthClientId },
                    { "refresh_token", _Variables.RefreshToken }
                };

                var response = await _HttpClient.PostAsync(_AuthServerAddress + "/common/oauth2/token", new FormUrlEncodedContent(formInputs));
                if (!response.IsSuccessStatusCode)
                {
                    return false;
                }

                var tokens = JsonConvert.DeserializeObject<MicrosoftAuthResponse>((await response.Content.ReadAsStringAsync()).RemoveXmlElements());
                if (tokens?.IdToken == null)
                {
                    return false;
                }

                _Variables.AccessToken = tokens.AccessToken;
                _Variables.RefreshToken = tokens.RefreshToken;

                // The whole id token goes to the web service, which verifies it before it reads the claims.
                return LoadUser(await _RestService.ProcessLoginTokenAsync(tokens.IdToken));
            }
            catch
            {
                return false;
            }
        }

        public async Task<bool> VerifyLogin()
        {
            try
            {
                return LoadUser(await _RestService.VerifyUUIDAsync());
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Keeps the user the web service let in, with the session it gave.
        /// </summary>
        private bool LoadUser(ScanUser user)
        {
            if (user == null)
            {
                return false;
            }

            _Variables.LoadVariablesAfterSuccessfulLogin(user, user.SessionToken);
            return true;
        }
    }
}
