/*
 * Creates and caches the OpenID Connect service used for sign-in, keeping one instance for as long
 * as the profile and login mode stay equal. CreateService compares each request with the last
 * profile and a copy of the last login mode. On any difference it resets the old service, then
 * asks the base class to pick a builder. The base class returns the
 * MobileOpenIDConnectIdentityService when the mode is not direct to the identity provider, and the
 * Entra service when it is.
 */
using Garvelin.Components.Authentication.Models;
using Garvelin.Components.Authentication.Services;
using Garvelin.Components.Common;
using Garvelin.Components.Common.Extensions;
using Garvelin.Components.Network;

namespace Garvelin.Components.Authentication.Factories
{
    public class MobileOidcServiceFactory : OidcServiceFactory, IOidcServiceFactory
    {
        private readonly IMainThreadDispatcher _mainThreadDispatcher;
        private readonly ITalnotixLogManager _logger; 
        private readonly IObbetixWebClient _webClient;
        private readonly IWebBrowserParent _webBrowserParent;
        /// <summary>
        /// Cached service, valid only for _profile and _loginMode; null until the first
        /// CreateService call and again after a change.
        /// </summary>
        private IOpenIDConnectIdentityService _service;
        private IOAuthServiceProfile _profile;
        private LoginMode _loginMode;

        public MobileOidcServiceFactory(IMainThreadDispatcher mainThreadDispatcher, ITalnotixLogManager logger, IObbetixWebClient webClient, IWebBrowserParent webBrowserParent)
        {
            _mainThreadDispatcher = mainThreadDispatcher;
            _logger = logger;
            _webClient = webClient;
            _webBrowserParent = webBrowserParent;
        }

        public async Task<IOpenIDConnectIdentityService> CreateService(IOAuthServiceProfile profile, LoginMode loginMode)
        {
            // Only create a new service when the profile changes.  
            if (!profile.Equals(_profile) || !loginMode.Equals(_loginMode))
            {
                if (_service != null)
                {
                    // The old service is reset before it is dropped, and that reset is awaited
                    // before any replacement is built.
                    await _service.Reset();
                }

                _service = null;
                _profile = profile;
                // Stores a copy so later edits to the caller's LoginMode object cannot change what
                // the next comparison sees.
                _loginMode = loginMode.Copy();
                _logger.LogDebug("MobileOidcServiceFactory.CreateService Profile mismatch");
            }

            if (_service == null)
            {
                _service = CreateService(profile, loginMode, nonSsoServiceBuilder: () => OidcServiceBuilder(profile, loginMode), ssoServiceBuilder: () => EntraOidcServiceBuilder(profile, loginMode));
            }

            return _service;
        }

        protected virtual IOpenIDConnectIdentityService OidcServiceBuilder(IOAuthServiceProfile profile, LoginMode loginMode)
        {
            return new MobileOpenIDConnectIdentityService(profile, _mainThreadDispatcher, _logger, loginMode);
        }

        protected virtual IOpenIDConnectIdentityService EntraOidcServiceBuilder(IOAuthServiceProfile profile, LoginMode loginMode)
        {
            return new EntraOidcService(profile, loginMode, _webClient, _logger, _webBrowserParent);
        }
    }

    public abstract class OidcServiceFactory
    {
        /// <summary>
        /// Both builders are delegates, so only the chosen service is ever constructed.
        /// </summary>
        public IOpenIDConnectIdentityService CreateService(IOAuthServiceProfile profile, LoginMode loginMode, Func<IOpenIDConnectIdentityService> nonSsoServiceBuilder, Func<IOpenIDConnectIdentityService> ssoServiceBuilder)
        {
            if (!loginMode.DirectToIdentityProvider)
            {
                return nonSsoServiceBuilder();
            }
            return ssoServiceBuilder();
        }
    }
}
