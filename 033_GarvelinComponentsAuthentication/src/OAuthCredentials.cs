using System;

namespace Garvelin.Components.Authentication
{
    /// <summary>
    /// OAuth credentials
    /// </summary>
    public class OAuthCredentials : IOAuthCredentials
    {
        #region Public properties
        /// <summary>
        /// Gets the access token.
        /// </summary>
        /// <value>The access token.</value>
        public string AccessToken { get; set; }

        /// <summary>
        /// Gets the account identifier.
        /// </summary>
        public string Username { get; set; }
        /// <summary>
        /// Gets the email.
        /// </summary>
        public string Email { get; set; }
        /// <summary>
        /// Gets the access token lifespan.
        /// </summary>
        /// <value>The access token lifespan.</value>
        public TimeSpan AccessTokenLifespan { get; set; }
        #endregion

    }
}
