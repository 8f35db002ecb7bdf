/*
 * Signs users in through Microsoft Entra ID with MSAL, then exchanges the Entra ID token for
 * Keycloak tokens through EntraTokenExchanger. Callers receive Keycloak credentials together with
 * the Entra tokens and, where known, the MSAL account id. The MSAL client is built lazily by the
 * MsalClient getter, and only when the login mode is valid and marked direct-to-identity-provider;
 * otherwise Authenticate and RefreshToken return null. Authenticate tries a silent token for the
 * first cached account and falls back to interactive sign-in, while RefreshToken does the same for
 * a given account id and can return the old credentials unchanged. Logout and Reset remove an
 * account from the MSAL token cache.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Garvelin.Components.Authentication.Models;
using Garvelin.Components.Common;
using Garvelin.Components.Common.Extensions;
using Garvelin.Components.Network;
using IdentityModel;
using Microsoft.Identity.Client;

namespace Garvelin.Components.Authentication.Services
{
    internal class EntraOidcService : IOpenIDConnectIdentityService
    {
        private IPublicClientApplication? _msalClient;
        private readonly Func<object>? _parentActivityOrWindowFunc;

        private readonly LoginMode _loginMode;
        private readonly IObbetixWebClient _webClient;
        private readonly ITalnotixLogManager _logger;
        private readonly IWebBrowserParent _webBrowserParent;
        /// <summary>
        /// Passed to ConfigureAwait(true), so the continuations after the MSAL calls resume on the
        /// captured context.
        /// </summary>
        private const bool IS_SAME_THREAD = true;

        public EntraOidcService(IOAuthServiceProfile profile, LoginMode loginMode, IObbetixWebClient webClient, ITalnotixLogManager logger, IWebBrowserParent webBrowserParent)
        {
            _loginMode = loginMode;
            _webClient = webClient;
            _logger = logger;
            _webBrowserParent = webBrowserParent;

            // The delegate, not its result, is handed to the MSAL builder, so the parent activity
            // or window is looked up when MSAL needs it.
            _parentActivityOrWindowFunc = ParentActivityOrWindowFunc;
            Profile = profile;
        }

        public IOAuthServiceProfile Profile { get; }

        public IPublicClientApplication? MsalClient
        {
            get
            {
                // While the mode is invalid or not direct, the field stays null and the check runs
                // again on every access. CreateMsalClient throws if the tenant or app id is blank.
                if (_msalClient == null && _loginMode.IsValid() && _loginMode.DirectToIdentityProvider)
                {
                    _msalClient = CreateMsalClient(_loginMode);
                }

                return _msalClient;
            }
            set => _msalClient = value;
        }

        public async Task<IOidcCredentials?> Authenticate(CancellationToken cancellationToken)
        {
            return await AuthenticateWithMsalClient(cancellationToken);
        }

        public async Task<IOidcCredentials?> AuthenticateWithMsalClient(CancellationToken cancellationToken)
        {
            // A null result means Entra sign-in is not configured for this login mode.
            if (MsalClient == null)
            {
                return null;
            }

            _logger.LogDebug(nameof(AuthenticateWithMsalClient));

            string? idpAccountIdentifier = null;

            // No account id is passed, so this is the first account in the MSAL cache, or null
            // when the cache is empty.
            var account = await GetMsalAccount();

            AuthenticationResult? loginResult;

            if (account != null)
            {
                try
                {
                    // Scopes are split on spaces, so "openid profile" becomes two scopes.
                    loginResult = await MsalClient
                        .AcquireTokenSilent(Profile.Scope.Split(' '), account)
                        .ExecuteAsync(cancellationToken)
                        .ConfigureAwait(IS_SAME_THREAD);

                    // A silent result can carry a cached ID token that is about to expire. If
                    // fewer than 30 seconds remain, for example 20, the user signs in
                    // interactively instead.
                    if (new JwtSecurityTokenHandler().ReadToken(loginResult.IdToken).ValidTo - DateTime.UtcNow < TimeSpan.FromSeconds(30))
                    {
                        _logger.LogDebug($@"{nameof(AuthenticateWithMsalClient)} silent login worked but Entra ID token has expired so interactive login.");
                        loginResult = await AcquireTokenInteractive(cancellationToken);
                    }
                }
                catch (MsalUiRequiredException)
                {
                    loginResult = await AcquireTokenInteractive(cancellationToken);
                }
                catch (Exception ex)
                {
                    _logger.LogDebug($"{nameof(AuthenticateWithMsalClient)} failed {ex.Message}");
                    throw;
                }
            }
            else
            {
                try
                {
                    loginResult = await AcquireTokenInteractive(cancellationToken);
                }
                catch (MsalClientException ex)
                {
                    _logger.LogError($"{nameof(AuthenticateWithMsalClient)} failed {ex.Message}");
                    throw;
                }
                catch (Exception ex)
                {
                    _logger.LogDebug($"{nameof(AuthenticateWithMsalClient)} failed {ex.Message}");
                    throw;
                }

                // The account id is captured only on the interactive path, so after a silent login
                // IdpAccountId is null.
                if (loginResult?.Account?.HomeAccountId?.Identifier is string identifier)
                {
                    idpAccountIdentifier = identifier;
                }
            }

            // With a configured client, this can be null only if AcquireTokenInteractive returned
            // null.
            if (loginResult == null)
            {
                var msg = $@"{nameof(EntraOidcService)} {nameof(AuthenticateWithMsalClient)} Authentication failed. Login result is null";
                throw new AuthenticationException(AuthenticationError.Unknown, msg);
            }

            var exchanger = new EntraTokenExchanger(Profile, _webClient);
            // Keycloak issues the tokens the rest of the app uses, and the Entra tokens are kept
            // alongside them in the Idp fields.
            var kcTokenSet = await exchanger.ExchangeEntraTokenForKeycloakTokenAsync(loginResult.IdToken!, cancellationToken);

            return new OidcCredentials
            {
                IdentityToken = kcTokenSet.KcIdToken,
                AccessToken = kcTokenSet.KcAccessToken,
                RefreshToken = kcTokenSet.KcRefreshToken,
                AccessTokenExpiration = kcTokenSet.ExpiresAt,
                IdpIdToken = loginResult.IdToken,
                IdpAccessToken = loginResult.AccessToken,
                IdpAccountId = idpAccountIdentifier
            };
        }

        public async Task<IOidcCredentials?> RefreshToken(string refreshToken, CancellationToken cancellationToken, IOidcCredentials? oldCredentials = null)
        {
            if (MsalClient == null)
            {
                return null;
            }

            // A null or blank id falls back to the first cached account. Unlike Authenticate,
            // exceptions from the silent call are not caught here.
            var account = await GetMsalAccount(oldCredentials?.IdpAccountId);
            var refreshResult = await MsalClient
                .AcquireTokenSilent(Profile.Scope.Split(' '), account)
                .ExecuteAsync(cancellationToken);

            var jwtHandler = new JwtSecurityTokenHandler();
            // When the ID token is near expiry, sign in interactively if there are no old
            // credentials or their identity server access token has under 5 minutes left;
            // otherwise return the old credentials unchanged.
            if (jwtHandler.ReadJwtToken(refreshResult.IdToken).ValidTo - DateTimeOffset.UtcNow < TimeSpan.FromSeconds(30))
            {
                // For example, an old access token with 4 minutes left leads to interactive
                // sign-in, while one with 10 minutes left means the old credentials are returned.
                if (oldCredentials == null || jwtHandler.ReadJwtToken(oldCredentials.AccessToken).ValidTo - DateTimeOffset.UtcNow < TimeSpan.FromMinutes(5))
                {
                    refreshResult = await AcquireTokenInteractive(cancellationToken);
                }
                else
                {
                    _logger.LogDebug($@"{nameof(RefreshToken)} Entra ID token has expired, but Keycloak access token is still valid.");
                    return oldCredentials;
                }

            }
            // Reached with null only when AcquireTokenInteractive returned null.
            if (refreshResult == null)
            {
                var msg = $@"{nameof(EntraOidcService)} {nameof(AuthenticateWithMsalClient)} Authentication failed. Refresh result is null";
                throw new AuthenticationException(AuthenticationError.Unknown, msg);
            }

            var exchanger = new EntraTokenExchanger(Profile, _webClient);
            var kcTokenSet = await exchanger.ExchangeEntraTokenForKeycloakTokenAsync(refreshResult.IdToken, cancellationToken);

            string? msalId = null;

            // The account id is taken from the new result, so it is set after both silent and
            // interactive refreshes.
            if (refreshResult.Account?.HomeAccountId?.Identifier is string identifier)
            {
                msalId = identifier;
            }

            return new OidcCredentials
            {
                IdentityToken = kcTokenSet.KcIdToken,
                AccessToken = kcTokenSet.KcAccessToken,
                RefreshToken = kcTokenSet.KcRefreshToken,
                AccessTokenExpiration = kcTokenSet.ExpiresAt,
                IdpIdToken = refreshResult?.IdToken ?? string.Empty,
                IdpAccessToken = refreshResult?.AccessToken ?? string.Empty,
                IdpAccountId = msalId
            };
        }

        /// <summary>
        /// Signs in with the stored username as the login hint and asks MSAL not to force a prompt.
        /// The parent activity or window is resolved at the moment of the call.
        /// </summary>
        private async Task<AuthenticationResult?> AcquireTokenInteractive(CancellationToken cancellationToken)
        {
            if (MsalClient == null)
            {
                return null;
            }

            return await MsalClient.AcquireTokenInteractive(Profile.Scope.Split(' '))
                .WithPrompt(Prompt.NoPrompt)
                .WithLoginHint(_loginMode.Username)
                .WithParentActivityOrWindow(ParentActivityOrWindowFunc())
                .ExecuteAsync(cancellationToken)
                .ConfigureAwait(IS_SAME_THREAD);
        }

        /// <summary>
        /// A non-blank id looks up that specific account. Otherwise the first account returned by
        /// MSAL is used, and the result is null if there is none.
        /// </summary>
        private async Task<IAccount?> GetMsalAccount(string? IdpAccountId = null)
        {
            if (MsalClient == null)
            {
                return null;
            }

            IAccount? account;

            if (!string.IsNullOrWhiteSpace(IdpAccountId))
            {
                account = await MsalClient.GetAccountAsync(IdpAccountId);
            }
            else
            {
                account = (await MsalClient.GetAccountsAsync())?.FirstOrDefault();
            }

            return account;
        }


        /// <summary>
        /// Retries a silent token request with the claims challenge attached. Exceptions from MSAL
        /// propagate to the caller.
        /// </summary>
        public async Task<ClaimsResult> CheckClaimsChallenge(IEnumerable<string> scopes, string accountId, string claimsChallenge, CancellationToken cancellationToken)
        {
            if (MsalClient == null)
            {
                return new ClaimsResult { HasCheckedClaims = false };
            }

            var account = await GetMsalAccount(accountId);
            var result = await MsalClient.AcquireTokenSilent(scopes, account)
                .WithClaims(claimsChallenge)
                .ExecuteAsync(cancellationToken);
            return new ClaimsResult
            {
                IdpIdToken = result.IdToken,
                IdpAccessToken = result.AccessToken,
                HasCheckedClaims = true
            };
        }

        public async Task Reset()
        {
            // The field is read instead of the property, so Reset never creates an MSAL client.
            // Only the first cached account is removed.
            if (_msalClient == null)
            {
                return;
            }

            var account = await GetMsalAccount();

            if (account != null)
            {
                _logger.LogInformation($"AUTH removing tokens for current MSAL client account.");
                await _msalClient.RemoveAsync(account);
            }

            return;
        }

        public async Task<bool> Logout(string identityToken, CancellationToken cancellationToken, IOidcCredentials? credentials)
        {
            _logger.LogInformation(nameof(Logout));

            if (MsalClient != null)
            {
                // A null or blank IdpAccountId falls back to the first cached account. The method
                // returns true even when no client exists.
                var account = await GetMsalAccount(credentials?.IdpAccountId);
                await MsalClient.RemoveAsync(account);
            }

            return true;
        }

        private IPublicClientApplication CreateMsalClient(LoginMode loginMode)
        {
            // Both the tenant id and the app id must be non-blank, because they form the authority
            // and the client id.
            if (loginMode == null || string.IsNullOrWhiteSpace(loginMode.TenantId) || string.IsNullOrWhiteSpace(loginMode.AppId))
            {
                throw new Exception($@"AUTH {nameof(EntraOidcService)} unable to create MSAL client using LoginMode={loginMode}");
            }

            var clientId = loginMode.AppId;
            var tenantId = loginMode.TenantId;

#pragma warning disable CA1416 // Validate platform compatibility
            // The authority is the Azure public cloud for the tenant, and the redirect URI comes
            // from the profile's IdpRedirectUrl.
            var builder = PublicClientApplicationBuilder.Create(clientId)
                .WithAuthority(AzureCloudInstance.AzurePublic, tenantId)
                .WithClientId(clientId)
                .WithRedirectUri(Profile.IdpRedirectUrl)
                .WithParentActivityOrWindow(_parentActivityOrWindowFunc);
#pragma warning restore CA1416 // Validate platform compatibility

            // Handle conditional access policies which requires device to be compliant
            builder.WithClientCapabilities(new[] { "cp1" });

            return builder.Build();
        }

        /// <summary>
        /// Asks the platform-specific parent provider each time it is invoked.
        /// </summary>
        private object? ParentActivityOrWindowFunc() => _webBrowserParent.GetParentActivityOrWindowFunction();
    }
}
