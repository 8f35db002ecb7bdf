/*
 * Exchanges the given entraToken for a Keycloak token set by posting it to an exchange endpoint
 * derived from the profile's authority URL. A successful response is deserialized
 * case-insensitively, and the access token's own JWT expiry becomes the set's expiry time. A
 * non-success status throws an exception that carries the status code.
 */
using System;
using System.IdentityModel.Tokens.Jwt;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;

using Garvelin.Components.Network;

namespace Garvelin.Components.Authentication.Services
{
    public class EntraTokenExchanger
    {
        private readonly IOAuthServiceProfile _serviceProfile;
        private readonly IObbetixWebClient _webClient;

        public EntraTokenExchanger(IOAuthServiceProfile serviceProfile, IObbetixWebClient webClient)
        {
            _serviceProfile = serviceProfile;
            _webClient = webClient;
        }

        public async Task<KeycloakTokenSet> ExchangeEntraTokenForKeycloakTokenAsync(string entraToken, CancellationToken cancellationToken)
        {
            var request = CreateRequest(_serviceProfile.AuthorityUrl, entraToken);

            EntraTokenExchangeResponse response;
            var result = await _webClient.Send(request, cancellationToken);
            if (result.IsSuccessStatusCode)
            {
                var jsonSerializerOptions = new JsonSerializerOptions {PropertyNameCaseInsensitive = true};
                // Property names match case-insensitively, so JSON names only need to match the
                // response type's properties apart from letter case.
                response = JsonSerializer.Deserialize<EntraTokenExchangeResponse>(result.Content, jsonSerializerOptions);
            }
            else
            {
                throw new Exception($"{nameof(EntraTokenExchanger)} failed to exchange Entra token. {result.StatusCode}");
            }

            // Expiry is taken from the access token's exp claim rather than from any separate
            // field in the response.
            DateTime expiresAt = GetExpiryTime(response.AccessToken);

            return new KeycloakTokenSet(response.IdToken, response.AccessToken, response.RefreshToken, expiresAt);
        }

        private IObbetixHttpWebRequest CreateRequest(string authorityUrl, string entraToken)
        {
            var split = authorityUrl.Split('/');
            if (split.Length < 3)
            {
                throw new Exception("EntraTokenExchanger unable to create request from " + authorityUrl);
            }

            var domain = split[2];
            // Every occurrence of "keycloak" in the host is replaced, so keycloak.host becomes
            // keycloak-wrapper.host, while a host without that text is kept as is. The scheme is
            // always https, whatever the authority uses.
            domain = domain.Replace("keycloak", "keycloak-wrapper");
            string url = "https://" + domain + "/api/v4/token/exchange";

            var request = _webClient.CreateRequest(url);
            // The body is a JSON object with idToken set to the incoming token and audience set to
            // the profile's ClientId, sent as UTF-8 bytes.
            var requestBody = new JsonObject
            {
                {"idToken", entraToken},
                {"audience", _serviceProfile.ClientId}
            };

            request.Content = Encoding.UTF8.GetBytes(requestBody.ToString());
            request.Method = "POST";
            request.ContentType = "application/json";
            request.AddHeader("accept", "text/plain");
            return request;
        }

        private DateTime GetExpiryTime(string accessToken)
        {
            // A null access token yields DateTime.MinValue instead of a parse error, and that
            // value is earlier than any real expiry.
            if (accessToken == null)
            {
                return DateTime.MinValue;
            }

            var tokenHandler = new JwtSecurityTokenHandler();
            var jwtAccessToken = tokenHandler.ReadJwtToken(accessToken);
            // ValidTo is the exp claim as a UTC DateTime, or DateTime.MinValue when the token has
            // no exp claim.
            return jwtAccessToken.ValidTo;
        }
    }
}
