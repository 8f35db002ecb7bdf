/*
 * Persists a LoginMode as five string entries in MAUI secure storage and keeps a copy of the last
 * mode written. Reads return a copy of that cached mode when one exists; otherwise they rebuild
 * the mode from storage without caching it. Writes skip storage when the new mode equals the
 * cache. Deleting clears the cache and the four identity provider entries but leaves the username
 * entry in place. The stored username is read once in the constructor, so later writes do not
 * change what GetStoredUsername returns.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Maui.Storage;

using Garvelin.Components.Authentication.Models;
using Garvelin.Components.Common;
using Garvelin.Components.Common.Extensions;

namespace Garvelin.Components.Authentication
{
    public class MobileLoginModeStorage : ILoginModeStorage
    {
        private readonly ITalnotixLogManager _logger;
        private readonly ISecureStorage _secureStorage;
        /// <summary>
        /// Filled only by PutLoginMode and cleared by DeleteLoginMode; a read from storage never
        /// fills it.
        /// </summary>
        private LoginMode _cache;
        private const string USERNAME_KEY = "username_key";
        private const string IDP_HAS_VALUE_KEY = "idp_has_value_key";
        private const string IDP_TENANT_ID_KEY = "idp_tenant_id_key";
        private const string IDP_APP_ID_KEY = "idp_app_id_key";
        private const string IDP_DIRECT_LOGIN_KEY = "idp_direct_login_key";

        public MobileLoginModeStorage(ITalnotixLogManager logger, ISecureStorage secureStorage)
        {
            _logger = logger;
            _secureStorage = secureStorage;
            // The constructor blocks until the secure storage read finishes. Task.Run runs the
            // async call off the caller's synchronization context before waiting on it. A missing
            // entry becomes an empty string.
            StoredUsername = Task.Run(() => _secureStorage.GetAsync(USERNAME_KEY)).GetAwaiter().GetResult() ?? string.Empty;
        }

        public string StoredUsername { get; }

        public async Task<LoginMode> GetLoginMode(CancellationToken cancellationToken)
        {
            // Returning a copy matters because LoginModeService sets HasValue and
            // DirectToIdentityProvider on the mode it gets back. Without the copy, that would
            // change the cache and skew PutLoginMode's equality check.
            if (_cache != null)
            {
                return _cache.Copy();
            }

            var loginMode = new LoginMode{Username = await _secureStorage.GetAsync(USERNAME_KEY) ?? string.Empty};

            // HasValue stays false when the entry is missing or not "True"/"False", for example
            // before any mode was written. The tenant id, app id and direct flag are read only
            // when HasValue parses as true.
            if (bool.TryParse(await _secureStorage.GetAsync(IDP_HAS_VALUE_KEY), out var hasValue))
            {
                loginMode.HasValue = hasValue;
                if (hasValue)
                {
                    loginMode.TenantId = await _secureStorage.GetAsync(IDP_TENANT_ID_KEY) ?? string.Empty;
                    loginMode.AppId = await _secureStorage.GetAsync(IDP_APP_ID_KEY) ?? string.Empty;
                    // An unparsable direct-login entry leaves DirectToIdentityProvider at its
                    // default of false.
                    if (bool.TryParse(await _secureStorage.GetAsync(IDP_DIRECT_LOGIN_KEY), out var directLogin))
                    {
                        loginMode.DirectToIdentityProvider = directLogin;
                    }
                }
            }
            else
            {
                _logger.LogInformation<MobileLoginModeStorage>($"{nameof(GetLoginMode)} was unable to parse  {IDP_HAS_VALUE_KEY} so login mode is {loginMode}", categories: nameof(GetLoginMode));
            }

            _logger.LogInformation<MobileLoginModeStorage>($"{nameof(GetLoginMode)} returning {loginMode}", categories: nameof(GetLoginMode));
            return loginMode;
        }

        public async Task<bool> PutLoginMode(LoginMode loginMode, CancellationToken cancellationToken)
        {
            // Equals compares all five fields, and a null cache never matches. Writing the same
            // mode twice therefore returns false without touching storage, so false means either
            // nothing new was written or the input was null.
            if (loginMode == null || loginMode.Equals(_cache))
            {
                return false;
            }

            // Null strings are stored as empty strings, and bools are stored through ToString as
            // "True" or "False", which bool.TryParse in GetLoginMode reads back.
            await _secureStorage.SetAsync(USERNAME_KEY, loginMode.Username ?? string.Empty);
            await _secureStorage.SetAsync(IDP_HAS_VALUE_KEY, loginMode.HasValue.ToString());
            await _secureStorage.SetAsync(IDP_TENANT_ID_KEY, loginMode.TenantId ?? string.Empty);
            await _secureStorage.SetAsync(IDP_APP_ID_KEY, loginMode.AppId ?? string.Empty);
            await _secureStorage.SetAsync(IDP_DIRECT_LOGIN_KEY, loginMode.DirectToIdentityProvider.ToString());

            // A copy is cached so that later changes to the caller's object cannot alter what the
            // next equality check compares against.
            _cache = loginMode.Copy();
            return true;
        }

        public Task<bool> DeleteLoginMode(CancellationToken cancellationToken)
        {
            _logger.LogInformation<MobileLoginModeStorage>($"{nameof(DeleteLoginMode)}", categories: nameof(DeleteLoginMode));

            // The username entry is kept, so a later GetLoginMode still returns the stored
            // username while HasValue reads as false.
            _cache = null;
            _secureStorage.Remove(IDP_HAS_VALUE_KEY);
            _secureStorage.Remove(IDP_TENANT_ID_KEY);
            _secureStorage.Remove(IDP_APP_ID_KEY);
            _secureStorage.Remove(IDP_DIRECT_LOGIN_KEY);

            return Task.FromResult(true);
        }

        /// <summary>
        /// Returns the value captured in the constructor, not the current storage entry.
        /// </summary>
        public string GetStoredUsername()
        {
            return StoredUsername;
        }
    }
}
