/*
 * Trades an Entra ID token for a Keycloak token set by posting it to a wrapper service beside the
 * Keycloak host named in the profile's authority URL. The request body names the profile's client
 * id as the audience. A successful JSON reply is read case-insensitively, and the expiry is taken
 * from the access token's own claims.
 */
using System.IdentityModel.Tokens.Jwt;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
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

            EntraTokenExchangeResponse tokens;

            var httpResponse = await _webClient.Send(request, cancellationToken);
            if (httpResponse.IsSuccessStatusCode)
            {
                var options = new JsonSerializerOptions { PropertyNameCaseInsensitive = true };
                tokens = JsonSerializer.Deserialize<EntraTokenExchangeResponse>(httpResponse.Content, options);
            }
            else
            {
                // Any non-success status throws, and the message carries only the status code.
                throw new Exception($"{nameof(EntraTokenExchanger)} failed to exchange Entra token. {httpResponse.StatusCode}");
            }

            var expiryTime = GetExpiryTime(tokens.AccessToken);
            return new KeycloakTokenSet(tokens.IdToken, tokens.AccessToken, tokens.RefreshToken, expiryTime);
        }

        IObbetixHttpWebRequest CreateRequest(string authorityUrl, string entraToken)
        {
            var parts = authorityUrl.Split('/');
            if (parts.Length < 3)
            {
                throw new Exception($"{nameof(EntraTokenExchanger)} unable to create request from {authorityUrl}");
            }
            var domain = parts[2];
            domain = domain.Replace("keycloak", "keycloak-wrapper");
            var url = "https://" + domain + "/api/v4/token/exchange";
            var request = _webClient.CreateRequest(url);

            var token = new JsonObject
            {
                { "idToken", entraToken },
                { "audience", _serviceProfile.ClientId } // audience is the Keycloak client id
            };
            request.Content = Encoding.UTF8.GetBytes(token.ToString());

            request.Method = "POST";
            request.ContentType = "application/json";
            request.AddHeader("accept", "text/plain");
            return request;
        }

        private DateTime GetExpiryTime(string? accessToken)
        {
            // A null access token yields DateTime.MinValue instead of throwing; otherwise ValidTo
            // is read in UTC from the token without any signature check.
            if (accessToken == null) { return DateTime.MinValue; }
            
            JwtSecurityTokenHandler handler = new JwtSecurityTokenHandler();
            var validTo = handler.ReadJwtToken(accessToken).ValidTo;
            return validTo;
        }
    }
}
