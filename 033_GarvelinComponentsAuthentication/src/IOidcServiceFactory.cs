using Garvelin.Components.Authentication.Models;


namespace Garvelin.Components.Authentication
{
    /// <summary>
    /// Interface for Oidc services.
    /// </summary>
    public interface IOidcServiceFactory
    {
        /// <summary>
        /// Picks the identity service for this profile and login mode.
        /// </summary>
        IOpenIDConnectIdentityService CreateService(IOAuthServiceProfile profile, LoginMode loginMode);
    }
}
