using System;


namespace Garvelin.Components.Authentication
{
    /// <summary>
    /// Keycloak token set
    /// </summary>
    public class KeycloakTokenSet
    {
        /// <summary>
        /// The issued Keycloak ID token
        /// </summary>
        public string KcIdToken { get; set; }

        /// <summary>
        /// The issued Keycloak access token
        /// </summary>
        public string KcAccessToken { get; set; }


        /// <summary>
        /// The issued Keycloak refresh token
        /// </summary>
        public string KcRefreshToken { get; set; }

        /// <summary>
        /// This is the expiry time for the access token
        /// </summary>
        public DateTime ExpiresAt { get; set; }


        /// <summary>
        /// Construct
        /// </summary>
        /// <param name="kcIdToken"></param>
        /// <param name="kcAccessToken"></param>
        /// <param name="kcRefreshToken"></param>
        /// <param name="expiresAt"></param>
        public KeycloakTokenSet(string kcIdToken, string kcAccessToken, string kcRefreshToken, DateTime expiresAt)
        {
            // Plain assignment with no checks; null tokens are accepted as they are.
            this.KcIdToken = kcIdToken; 
            this.KcAccessToken = kcAccessToken;
            this.KcRefreshToken = kcRefreshToken;
            // The expiry's kind is kept as given, so callers comparing against UtcNow must pass
            // UTC.
            this.ExpiresAt = expiresAt;
        }
    }

}
