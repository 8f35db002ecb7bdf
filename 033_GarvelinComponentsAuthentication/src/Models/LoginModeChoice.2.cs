namespace Garvelin.Components.Authentication.Models
{
    /// <summary>
    /// The login provider chosen by the user.
    /// </summary>
    public enum LoginModeChoice
    {
        /// <summary>
        /// Zero default, so an unset choice reads as None.
        /// </summary>
        None = 0,
        Keycloak = 1,
        Entra = 2,
    }
}
