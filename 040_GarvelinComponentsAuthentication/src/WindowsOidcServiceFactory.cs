using Talnotix.Core;
using Garvelin.Components.Common;

namespace Garvelin.Components.Authentication.Windows
{
    /// <summary>
    /// Holds the Windows dependencies so each CreateService call can build a new identity service
    /// for the given profile.
    /// </summary>
    public class WindowsOidcServiceFactory : IOidcServiceFactory
    {
        private readonly IWindowsCurrentTopForm _parentFormResolver;
        private readonly IMainThreadDispatcher _mainThreadDispatcher;
        private readonly ITalnotixSettingsManager _settingsManager;
        private readonly ITalnotixLogManager _logger;


        public WindowsOidcServiceFactory(
            IWindowsCurrentTopForm parentFormResolver,
            IMainThreadDispatcher mainThreadDispatcher,
            ITalnotixSettingsManager settingsManager,
            ITalnotixLogManager logger
        )
        {
            _parentFormResolver = parentFormResolver;
            _mainThreadDispatcher = mainThreadDispatcher;
            _settingsManager = settingsManager;
            _logger = logger;
        }


        public IOpenIDConnectIdentityService CreateService(IOAuthServiceProfile profile)
        {
            return new WindowsOpenIDConnectIdentityService(_parentFormResolver, profile, _mainThreadDispatcher, _settingsManager, _logger);
        }
    }
}
