/*
 * Obtains a bearer token with the OAuth2 client-credentials grant. Validate posts the client ID
 * and secret to the token endpoint and keeps the access_token from the reply, and GetHeader turns
 * the stored token into a Bearer header. The endpoint is kept from the most recent call that
 * passes one, such as RESTServiceBase's 303 handling, so later re-validations with a null endpoint
 * reuse it.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using OBBETIX.Standard.RESTServices.Interfaces;
using OBBETIX.Standard.RESTServices.Logging;

namespace OBBETIX.Standard.RESTServices.Security
{
    public class OAuth2TokenRESTSecurity : IRESTSecurity
    {
        string _endPoint = string.Empty;

        string _clientId = string.Empty;
        string _clientSecret = string.Empty;

        public string Token { get; private set; } = string.Empty;

        public OAuth2TokenRESTSecurity(string clientId, string clientSecret)
        {
            _clientId = clientId;
            _clientSecret = clientSecret;
        }

        /// <summary>
        /// Never fetches a token itself; until Validate has stored one, requests carry no
        /// Authorization header.
        /// </summary>
        public async Task<AuthenticationHeaderValue> GetHeader()
        {
            return await Task.Run(() => (string.IsNullOrEmpty(Token)) ? null as AuthenticationHeaderValue : new AuthenticationHeaderValue("Bearer", Token));
        }

        public void SetCredentials(string clientId, string clientSecret)
        {
            _clientId = clientId;
            _clientSecret = clientSecret;
        }

        public async Task<string> Validate(string endPoint = null, bool reauth = false)
        {
            // reauth does not change behaviour: every call with a known endpoint requests a new
            // token.
            if (endPoint != null)
            {
                _endPoint = endPoint;
            }

            if (string.IsNullOrEmpty(_endPoint))
            {
                return string.Empty;
            }

            try
            {
                var client = new HttpClient();

                var postParameters = new Dictionary<string, string>
                {
                    { "grant_type", "client_credentials" },
                    { "client_id",  _clientId },
                    { "client_secret", _clientSecret }
                };

                // The reply body is parsed whatever the status; a body without access_token sets
                // Token to empty.
                var response = await client.PostAsync(_endPoint + "/Token", new FormUrlEncodedContent(postParameters));

                var jsonResultString = await response.Content.ReadAsStringAsync();
                Token = string.IsNullOrEmpty(jsonResultString) ? string.Empty : ExtractAccessToken(jsonResultString);
            }
            catch (Exception ex)
            {
                // On an exception the previous Token is kept and returned.
                LogService.LogError("OAuth2TokenRESTSecurity: Validate:" + ex.ToString());
            }
            return Token;
        }

        /// <summary>
        /// Finds the first access_token key whose value is a JSON string, allowing backslash
        /// escapes inside it, and unescapes the captured text. Example:
        /// {"access_token":"abc","token_type":"bearer"} gives abc.
        /// </summary>
        private static string ExtractAccessToken(string json)
        {
            var match = Regex.Match(json, "\"access_token\"\\s*:\\s*\"((?:[^\"\\\\]|\\\\.)*)\"");
            return match.Success ? Regex.Unescape(match.Groups[1].Value) : string.Empty;
        }
    }
}
