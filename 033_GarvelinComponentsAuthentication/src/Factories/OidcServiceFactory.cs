/*
 * Picks which of two caller-supplied builders creates the OpenID Connect service: the SSO builder
 * is used only when LoginModeService's static direct-login flag is on and the login mode also asks
 * for direct identity provider login.
 */
using Garvelin.Components.Authentication.Models;
using Garvelin.Components.Authentication.Services;

using System;

namespace Garvelin.Components.Authentication.Factories
{
    public abstract class OidcServiceFactory
    {
        public IOpenIDConnectIdentityService CreateService(IOAuthServiceProfile profile, LoginMode loginMode, Func<IOpenIDConnectIdentityService> nonSsoServiceBuilder, Func<IOpenIDConnectIdentityService> ssoServiceBuilder)
        {
            // The flag is static and read at call time, so the value LoginModeService last set
            // decides this. Because || short-circuits, a null loginMode throws only when the flag
            // is on.
            if (!LoginModeService.IsDirectIdentityProviderLoginAllowed || !loginMode.DirectToIdentityProvider)
            {
                return nonSsoServiceBuilder.Invoke();
            }
            else
            {
                return ssoServiceBuilder.Invoke();
            }
        }
    }
}
