namespace Garvelin.Components.Authentication
{
    /// <summary>
    /// Check claims challenge (caused by conditional auth) result
    /// </summary>
    public class ClaimsResult
    {
        /// <summary>
        /// Gets or sets the identity provider identifier token.
        /// </summary>
        /// <value>The identity provider identifier token.</value>
        public string IdpIdToken { get; set; }

        /// <summary>
        /// Gets the identity provider access token.
        /// </summary>
        /// <value>The identity provider access token.</value>
        public string IdpAccessToken { get; set; }

        /// <summary>
        /// Gets a value indicating whether this instance has checked claims.
        /// </summary>
        /// <value><c>true</c> if this instance has checked claims; otherwise, <c>false</c>.</value>
        public bool HasCheckedClaims { get; set; }
    }
}
