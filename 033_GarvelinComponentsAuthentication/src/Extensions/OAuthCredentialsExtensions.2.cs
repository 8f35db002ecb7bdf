/*
 * Reads the claims of one type from a credentials object's access token by decoding it as a JWT,
 * and returns an empty list when the credentials or token are null or empty.
 */
using System.Collections.Generic;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Security.Claims;


namespace Garvelin.Components.Authentication.Extensions
{
    public static class OAuthCredentialsExtensions
    {
        public static List<Claim> GetJwtClaims(this IOAuthCredentials credentials, string claim)
        {
            if (string.IsNullOrEmpty(credentials?.AccessToken))
            {
                return new List<Claim>();
            }

            var handler = new JwtSecurityTokenHandler();
            // Claim types match exactly and case-sensitively, and a malformed token string makes
            // ReadJwtToken throw.
            return handler.ReadJwtToken(credentials.AccessToken).Claims.Where(x => x.Type == claim).ToList();
        }
    }
}
