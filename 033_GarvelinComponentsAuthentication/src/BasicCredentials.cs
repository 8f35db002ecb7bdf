namespace Garvelin.Components.Authentication
{
    /// <summary>
    /// Basic credentials implementation.
    /// </summary>
    public class BasicCredentials : IBasicCredentials
    {
        #region Public properties
        /// <summary>
        /// Gets or sets the username.
        /// </summary>
        /// <value>The username.</value>
        public string Username { get; set; }
        /// <summary>
        /// Gets or sets the login password.
        /// </summary>
        /// <value>The login password.</value>
        public string Password { get; set; }
        #endregion
    }
}
