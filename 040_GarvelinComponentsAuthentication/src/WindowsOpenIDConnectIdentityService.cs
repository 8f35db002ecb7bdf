/*
 * Specializes the shared OpenID Connect identity service for Windows by supplying an embedded
 * WebView2 browser bound to the current top form and main-thread dispatcher.
 */
using Talnotix.Core;
using Garvelin.Components.Common;
using IdentityModel.OidcClient.Browser;

namespace Garvelin.Components.Authentication.Windows
{
    public class WindowsOpenIDConnectIdentityService : OpenIDConnectIdentityService
    {
        private readonly IWindowsCurrentTopForm _parentFormResolver;
        private readonly IMainThreadDispatcher _mainThreadDispatcher;
        private readonly ITalnotixSettingsManager _settingsManager;
        private readonly ITalnotixLogManager _logger;

        public WindowsOpenIDConnectIdentityService(
            IWindowsCurrentTopForm parentFormResolver,
            IOAuthServiceProfile profile,
            IMainThreadDispatcher mainThreadDispatcher,
            ITalnotixSettingsManager settingsManager,
            ITalnotixLogManager logger
        ) : base(profile)
        {
            _parentFormResolver = parentFormResolver;
            _mainThreadDispatcher = mainThreadDispatcher;
            _settingsManager = settingsManager;
            _logger = logger;
        }

        /// <summary>
        /// Each call builds a fresh browser with the given hint. Its WebView2 profile lives in the
        /// WebView2 subfolder of the roaming user data directory, so the identity provider's
        /// cookies can carry over between runs.
        /// </summary>
        protected override IBrowser GetBrowser(string kcIdpHint) => new WebAuthenticatorBrowser(
            _parentFormResolver,
            _mainThreadDispatcher,
            _logger,
            kcIdpHint,
            callbackUrl: null,
            userDataFolder: _settingsManager.RoamingUserDataDirectory);
    }
}
