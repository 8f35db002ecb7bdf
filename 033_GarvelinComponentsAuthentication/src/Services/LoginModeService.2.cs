/*
 * Decides whether login goes straight to the identity provider or uses standard login. It combines
 * a server-side feature flag, the user's choice recorded by SelectLoginMode, and the mode kept in
 * ILoginModeStorage. The flag comes from a login routing endpoint at most once until
 * CheckServerSideSsoFeatureFlag resets it, and it lives in static state shared by all instances,
 * which OidcServiceFactory also reads. When the user picks direct login without a matching stored
 * mode, the tenant id and app id are looked up by username. GetLoginMode lets one caller through
 * at a time and writes back any mode it judges valid.
 */
using System;
using System.Runtime;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

using Garvelin.Components.Authentication.Models;
using Garvelin.Components.Common;
using Garvelin.Components.Common.Extensions;
using Garvelin.Components.Network;

namespace Garvelin.Components.Authentication.Services
{
    public class LoginModeService : ILoginModeService
    {
        private readonly ILoginModeStorage _loginModeStorage;
        private readonly IObbetixWebClient _webClient;
        private readonly IOAuthServiceProfileManager _serviceProfileManager;
        private readonly ITalnotixLogManager _logger;
        private IOAuthServiceProfile _profile;
        private string _authorityUrl;
        private string _configName;
        /// <summary>
        /// Static, so one fetch serves every instance. It is set before the request goes out, so a
        /// failed fetch is not retried until CheckServerSideSsoFeatureFlag clears it.
        /// </summary>
        private static bool _serverSideFeatureFlagRequested;
        public event EventHandler DirectSsoFeatureFlagChanged;
        /// <summary>
        /// Lets only one GetLoginMode run at a time on this instance.
        /// </summary>
        private readonly SemaphoreSlim _semaphore = new SemaphoreSlim(1, 1);

        /// <summary>
        /// Set only by SelectLoginMode and compared case-insensitively with the stored username.
        /// </summary>
        public string LoginUsername { get; private set; } = string.Empty;

        public LoginModeService(ILoginModeStorage loginModeStorage, IObbetixWebClient webClient, IOAuthServiceProfileManager serviceProfileManager, ITalnotixLogManager logger)
        {
            _loginModeStorage = loginModeStorage;
            _webClient = webClient;
            _serviceProfileManager = serviceProfileManager;
            _logger = logger;
        }

        /// <summary>
        /// Static and publicly settable. Its existing value is the fallback whenever the server
        /// flag cannot be fetched, and OidcServiceFactory reads it to choose the SSO builder.
        /// </summary>
        public static bool IsDirectIdentityProviderLoginAllowed { get; set; }

        /// <summary>
        /// Any value other than Entra or Keycloak makes GetLoginMode fall back to the stored mode.
        /// </summary>
        public LoginModeChoice LoginModeChoice { get; private set; }

        /// <summary>
        /// Only records the choice; nothing is fetched or stored until GetLoginMode runs.
        /// </summary>
        public void SelectLoginMode(LoginModeChoice loginModeChoice, string username)
        {
            LoginModeChoice = loginModeChoice;
            LoginUsername = username;
        }

        public async Task<LoginMode> GetLoginMode(CancellationToken cancellationToken)
        {
            // To protect static variables, make sure our asynchronous code is only executed one instance at a time
            await _semaphore.WaitAsync(cancellationToken);
            try
            {
                // Definitive list of ingredients
                //      Server Side feature flag (cached to save repeated calls)
                //      Selected Login Mode (entra or default)
                //      Stored Login Mode  (only has value after a successful login)

                if (!_serverSideFeatureFlagRequested)
                {
                    // The old value is kept so that DirectSsoFeatureFlagChanged fires only when
                    // the fetched flag actually differs.
                    bool currentSsoFeatureFlag = IsDirectIdentityProviderLoginAllowed;
                    IsDirectIdentityProviderLoginAllowed = await GetServerSideFeatureFlag(cancellationToken, currentSsoFeatureFlag);
                    if (currentSsoFeatureFlag != IsDirectIdentityProviderLoginAllowed)
                    {
                        DirectSsoFeatureFlagChanged?.Invoke(this, EventArgs.Empty);
                    }
                }

                LoginMode loginMode;
                if (IsDirectIdentityProviderLoginAllowed)
                {
                    if (LoginModeChoice == LoginModeChoice.Entra)
                    {
                        // SSO feature flag is on and user has chosen Entra, so configure for SSO
                        loginMode = await _loginModeStorage.GetLoginMode(cancellationToken);

                        // Reuse the stored login mode if it's the same user
                        if (loginMode.HasValue && !string.IsNullOrWhiteSpace(loginMode.TenantId) && !string.IsNullOrWhiteSpace(loginMode.AppId)
                            && string.Equals(loginMode.Username, LoginUsername, StringComparison.OrdinalIgnoreCase))
                        {
                            // The same user apart from letter case keeps the stored ids but takes
                            // the typed username; for example, stored "USER1" with typed "user1"
                            // keeps both ids and becomes "user1".
                            loginMode.Username = LoginUsername;
                        }
                        else
                        {
                            // Otherwise the routing endpoint is asked. A failed lookup or a blank
                            // username gives a mode with null ids, which IsLoginModeValid rejects
                            // once the flags below are set, so it is returned but not stored.
                            loginMode = await LookupLoginMode(LoginUsername, cancellationToken);
                        }

                        // Forced on whatever the source, so every mode from this branch targets
                        // the identity provider.
                        loginMode.HasValue = true;
                        loginMode.DirectToIdentityProvider = true;
                    }
                    else if (LoginModeChoice == LoginModeChoice.Keycloak)
                    {
                        // SSO feature flag is on and user has chosen standard login, so configure for standard login
                        loginMode = new LoginMode {HasValue = true};
                    }
                    else
                    {
                        // SSO feature flag is on and user has not yet chosen a login, so detect from stored versions
                        loginMode = await _loginModeStorage.GetLoginMode(cancellationToken);

                        // A missing or unset stored mode is replaced by a blank one with HasValue
                        // false. This drops any username read from storage, and IsLoginModeValid
                        // rejects the blank mode, so nothing is written back.
                        if (loginMode == null || !loginMode.HasValue)
                        {
                            loginMode = new LoginMode {HasValue = false};
                        }
                    }
                }
                else
                {
                    // SSO feature flag is off, so configure for standard login (ignoring LoginModeChoice)
                    loginMode = new LoginMode {HasValue = true};
                }

                // A standard-login mode (HasValue true, direct false) always passes. Storing it
                // overwrites the stored ids with empty strings and, because its Username is null,
                // also stores an empty username.
                if (IsLoginModeValid(loginMode))
                {
                    // PutLoginMode returns false when the mode equals its cache, and that result
                    // does not change what is returned here.
                    await _loginModeStorage.PutLoginMode(loginMode, cancellationToken);
                }
                else
                {
                    // The invalid mode is still returned to the caller.
                    _logger.LogError<LoginModeService>($"AUTH Login Mode is not valid, so not storing it. login mode ={loginMode}", categories: nameof(GetLoginMode));
                }

                return loginMode;
            }
            finally
            {

                // Release the semaphore so the next caller isn't blocked
                _semaphore.Release();
            }
        }

        /// <summary>
        /// Clears the static fetch marker and records the config name and authority, so the next
        /// GetLoginMode fetches the flag again from that authority. A null or blank authority is
        /// later resolved from the config name. The event fires here even if the flag did not
        /// change, on top of any raise inside GetLoginMode.
        /// </summary>
        public async Task CheckServerSideSsoFeatureFlag(string configName, string authorityUrl)
        {
            _configName = configName;
            _serverSideFeatureFlagRequested = false;
            _authorityUrl = authorityUrl;
            await GetLoginMode(CancellationToken.None);
            DirectSsoFeatureFlagChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// The 20-second limit covers only the authority lookup; the flag check that follows runs
        /// with CancellationToken.None.
        /// </summary>
        public async Task CheckServerSideSsoFeatureFlagForCustomConfig(string configName, string liveServicesServerUrl)
        {
            var cancellationToken = new CancellationTokenSource(TimeSpan.FromSeconds(20)); 
            var authorityUrl = await _serviceProfileManager.GetRemoteAuthUrlFromLiveServicesUrl(liveServicesServerUrl, cancellationToken.Token);
            await CheckServerSideSsoFeatureFlag(configName, authorityUrl);
        }


        private async Task<bool> GetServerSideFeatureFlag(CancellationToken cancellationToken, bool currentSsoFeatureFlag)
        {
            // Marked first, so an attempt that fails or finds no authority still counts as done.
            _serverSideFeatureFlagRequested = true;
            try
            {
                string authorityUrl = await GetAuthorityUrl(cancellationToken);

                // A blank authority keeps the current flag and sends no request.
                if (!string.IsNullOrWhiteSpace(authorityUrl))
                {
                    // The runtime's OS description is sent as the os query parameter.
                    var request = CreateFeatureFlagRequest(authorityUrl, System.Runtime.InteropServices.RuntimeInformation.OSDescription);
                    var response = await _webClient.Send(request, cancellationToken);

                    var jsonSerializerOptions = new JsonSerializerOptions {PropertyNameCaseInsensitive = true};
                    // The body must be a bare JSON true or false. Anything else, including an
                    // error response body, throws and lands in the catch, which keeps the current
                    // flag.
                    var featureFlag = JsonSerializer.Deserialize<bool>(response.Content, jsonSerializerOptions);
                    Console.WriteLine($"Direct SSO feature flag from server side is {featureFlag}");
                    return featureFlag;
                }

                return currentSsoFeatureFlag; // It didn't change
            }
            catch (Exception e)
            {
                // override default client side highlevel control... we don't know if there is SSO or not
                Console.WriteLine("FAILED to get direct SSO feature flag from server side error " + e.Message);
                _logger.LogException($"{nameof(GetServerSideFeatureFlag)} failed {e.Message}, so using default client side value {IsDirectIdentityProviderLoginAllowed}", e);
                // Any failure, including a cancelled token, keeps the previous value.
                return currentSsoFeatureFlag; // It didn't change
            }
        }

        private async Task<LoginMode> LookupLoginMode(string username, CancellationToken cancellationToken)
        {
            // A blank username skips the lookup and returns a set mode with null ids.
            if (string.IsNullOrWhiteSpace(username))
            {
                return new LoginMode {HasValue = true};
            }

            LoginMode loginMode;
            try
            {
                string authorityUrl = await GetAuthorityUrl(cancellationToken);
                var request = CreateLoginRouteRequest(username, authorityUrl);
                var response = await _webClient.Send(request, cancellationToken);
                var jsonSerializerOptions = new JsonSerializerOptions {PropertyNameCaseInsensitive = true};
                // Binds through LoginMode's parameterless constructor and its
                // isLinkedToIdentityProvider mapping, and HasValue is forced true whatever the
                // body says. A JSON null body makes this assignment throw, which falls into the
                // catch.
                loginMode = JsonSerializer.Deserialize<LoginMode>(response.Content, jsonSerializerOptions);
                loginMode.HasValue = true;
            }
            catch (Exception e)
            {
                // The fallback has HasValue false and null ids; the Entra branch of GetLoginMode
                // then sets HasValue and direct login to true.
                loginMode = new LoginMode();
                _logger.LogException($"{nameof(LookupLoginMode)} failed {e.Message}, so using {loginMode}", e);
            }

            // The username passed in replaces any username in the response, and it also does so on
            // the fallback path.
            loginMode.Username = username;
            return loginMode;
        }


        private async Task<string> GetAuthorityUrl(CancellationToken cancellationToken)
        {
            // Resolved once from the named config and then cached; CheckServerSideSsoFeatureFlag
            // can replace it, and a blank result is requested again on the next call.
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

        private IObbetixHttpWebRequest CreateFeatureFlagRequest(string authorityUrl, string osDescription)
        {
            string domain = GetDomain(authorityUrl);
            string url = "https://" + domain + "/api/v1/loginrouting/featureflag?os=" + osDescription;
            var request = _webClient.CreateRequest(url);
            request.Method = "GET";
            return request;
        }

        private IObbetixHttpWebRequest CreateLoginRouteRequest(string username, string authorityUrl)
        {
            string domain = GetDomain(authorityUrl);
            // The username is escaped, so user+1@host becomes user%2B1%40host.
            string url = "https://" + domain + "/api/v1/loginrouting/loginroute?username=" + Uri.EscapeDataString(username);
            var request = _webClient.CreateRequest(url);
            request.Method = "GET";
            return request;
        }

        /// <summary>
        /// Takes index 2 after splitting on '/' and replaces every "keycloak" with
        /// "keycloak-wrapper", the same rule EntraTokenExchanger uses. Input with fewer than three
        /// parts, such as keycloak.host/realms, throws.
        /// </summary>
        private static string GetDomain(string authorityUrl)
        {
            var split = authorityUrl.Split('/');
            if (split.Length < 3)
            {
                throw new Exception("LoginModeService unable to extract domain from " + authorityUrl);
            }

            var domain = split[2];
            domain = domain.Replace("keycloak", "keycloak-wrapper");
            return domain;
        }

        /// <summary>
        /// A mode is valid when it is set and, if it is direct, both ids are non-blank. For
        /// example, HasValue true with direct true and an empty TenantId is invalid, while HasValue
        /// true with direct false is valid whatever the ids are.
        /// </summary>
        private bool IsLoginModeValid(LoginMode loginMode)
        {
            if (loginMode == null)
            {
                return false;
            }

            // HasValue check is there to prompt things to check again on the next login if the login choice was not known yet
            var valid = loginMode.HasValue && 
                        (!loginMode.DirectToIdentityProvider || (!string.IsNullOrWhiteSpace(loginMode.TenantId) && !string.IsNullOrWhiteSpace(loginMode.AppId)));
            
            return valid;
        }
    }
}
