using System.IdentityModel.Tokens.Jwt;
using System.Linq;

namespace Garvelin.Components.Authentication
{
    /// <summary>
    /// OIDC credential extensions
    /// </summary>
    public static class OidcCredentialsExtensions
    {
        /// <summary>
        /// Return requested OIDC claim value or null.
        /// </summary>
        public static string GetOidcClaim(this IOidcCredentials credentials, string claim)
        {
            // A null credential or an empty identity token gives null without decoding anything.
            if (string.IsNullOrEmpty(credentials?.IdentityToken))
                return null;

            // Create token handler
            JwtSecurityTokenHandler tokenHandler = new JwtSecurityTokenHandler();
            // Decode token to extract identity claims
            JwtSecurityToken token = tokenHandler.ReadJwtToken(credentials.IdentityToken);

            // return requested claim
            return token.Claims?.FirstOrDefault(x => x.Type == claim)?.Value;
        }
    }
}
