// Stand-in for Xamarin.Essentials' WebAuthenticator: does what the system browser does with the authorize URL.
namespace Xamarin.Essentials
{
    public static class WebAuthenticator
    {
        /// <summary>
        /// Requests the URL without following redirects; a redirect to the callback URL gives its
        /// query parameters, anything else counts as the user closing the browser.
        /// </summary>
        public static async Task<WebAuthenticatorResult> AuthenticateAsync(Uri url, Uri callbackUrl)
        {
            using var client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false });
            using var response = await client.GetAsync(url);
            var location = response.Headers.Location?.OriginalString;
            if (location == null || !location.StartsWith(callbackUrl.OriginalString, StringComparison.OrdinalIgnoreCase))
                throw new TaskCanceledException();

            var result = new WebAuthenticatorResult();
            var query = location.Contains('?') ? location.Substring(location.IndexOf('?') + 1) : string.Empty;
            foreach (var pair in query.Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                var parts = pair.Split('=', 2);
                result.Properties[Uri.UnescapeDataString(parts[0])] = parts.Length > 1 ? Uri.UnescapeDataString(parts[1].Replace('+', ' ')) : string.Empty;
            }
            return result;
        }
    }

    public class WebAuthenticatorResult
    {
        public Dictionary<string, string> Properties { get; } = new Dictionary<string, string>();
    }
}
