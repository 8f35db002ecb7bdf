using System;
using System.Collections.Generic;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;

namespace Garvelin.Components.Authentication
{
    /// <summary>
    /// OIDC credentials
    /// </summary>
    public class OidcCredentials : IOidcCredentials
    {
        #region Private members
        /// <summary>
        /// The roles
        /// </summary>
        private List<string> _roles;
        #endregion

        #region Public properties
        /// <summary>
        /// Gets the access token.
        /// </summary>
        /// <value>The access token.</value>
        public string AccessToken { get; set; }

        /// <summary>
        /// Gets the identity token.
        /// </summary>
        /// <value>The identity token.</value>
        public string IdentityToken { get; set; }

        /// <summary>
        /// Gets the refresh token.
        /// </summary>
        /// <value>The refresh token.</value>
        public string RefreshToken { get; set; }

        /// <summary>
        /// Gets the access token expiration date.
        /// </summary>
        /// <value>The access token expiration.</value>
        public DateTimeOffset AccessTokenExpiration { get; set; }

        /// <summary>
        /// Gets (downstream) identity provider id token value.
        /// </summary>
        /// <value>The identity provider identifier token.</value>
        public string IdpIdToken { get; set; }

        /// <summary>
        /// Gets the (downstream) identity provider access token.
        /// </summary>
        /// <value>The identity provider access token.</value>
        public string IdpAccessToken { get; set; }

        /// <summary>
        /// Gets the IDP(downstream) account identifier.
        /// </summary>
        /// <value>The identity provider user or account id.</value>
        public string IdpAccountId { get; set; }
        #endregion

        #region Public methods

        /// <summary>
        /// Determines whether the user has the specified role.
        /// </summary>
        /// <returns><c>true</c> if this instance is in role; otherwise, <c>false</c>.</returns>
        /// <param name="role">The role.</param>
        public bool IsInRole(string role)
        {
            // Roles are read once and cached; changing AccessToken later does not refresh them.
            if (_roles == null)
            {
                // Resolve roles from access token otherwise
                if(string.IsNullOrEmpty(AccessToken))
                {
                    // An empty token caches an empty list, so every role check is false from then
                    // on, even after a token is set.
                    _roles = new List<string>();
                }
                else
                {
                    JwtSecurityToken jwtSecurityToken = new JwtSecurityTokenHandler().ReadJwtToken(AccessToken);
                    // Only claims typed exactly "roles" count; the token is decoded without
                    // checking its signature.
                    _roles = jwtSecurityToken.Claims.Where(c =>
                        c.Type.Equals("roles", StringComparison.Ordinal)).Select(c => c.Value).ToList();
                }
            }
            // Matching is ordinal and case sensitive, so "Admin" and "admin" are different roles.
            return _roles.Any(r => r.Equals(role, StringComparison.Ordinal));
        }
        #endregion
    }
}
