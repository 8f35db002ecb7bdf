/*
 * Describes OpenID Connect tokens with the access token's expiry and a role check. It also has
 * settable identity provider tokens and an account id, which
 * OpenIDConnectIdentityService.RefreshToken carries over from the old credentials.
 */
using System;


namespace Garvelin.Components.Authentication
{
    /// <summary>
    /// Interface for Authentication Credentials.
    /// </summary>
    public interface IOidcCredentials
    {
        string AccessToken { get; }
        string IdentityToken { get; }
        string RefreshToken { get; }
        DateTimeOffset AccessTokenExpiration { get; }
        bool IsInRole(string role);

        public string IdpIdToken { get; set; }
        public string IdpAccessToken { get; set; }

        public string IdpAccountId { get; set; }
    }
}
