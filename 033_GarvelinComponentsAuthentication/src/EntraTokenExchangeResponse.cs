using System.Text.Json.Serialization;

namespace Garvelin.Components.Authentication
{
    /// <summary>
    /// Entra token acquisition endpoint response
    /// </summary>
    public class EntraTokenExchangeResponse
    {
        /// <summary>
        /// The issued access token. Acquired via the resource owner password grant.
        /// </summary>
        [JsonPropertyName("access_token")]
        public string AccessToken { get; set; }

        /// <summary>
        /// The issued refresh token. Acquired via the resource owner password grant.
        /// </summary>
        [JsonPropertyName("refresh_token")]
        public string RefreshToken { get; set; }

        /// <summary>
        /// The issued id token. Acquired via the resource owner password grant. 
        /// </summary>
        [JsonPropertyName("id_token")]
        public string IdToken { get; set; }
    }
}
