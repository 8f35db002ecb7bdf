/*
 * Returns the claims of one type from the OAuth access token, parsing the JWT without validating
 * it; null credentials or an empty token give an empty list.
 */
using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;

namespace Garvelin.Components.Authentication.Extensions
{
    public static class OAuthCredentialsExtensions
    {
        public static List<Claim> GetJwtClaims(this IOAuthCredentials credentials, string claim)
        {
            if (String.IsNullOrEmpty(credentials?.AccessToken))
            {
                return new();
            }

            return new JwtSecurityTokenHandler().ReadJwtToken(credentials.AccessToken).Claims.Where(x => x.Type == claim).ToList();
        }
    }
}
