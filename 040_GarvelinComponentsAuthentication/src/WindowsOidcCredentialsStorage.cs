/*
 * Keeps the OIDC tokens and the access-token expiry as encrypted string settings, one fixed key
 * per value. PutCredentials writes all four, GetCredentials reads them back into a new
 * OidcCredentials, and DeleteCredentials removes all four. Each method completes synchronously and
 * wraps its result in a finished task.
 */
using System.Threading;
using System.Threading.Tasks;
using Garvelin.Core;

namespace Garvelin.Components.Authentication.Windows
{
    public class WindowsOidcCredentialsStorage : IOidcCredentialsStorage
    {
        private const string ACCESS_TOKEN_KEY = "oidc_access_token_key";
        private const string ACCESS_TOKEN_EXPIRATION_KEY = "oidc_access_token_expiration_key";
        private const string IDENTITY_TOKEN_KEY = "oidc_identity_token_key";
        private const string REFRESH_TOKEN_KEY = "oidc_refresh_token_key";

        public Task<bool> DeleteCredentials(CancellationToken cancellationToken)
        {
            SettingsManager.RemoveSetting(ACCESS_TOKEN_KEY);
            SettingsManager.RemoveSetting(ACCESS_TOKEN_EXPIRATION_KEY);
            SettingsManager.RemoveSetting(IDENTITY_TOKEN_KEY);
            SettingsManager.RemoveSetting(REFRESH_TOKEN_KEY);
            return Task.FromResult(true);
        }

        public async Task<IOidcCredentials> GetCredentials(CancellationToken cancellationToken)
        {
            var oidcCredentials = new OidcCredentials();
            oidcCredentials.AccessToken = SettingsManager.GetStringEncrypted(ACCESS_TOKEN_KEY);
            // A missing or empty access token means nothing is stored, so null is returned and the
            // other three keys are not read.
            if (string.IsNullOrEmpty(oidcCredentials.AccessToken))
            {
                return null;
            }
            // An absent or unparsable expiry string leaves AccessTokenExpiration unset instead of
            // failing the read.
            if (System.DateTimeOffset.TryParse(
                SettingsManager.GetStringEncrypted(ACCESS_TOKEN_EXPIRATION_KEY), out var dateTimeOffset))
            {
                oidcCredentials.AccessTokenExpiration = dateTimeOffset;
            }
            oidcCredentials.IdentityToken = SettingsManager.GetStringEncrypted(IDENTITY_TOKEN_KEY);
            oidcCredentials.RefreshToken = SettingsManager.GetStringEncrypted(REFRESH_TOKEN_KEY);
            return await Task.FromResult(oidcCredentials);
        }

        public async Task<bool> PutCredentials(IOidcCredentials credentials, CancellationToken cancellationToken)
        {
            SettingsManager.SetStringEncrypted(ACCESS_TOKEN_KEY, credentials.AccessToken);
            // The expiry is stored as its ToString text and parsed back with
            // DateTimeOffset.TryParse in GetCredentials.
            SettingsManager.SetStringEncrypted(ACCESS_TOKEN_EXPIRATION_KEY, credentials.AccessTokenExpiration.ToString());
            SettingsManager.SetStringEncrypted(IDENTITY_TOKEN_KEY, credentials.IdentityToken);
            SettingsManager.SetStringEncrypted(REFRESH_TOKEN_KEY, credentials.RefreshToken);
            return await Task.FromResult(true);
        }
    }
}
