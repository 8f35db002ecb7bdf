/*
 * Reads and writes the login mode through SettingsManager's encrypted string settings and keeps a
 * copy of the last stored mode in memory. PutLoginMode writes all five keys and then caches a
 * copy. GetLoginMode returns a copy of that cache when there is one, and otherwise rebuilds the
 * mode from the settings. GetLoginMode never fills the cache itself, so reads before the first put
 * always go to the settings. DeleteLoginMode clears the cache.
 */
using System.Threading;
using System.Threading.Tasks;
using Garvelin.Components.Authentication.Models;
using Garvelin.Components.Common;
using Garvelin.Core;

namespace Garvelin.Components.Authentication.Windows
{
    /// <summary>
    /// Keeps the login mode as encrypted application settings, one key per field. Booleans are
    /// written with bool.ToString and read back with bool.TryParse.
    /// </summary>
    public class WindowsLoginModeStorage : ILoginModeStorage
    {
        /// <summary>
        /// These are the setting names; changing one leaves any value stored under the old name
        /// unread.
        /// </summary>
        private const string USERNAME_KEY = "username_key";
        private const string IDP_HAS_VALUE_KEY = "idp_has_value_key";
        private const string IDP_TENANT_ID_KEY = "idp_tenant_id_key";
        private const string IDP_APP_ID_KEY = "idp_app_id_key";
        private const string IDP_DIRECT_LOGIN_KEY = "idp_direct_login_key";

        private readonly ITalnotixLogManager _logger;
        /// <summary>
        /// Holds the last mode stored by PutLoginMode; it is null until then and again after
        /// DeleteLoginMode.
        /// </summary>
        private LoginMode _cache;

        public WindowsLoginModeStorage(ITalnotixLogManager logger)
        {
            _logger = logger;
        }

        /// <summary>
        /// Username is always read; tenant, app and direct-login only when the has-value flag is
        /// true.
        /// </summary>
        public Task<LoginMode> GetLoginMode(CancellationToken cancellationToken)
        {
            if (_cache != null)
            {
                // A cache hit skips both the settings and the log line.
                return Task.FromResult(_cache.Copy());
            }

            var loginMode = new LoginMode
            {
                Username = SettingsManager.GetStringEncrypted(USERNAME_KEY) ?? string.Empty
            };

            // When the flag is missing or is not "True" or "False" (case-insensitive), neither
            // HasValue nor the IdP fields are set here.
            if (bool.TryParse(SettingsManager.GetStringEncrypted(IDP_HAS_VALUE_KEY), out var hasValue))
            {
                loginMode.HasValue = hasValue;

                if (hasValue)
                {
                    loginMode.TenantId = SettingsManager.GetStringEncrypted(IDP_TENANT_ID_KEY) ?? string.Empty;
                    loginMode.AppId = SettingsManager.GetStringEncrypted(IDP_APP_ID_KEY) ?? string.Empty;

                    // If the direct-login value cannot be parsed, DirectToIdentityProvider is left
                    // as the new LoginMode had it.
                    if (bool.TryParse(SettingsManager.GetStringEncrypted(IDP_DIRECT_LOGIN_KEY), out var directLogin))
                    {
                        loginMode.DirectToIdentityProvider = directLogin;
                    }
                }
            }

            _logger.Log(TalnotixLogLevel.Info, $"{nameof(GetLoginMode)} returning {loginMode}");
            return Task.FromResult(loginMode);
        }

        /// <summary>
        /// False when the mode is not valid or equals the stored one; nothing is written then.
        /// </summary>
        public Task<bool> PutLoginMode(LoginMode loginMode, CancellationToken cancellationToken)
        {
            if (!loginMode.IsValid())
            {
                _logger.Log(TalnotixLogLevel.Error, $"AUTH Login Mode is not valid, so not storing it. login mode ={loginMode}");
                return Task.FromResult(false);
            }

            // The comparison is with the in-memory copy, not the settings, so a put after a
            // restart or a delete writes again even when the settings already hold the same
            // values.
            if (loginMode.Equals(_cache))
            {
                return Task.FromResult(false);
            }

            // Null strings are stored as empty. All five keys are written even when HasValue is
            // false, and GetLoginMode then ignores the IdP ones.
            SettingsManager.SetStringEncrypted(USERNAME_KEY, loginMode.Username ?? string.Empty);
            SettingsManager.SetStringEncrypted(IDP_HAS_VALUE_KEY, loginMode.HasValue.ToString());
            SettingsManager.SetStringEncrypted(IDP_TENANT_ID_KEY, loginMode.TenantId ?? string.Empty);
            SettingsManager.SetStringEncrypted(IDP_APP_ID_KEY, loginMode.AppId ?? string.Empty);
            SettingsManager.SetStringEncrypted(IDP_DIRECT_LOGIN_KEY, loginMode.DirectToIdentityProvider.ToString());

            _cache = loginMode.Copy();
            return Task.FromResult(true);
        }

        public Task<bool> DeleteLoginMode(CancellationToken cancellationToken)
        {
            _cache = null;
            // The username key is kept, so GetStoredUsername and GetLoginMode still return the
            // last username after a delete.
            SettingsManager.RemoveSetting(IDP_HAS_VALUE_KEY);
            SettingsManager.RemoveSetting(IDP_TENANT_ID_KEY);
            SettingsManager.RemoveSetting(IDP_APP_ID_KEY);
            SettingsManager.RemoveSetting(IDP_DIRECT_LOGIN_KEY);
            return Task.FromResult(true);
        }

        public string GetStoredUsername()
        {
            return SettingsManager.GetStringEncrypted(USERNAME_KEY) ?? string.Empty;
        }
    }
}
