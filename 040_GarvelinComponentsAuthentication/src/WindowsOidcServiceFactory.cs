using Talnotix.Core;
using Garvelin.Components.Authentication.Factories;
using Garvelin.Components.Authentication.Models;
using Garvelin.Components.Authentication.Services;
using Garvelin.Components.Authentication.Windows.Services;
using Garvelin.Components.Common;
using Garvelin.Components.Network;

namespace Garvelin.Components.Authentication.Windows
{
    /// <summary>
    /// Holds the Windows dependencies so each CreateService call can build a new identity service
    /// for the given profile: the Entra (MSAL) service when the login mode goes straight to the
    /// identity provider, otherwise the Keycloak one in the embedded browser.
    /// </summary>
    public class WindowsOidcServiceFactory : OidcServiceFactory, IOidcServiceFactory
    {
        private readonly IWindowsCurrentTopForm _parentFormResolver;
        private readonly IMainThreadDispatcher _mainThreadDispatcher;
        private readonly ITalnotixSettingsManager _settingsManager;
        private readonly ITalnotixLogManager _logger;
        private readonly IObbetixWebClient _webClient;

        public WindowsOidcServiceFactory(
            IWindowsCurrentTopForm parentFormResolver,
            IMainThreadDispatcher mainThreadDispatcher,
            ITalnotixSettingsManager settingsManager,
            ITalnotixLogManager logger,
            IObbetixWebClient webClient
        )
        {
            _parentFormResolver = parentFormResolver;
            _mainThreadDispatcher = mainThreadDispatcher;
            _settingsManager = settingsManager;
            _logger = logger;
            _webClient = webClient;
        }


        public IOpenIDConnectIdentityService CreateService(IOAuthServiceProfile profile, LoginMode loginMode)
        {
            return CreateService(profile, loginMode,
                nonSsoServiceBuilder: () => new WindowsOpenIDConnectIdentityService(_parentFormResolver, profile, _mainThreadDispatcher, _settingsManager, _logger),
                ssoServiceBuilder: () => new EntraOidcService(profile, loginMode, _webClient, _logger, new WindowsWebBrowserParent(_parentFormResolver)));
        }
    }
}
