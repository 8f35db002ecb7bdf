/*
 * Persists a LoginMode as five separate string entries in MAUI secure storage and reads them back:
 * the username, a has-value flag, the tenant id, the app id and a direct-login flag. PutLoginMode
 * writes every key and then caches a copy of the mode. GetLoginMode returns a copy of that cache
 * when one exists and otherwise rebuilds the mode from storage. DeleteLoginMode clears the cache
 * and the four identity-provider keys. The username is also read once, synchronously, when the
 * object is constructed.
 */
using System.Threading;
using System.Threading.Tasks;
using Garvelin.Components.Authentication.Models;
using Garvelin.Components.Common;
using Garvelin.Components.Common.Extensions;
using Microsoft.Maui.Storage;

namespace Garvelin.Components.Authentication;

public class MobileLoginModeStorage : ILoginModeStorage
{
    private readonly ITalnotixLogManager _logger;
    private readonly ISecureStorage _secureStorage;

    /// <summary>
    /// Only PutLoginMode sets this field and only DeleteLoginMode clears it. GetLoginMode never
    /// fills it, so every read made before a put goes to secure storage.
    /// </summary>
    private LoginMode _cache;

    private const string USERNAME_KEY = "username_key";

    private const string IDP_HAS_VALUE_KEY = "idp_has_value_key";
    private const string IDP_TENANT_ID_KEY = "idp_tenant_id_key";
    private const string IDP_APP_ID_KEY = "idp_app_id_key";
    private const string IDP_DIRECT_LOGIN_KEY = "idp_direct_login_key";

    public string StoredUsername { get; }

    public MobileLoginModeStorage(ITalnotixLogManager logger, ISecureStorage secureStorage)
    {
        _logger = logger;
        _secureStorage = secureStorage;

        // Task.Run blocks the constructor until the secure-storage read completes, and a missing
        // entry becomes an empty string. The property never changes afterwards, so it does not
        // reflect later calls to PutLoginMode.
        StoredUsername = Task.Run(async () =>
        {
            return await _secureStorage.GetAsync(USERNAME_KEY);
        }).GetAwaiter().GetResult() ?? string.Empty;
    }

    public async Task<LoginMode> GetLoginMode(CancellationToken cancellationToken)
    {
        if (_cache != null)
        {
            // A copy is returned so that a caller changing the result cannot alter the cached
            // mode, which PutLoginMode compares against.
            return _cache.Copy();
        }

        var loginMode = new LoginMode
        {
            Username = await _secureStorage.GetAsync(USERNAME_KEY) ?? string.Empty
        };

        // Booleans are written with bool.ToString as "True" or "False", which TryParse accepts. If
        // the flag is missing or unreadable, HasValue keeps its default value and the tenant, app
        // and direct-login entries are not read.
        if (bool.TryParse(await _secureStorage.GetAsync(IDP_HAS_VALUE_KEY), out var hasValue))
        {
            loginMode.HasValue = hasValue;

            if (hasValue)
            {
                loginMode.TenantId = await _secureStorage.GetAsync(IDP_TENANT_ID_KEY) ?? string.Empty;
                loginMode.AppId = await _secureStorage.GetAsync(IDP_APP_ID_KEY) ?? string.Empty;

                // If the direct-login entry is missing or cannot be parsed,
                // DirectToIdentityProvider keeps its default value.
                if (bool.TryParse(await _secureStorage.GetAsync(IDP_DIRECT_LOGIN_KEY), out var directLogin))
                {
                    loginMode.DirectToIdentityProvider = directLogin;
                }
            }
        }
        else
        {
            _logger.LogInformation($"{nameof(GetLoginMode)} was unable to parse  {IDP_HAS_VALUE_KEY} so login mode is {loginMode}");
        }

        _logger.LogInformation($@"{nameof(GetLoginMode)} returning {loginMode}");

        return loginMode;
    }

    public async Task<bool> PutLoginMode(LoginMode loginMode, CancellationToken cancellationToken)
    {
        if (!loginMode.IsValid())
        {
            _logger.LogError($@"AUTH Login Mode is not valid, so not storing it. login mode ={loginMode}");
            return false;
        }

        // A mode equal to the cached one is not written again. The method then returns false, the
        // same result it gives for an invalid mode.
        if (loginMode.Equals(_cache))
        {
            return false;
        }

        // Null strings are stored as empty strings, so GetLoginMode reads them back as empty
        // rather than null.
        await _secureStorage.SetAsync(USERNAME_KEY, loginMode.Username ?? string.Empty);
        await _secureStorage.SetAsync(IDP_HAS_VALUE_KEY, loginMode.HasValue.ToString());
        await _secureStorage.SetAsync(IDP_TENANT_ID_KEY, loginMode.TenantId ?? string.Empty);
        await _secureStorage.SetAsync(IDP_APP_ID_KEY, loginMode.AppId ?? string.Empty);
        await _secureStorage.SetAsync(IDP_DIRECT_LOGIN_KEY, loginMode.DirectToIdentityProvider.ToString());

        _cache = loginMode.Copy();
        return true;
    }

    public Task<bool> DeleteLoginMode(CancellationToken cancellationToken)
    {
        _logger.LogInformation(nameof(DeleteLoginMode));

        _cache = null;
        // The username key is not removed here, so a later GetLoginMode still returns the stored
        // username.
        _secureStorage.Remove(IDP_HAS_VALUE_KEY);
        _secureStorage.Remove(IDP_TENANT_ID_KEY);
        _secureStorage.Remove(IDP_APP_ID_KEY);
        _secureStorage.Remove(IDP_DIRECT_LOGIN_KEY);
        return Task.FromResult(true);
    }

    public string GetStoredUsername()
    {
        return StoredUsername;
    }
}
