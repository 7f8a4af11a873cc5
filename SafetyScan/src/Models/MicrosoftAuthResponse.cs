/*
 * Maps the snake_case fields of the token reply onto properties; Newtonsoft.Json ignores any other
 * fields in the reply.
 */
using Newtonsoft.Json;

namespace SafetyScan.Models
{
    /// <summary>
    /// The sign-in service's token reply.
    /// </summary>
    public class MicrosoftAuthResponse
    {
        [JsonProperty("id_token")]
        public string IdToken { get; set; }

        [JsonProperty("access_token")]
        public string AccessToken { get; set; }

        [JsonProperty("refresh_token")]
        public string RefreshToken { get; set; }
    }
}
