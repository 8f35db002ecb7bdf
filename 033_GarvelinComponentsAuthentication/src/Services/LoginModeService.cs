/*
 * Decides, per user, whether sign-in goes directly to Entra or through Keycloak, and yields that
 * decision as a LoginMode. SelectLoginMode records the choice and username, and UpdateAuthority or
 * UpdateAuthorityForCustomConfig sets the authority URL; with none set, the URL is fetched from
 * the config name on first need. GetLoginMode runs under a one-slot semaphore. For an Entra choice
 * it reuses the stored mode if it matches the username, otherwise it calls the login route
 * endpoint on the wrapper host. The result is returned without being written to storage.
 * ResetLoginMode clears the choice, the authority and the stored mode.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Text.Json;
using Garvelin.Components.Authentication.Models;
using Garvelin.Components.Common;
using Garvelin.Components.Common.Extensions;
using Garvelin.Components.Network;

namespace Garvelin.Components.Authentication.Services
{
    public class LoginModeService : ILoginModeService
    {
        /// <summary>
        /// A login route Status equal to this value means direct Entra sign-in; any other status
        /// means Keycloak.
        /// </summary>
        private const int EntraLoginRouteStatus = 104;

        private readonly ILoginModeStorage _loginModeStorage;
        private readonly IObbetixWebClient _webClient;
        private readonly IOAuthServiceProfileManager _serviceProfileManager;
        private readonly ITalnotixLogManager _logger;

        /// <summary>
        /// One slot, so concurrent GetLoginMode calls run one at a time and storage reads and
        /// lookups don't interleave.
        /// </summary>
        private readonly SemaphoreSlim _semaphore = new SemaphoreSlim(1, 1);
        private IOAuthServiceProfile _profile;
        private string _authorityUrl;
        private string _configName;
        public string LoginUsername { get; private set; } = string.Empty;

        public LoginModeService(ILoginModeStorage loginModeStorage, IObbetixWebClient webClient,
            IOAuthServiceProfileManager serviceProfileManager, ITalnotixLogManager logger)
        {
            _loginModeStorage = loginModeStorage;
            _webClient = webClient;
            _serviceProfileManager = serviceProfileManager;
            _logger = logger;
        }

        /// <summary>
        /// Shared by every instance. The login route decides who goes straight to Entra; setting
        /// this false sends every sign-in through Keycloak.
        /// </summary>
        public static bool IsDirectIdentityProviderLoginAllowed { get; set; } = true;

        public LoginModeChoice LoginModeChoice { get; private set; }

        public void SelectLoginMode(LoginModeChoice loginModeChoice, string username)
        {
            LoginModeChoice = loginModeChoice;
            LoginUsername = username;
        }

        /// <summary>
        /// Entra uses the stored mode only if it has both ids and was looked up for the same
        /// username, otherwise it looks the user up.
        /// Keycloak returns a mode that is not direct. None returns the stored mode, or HasValue
        /// false. Never returns null.
        /// </summary>
        public async Task<LoginMode> GetLoginMode(CancellationToken cancellationToken)
        {
            // If the token is cancelled while waiting, this throws before the try, so Release runs
            // only after a successful wait.
            await _semaphore.WaitAsync(cancellationToken);
            try
            {
                LoginMode loginMode;

                if (LoginModeChoice == LoginModeChoice.Entra)
                {
                    loginMode = await _loginModeStorage.GetLoginMode(cancellationToken);
                    // Reuse needs both ids and a case-insensitive username match; for example, a
                    // stored USER1 with LoginUsername user1 is reused and restamped as user1.
                    if(loginMode != null && loginMode.HasValue && !string.IsNullOrWhiteSpace(loginMode.TenantId) && !string.IsNullOrWhiteSpace(loginMode.AppId)
                        && string.Equals(loginMode.Username, LoginUsername, StringComparison.OrdinalIgnoreCase))
                    {
                        loginMode.Username = LoginUsername;
                    }
                    else
                    {
                        loginMode = await LookupLoginMode(LoginUsername, cancellationToken);
                    }
                    // Forced true even when the lookup failed and returned HasValue false, so a
                    // failed Entra lookup reaches callers as a valued, non-direct mode.
                    loginMode.HasValue = true;
                }
                else if (LoginModeChoice == LoginModeChoice.Keycloak)
                {
                    // Keycloak needs no lookup: the mode is not direct, has no ids, and has
                    // Username null.
                    loginMode = new LoginMode() { HasValue = true };
                }
                else
                {
                    // No choice has been made, so this returns whatever storage holds, or an empty
                    // mode when storage has nothing usable.
                    loginMode = await _loginModeStorage.GetLoginMode(cancellationToken);

                    if (loginMode == null || !loginMode.HasValue)
                    {
                        loginMode = new LoginMode() { HasValue = false };
                    }
                }

                return loginMode;
            }
            finally
            {
                _semaphore.Release();
            }
        }

        public async Task ResetLoginMode(CancellationToken cancellationToken)
        {
            // Clearing the URL makes the next lookup fetch it again from the config name, which is
            // kept.
            _profile = null;
            _authorityUrl = null;
            SelectLoginMode(LoginModeChoice.None, string.Empty);
            // Uses CancellationToken.None so deleting the stored mode is not cut short by
            // cancellation.
            await _loginModeStorage.DeleteLoginMode(CancellationToken.None);
        }

        /// <summary>
        /// Only stores both values; nothing is fetched or checked here.
        /// </summary>
        public async Task UpdateAuthority(string configName, string authorityUrl)
        {
            _configName = configName;
            _authorityUrl = authorityUrl; 
        }

        public async Task UpdateAuthorityForCustomConfig(string configName, string liveServicesServerUrl)
        {
            // The remote URL request gets its own 20-second limit, independent of any caller
            // token.
            var timeout = TimeSpan.FromSeconds(20);
            CancellationTokenSource cancellationTokenSource = new(timeout);
            string remoteAuthUrl = await _serviceProfileManager.GetRemoteAuthUrlFromLiveServicesUrl(liveServicesServerUrl, cancellationTokenSource.Token);
            await UpdateAuthority(configName, remoteAuthUrl); 
        }

        private async Task<LoginMode> LookupLoginMode(string username, CancellationToken cancellationToken)
        {
            // Blank usernames skip the network and return a valued non-direct mode; this early
            // return leaves Username null.
            if (string.IsNullOrWhiteSpace(username))
            {
                return new LoginMode() { HasValue = true };
            }

            LoginMode loginMode;

            try
            {
                string authorityUrl = await GetAuthorityUrl(cancellationToken);

                _logger.LogInformation("AUTH LookupLoginMode for " + username + " using " + authorityUrl);

                var request = CreateLoginRouteRequest(username, authorityUrl, RuntimeInformation.OSDescription);
                var response = await _webClient.Send(request, cancellationToken);

                loginMode = new LoginMode() { HasValue = true };
                if (response.IsSuccessStatusCode)
                {
                    var options = new JsonSerializerOptions { PropertyNameCaseInsensitive = true };
                    var model = JsonSerializer.Deserialize<LoginRouteV2>(response.Content, options);

                    // Ids are copied whatever the status, so a non-direct mode may still carry
                    // them; a reply without entraId throws here and lands in the catch.
                    loginMode.DirectToIdentityProvider = (model.Status == EntraLoginRouteStatus);
                    loginMode.TenantId = model.EntraId.TenantId;
                    loginMode.AppId = model.EntraId.AppId;
                }
                else
                {
                    // An HTTP failure still gives a usable non-direct mode, unlike an exception.
                    loginMode = new LoginMode() { HasValue = true };
                    _logger.LogError($"{nameof(LookupLoginMode)} failed with HTTP status: {response.StatusCode}, so using {loginMode}");
                }
            }
            catch (Exception ex)
            {
                // Any exception, including cancellation, a failed authority fetch or bad JSON,
                // yields HasValue false instead of propagating.
                loginMode = new LoginMode() { HasValue = false };
                _logger.LogException($"{nameof(LookupLoginMode)} failed {ex.Message}, so using {loginMode}", ex);
            }

            loginMode.Username = username;  // the username used to get this value.

            return loginMode;
        }

        private async Task<string> GetAuthorityUrl(CancellationToken cancellationToken)
        {
            // Fetched once from the config name and cached until ResetLoginMode clears it or
            // UpdateAuthority replaces it.
            if (string.IsNullOrWhiteSpace(_authorityUrl))
            {
                _authorityUrl = await _serviceProfileManager.GetRemoteAuthUrlFromConfig(_configName, cancellationToken);
            }
            return _authorityUrl;
        }

        public string GetStoredUsername()
        {
            return _loginModeStorage.GetStoredUsername();
        }

        IObbetixHttpWebRequest CreateLoginRouteRequest(string username, string authorityUrl, string osDescription)
        {
            // Case-insensitive substring checks, tried in the order android, ios, windows;
            // anything else is sent as unknown.
            string clientOs = osDescription switch {
                string os when os.IndexOf("android", StringComparison.OrdinalIgnoreCase) >= 0 => "android",
                string os when os.IndexOf("ios", StringComparison.OrdinalIgnoreCase) >= 0 => "ios",
                string os when os.IndexOf("windows", StringComparison.OrdinalIgnoreCase) >= 0 => "windows",
                _ => "unknown"
            };

            var domain = GetDomain(authorityUrl);
            // The username is escaped, for example a+b@c becomes a%2Bb%40c, so it cannot break the
            // query string.
            var url = "https://" + domain + "/api/v2/loginrouting/loginroute?username=" + Uri.EscapeDataString(username) + "&clientOs=" + clientOs;
            IObbetixHttpWebRequest request = _webClient.CreateRequest(url);
            request.Method = "GET";
            return request;
        }

        private static string GetDomain(string authorityUrl)
        {
            if (authorityUrl == null) { throw new Exception($"{nameof(LoginModeService)} authorityUrl is null"); }
            var parts = authorityUrl.Split('/');

            if (parts.Length < 3)
            {
               throw new Exception($"{nameof(LoginModeService)} unable to extract domain from {authorityUrl}");
            }

            var domain = parts[2];
            domain = domain.Replace("keycloak", "keycloak-wrapper");
            return domain;
        }
    }
}
