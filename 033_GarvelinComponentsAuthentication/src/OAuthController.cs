using Garvelin.Components.Authentication.Models;
using Garvelin.Components.Common;
using Garvelin.Components.Common.Extensions;
using Garvelin.Components.Common.Services;

using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Garvelin.Components.Authentication
{
    /// <summary>
    /// OAuth controller
    /// </summary>
    public class OAuthController : IOAuthController
    {
        #region Constants
        /// <summary>
        /// The invalid refresh token
        /// </summary>
        private const string REFRESH_TOKEN_INVALID_ERROR_CODE = "invalid_grant";
        #endregion

        #region Private constants
        /// <summary>
        /// Semaphore to prevent multiple authentication requests from executing
        /// concurrently, which can cause the login EditText to disappear
        /// </summary>
        private readonly SemaphoreSlim _getCredentialsSemaphore;
        #endregion
        #region Private members
        /// <summary>
        /// OIDC service factory
        /// </summary>
        private readonly IOidcServiceFactory _serviceFactory;

        /// <summary>
        /// Service profile manager
        /// </summary>
        private readonly IOAuthServiceProfileManager _serviceProfileManager;

        /// <summary>
        /// Resolved credentials storage
        /// </summary>
        private readonly IOidcCredentialsStorage _storage;

        /// <summary>
        /// Logger service
        /// </summary>
        private readonly ITalnotixLogManager _logger;

        /// <summary>
        /// Task Launcher service
        /// </summary>
        private readonly ITaskLauncherService _taskLauncherService;

        /// <summary>
        /// Login mode
        /// </summary>
        private readonly ILoginModeStorage _loginModeStorage;

        /// <summary>
        /// OAuth service profile
        /// </summary>
        private IOAuthServiceProfile _serviceProfile;

        /// <summary>
        /// Authentication disabled signaling
        /// </summary>
        private bool _isDisabled = false;

        /// <summary>
        /// Selected login mode
        /// </summary>
        private Services.ILoginModeService _loginModeService;

        /// <summary>
        /// Current Service
        /// </summary>
        private IOpenIDConnectIdentityService _service;
        #endregion

        #region Public properties
        /// <summary>
        /// Gets or sets the user cancelled authentication handler function. Function
        /// can be used to show something useful to the user.
        /// </summary>
        public Func<Task> OnUserCancelled { get; set; }
        #endregion

        #region Constructors
        /// <summary>
        /// Creates a new OAuthController service instance.
        /// </summary>
        /// <param name="serviceFactory">The OIDC service factory service.</param>
        /// <param name="serviceProfileManager">The OIDC service profile manager service.</param>
        /// <param name="storage">The resolved credentials storage service.</param>
        /// <param name="logger">Logger service.</param>
        /// <param name="taskLauncherService">Task Launcher service.</param>
        public OAuthController(
            IOidcServiceFactory serviceFactory,
            IOAuthServiceProfileManager serviceProfileManager,
            IOidcCredentialsStorage storage,
            ITalnotixLogManager logger,
            ITaskLauncherService taskLauncherService,
            ILoginModeStorage loginModeStorage,
            Services.ILoginModeService loginModeService
            )
        {
            _serviceFactory = serviceFactory;
            _serviceProfileManager = serviceProfileManager;
            _storage = storage;
            _logger = logger;
            _taskLauncherService = taskLauncherService;
            _loginModeStorage = loginModeStorage;
            _loginModeService = loginModeService;
            // set up semaphore
            _getCredentialsSemaphore = new SemaphoreSlim(1, 1);
            // Register profile change event
            _serviceProfileManager.ProfileChanged += ServiceProfileManager_ProfileChanged;
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Gets the token credentials.
        /// </summary>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>Task (null when user cancels authentication)</returns>
        public Task<IOAuthCredentials> GetOAuthCredentials(CancellationToken cancellationToken)
        {
            return _isDisabled ? Task.FromResult<IOAuthCredentials>(null) : GetOAuthCredentials(cancellationToken, false);
        }

        /// <summary>
        /// Gets the token credentials.
        /// </summary>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>Task (null when user cancels authentication)</returns>
        /// <param name="force">If set to <c>true</c> force.</param>
        public async Task<IOAuthCredentials> GetOAuthCredentials(CancellationToken cancellationToken, bool force)
        {
            if (_isDisabled)
                return null; // shutting down

            // Waiting happens before the try so that a cancelled wait never reaches the finally
            // and never releases a slot it did not take.
            await _getCredentialsSemaphore.WaitAsync(cancellationToken);
            try
            {
                // Checked again after the wait because another caller may have set the disabled
                // flag while this one was queued.
                if(_isDisabled)
                    return null; // shutting down

                // Resolve stored OIDC credentials
                IOidcCredentials credentials = await GetOidcCredentials(cancellationToken);

                // Refresh credentials (in any)
                credentials = await RefreshOidcCredentials(credentials, cancellationToken, force);
                // If credentials cannot be refreshed (typically because no credentials are available or refresh token is expired)
                // we need to re-authenticate
                if (credentials == null)
                {
                    // A cancelled login elsewhere may have disabled the controller during the
                    // refresh; stop before opening a new login.
                    if (_isDisabled)
                        return null; // shutting down

                    _logger.LogDebug(this, "OAuthController.GetOAuthCredentials credentials cannot be refreshed, start authentication process",
                        null, nameof(GetOAuthCredentials));
                    // Authenticate
                    credentials = await GetOidcCredentials(cancellationToken);
                }

                // Return the credentials
                return new OAuthCredentials
                         {
                             AccessToken = credentials?.AccessToken,
                             AccessTokenLifespan = credentials != null ? credentials.AccessTokenExpiration - DateTime.UtcNow: TimeSpan.Zero,
                             Username = credentials?.GetOidcClaim("preferred_username"),
                             Email = credentials?.GetOidcClaim("email")
                         };
            }
            catch (AuthenticationException aex)
            {
                _logger.LogError(this, "OAuthController.GetOAuthCredentials authentication failed: " + aex.Message,
                    null, nameof(GetOAuthCredentials));
                // Rethrown as is so the caller keeps the specific error kind, such as a cancelled
                // login.
                throw;
            }
            catch (Exception ex)
            {
                _logger.LogError(this, "OAuthController.GetOAuthCredentials unexpected error: " + ex.Message,
                    null, nameof(GetOAuthCredentials));
                // Every other failure is wrapped so callers only need to handle
                // AuthenticationException.
                throw AuthenticationException.UnknownError(null, ex);
            }
            finally
            {
                _getCredentialsSemaphore.Release();
            }
        }

        /// <summary>
        /// Resets the OAuth credentials.
        /// </summary>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>Task (True on success)</returns>
        public async Task<bool> ResetOAuthCredentials(CancellationToken cancellationToken)
        {
            // Does not take the credentials semaphore, so it can run while a get or refresh is in
            // progress.
            _logger.LogDebug(this, "ResetOAuthCredentials", null, 
                nameof(ResetOAuthCredentials));
            if (_isDisabled)
                return false; // shutting down

            bool succeeded = false;
            try
            {
                // Check for existing credentials
                IOidcCredentials credentials = await _storage.GetCredentials(cancellationToken);
                // The login mode is read before the credentials are checked, so it is fetched even
                // when there is nothing to reset.
                LoginMode loginMode = await _loginModeService.GetLoginMode(cancellationToken);
                if (credentials != null)
                {
                    _logger.LogDebug(this, "OAuthController.ResetOAuthCredentials calling CreateService", 
                        null, nameof(ResetOAuthCredentials));
                    // Create OIDC service with appropriate login mode
                    IOpenIDConnectIdentityService service = CreateService(loginMode);
                    // Remove saved credentials
                    await _storage.DeleteCredentials(cancellationToken);
                    // Logout from service
                    
                    _logger.LogDebug(this, "AUTH ResetOAuthCredentials calling service.Logout ", 
                        null, nameof(ResetOAuthCredentials));

                    // If we get an exception on logout, we still cannot continue
                    succeeded = await service.Logout(credentials.IdentityToken, cancellationToken, credentials);
                    _logger.LogDebug(this, "OAuthController.ResetOAuthCredentials Credentials reset successful", 
                        null, nameof(ResetOAuthCredentials));
                }
                else
                {
                    // Nothing to reset
                    succeeded = true;
                }
            }
            catch (InvalidOperationException ieex)
            {
                // handle specific inner exceptions
                if (ieex.InnerException is TimeoutException)
                    _logger.LogError(this, "OAuthController.ResetOAuthCredentials unable to access IDP service - timed out.", null,
                        nameof(ResetOAuthCredentials));
                else if (ieex.InnerException is TaskCanceledException)
                    _logger.LogError(this, "OAuthController.ResetOAuthCredentials unable to access IDP service - task canceled.", null,
                        nameof(ResetOAuthCredentials));
                else if (ieex.InnerException is OperationCanceledException)
                    _logger.LogError(this, "OAuthController.ResetOAuthCredentials unable to access IDP service - operation canceled.", null,
                        nameof(ResetOAuthCredentials));
                else if (ieex.InnerException is System.Net.Http.HttpRequestException)
                    _logger.LogError(this, "OAuthController.ResetOAuthCredentials unable to access IDP service due to unstable connection.",
                        null, nameof(ResetOAuthCredentials));
                else
                    // Log all other errors
                    _logger.LogError(this, "OAuthController.ResetOAuthCredentials failed: " + ieex.Message,
                        null, nameof(ResetOAuthCredentials));
            }
            catch (Exception ex)
            {
                // Ignore all other errors
                _logger.LogError(this, "OAuthController.ResetOAuthCredentials failed: " + ex.Message,
                        null, nameof(ResetOAuthCredentials));
            }
            // False means either shutting down or that something failed; it does not tell which.
            return succeeded;
        }

        /// <summary>
        /// Check (again) for claims challenges post token retrieval
        /// </summary>
        /// <returns>The claims challenges.</returns>
        /// <param name="scopes">Scopes.</param>
        /// <param name="accountId">Account identifier.</param>
        /// <param name="claimsChallenge">Claims challenge.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        public async Task<ClaimsResult> CheckClaimsChallenge(IEnumerable<string> scopes, string accountId, string claimsChallenge, CancellationToken cancellationToken)
        {
            // Null until CreateService has run at least once, so this returns null before any
            // sign-in or refresh.
            if (_service == null)
                return null;

            // Have the current IDP service handle this
            return await _service.CheckClaimsChallenge(scopes, accountId, claimsChallenge, cancellationToken);
        }

        /// <summary>
        /// Reset login mode chosen by the user (and saved in settings) -
        /// this will force the LogonSelectorDialogFragment to show up
        /// </summary>
        public void ResetLoginMode(CancellationToken cancellationToken)
        {
            // Reset saved login mode choice
            _loginModeStorage.DeleteLoginMode(cancellationToken);
            // Reset selected login mode in login mode service
            _loginModeService.SelectLoginMode(LoginModeChoice.None, string.Empty);
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Create an OIDC service using existing or new service profile.
        /// </summary>
        /// <param name="loginMode">Login mode selected by the user.</param>
        /// <returns>OIDC Service</returns>
        private IOpenIDConnectIdentityService CreateService(LoginMode loginMode)
        {
            // Get existing profile 
            _serviceProfile = _serviceProfileManager.GetProfile();
            // A missing profile is only logged; the factory is still called with null.
            if (_serviceProfile == null)
                _logger.LogError(this, "Unable resolve OIDC service profile.",
                    null, nameof(CreateService));
            // Create requested service
            IOpenIDConnectIdentityService service = _serviceFactory.CreateService(_serviceProfile, loginMode);
            // Remembered so CheckClaimsChallenge can go to the provider that was used last.
            _service = service;
            return service;
        }

        /// <summary>
        /// Handles OIDC service profile change.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event arguments.</param>
        private void ServiceProfileManager_ProfileChanged(object sender, EventArgs e)
        {
            // Launch on UI thread
            _taskLauncherService.LaunchTask(async () =>
            {
                // Reset credentials to reauthenticate using the new service profile
                _logger.LogDebug(this, "OAuthController.ServiceProfileManager_ProfileChanged calling ResetOAuthCredentials",
                    null, nameof(ServiceProfileManager_ProfileChanged));
                // If we cannot reset credentials via IDP service, we can still reset them on the device
                if (!await ResetOAuthCredentials(CancellationToken.None))
                {
                    // Falls back to clearing the device copy so the next request signs in against
                    // the new profile.
                    _logger.LogDebug(this, "OAuthController.ServiceProfileManager_ProfileChanged Auth reset failed, possibly poor network conditions.",
                        null, nameof(ServiceProfileManager_ProfileChanged));
                    // Runs even if the reset already cleared storage; a second delete has no
                    // further effect.
                    await _storage.DeleteCredentials(CancellationToken.None);
                }
                // Resolve new profile
                _serviceProfile = _serviceProfileManager.GetProfile();
                return;
            });
        }

        /// <summary>
        /// Authenticates and updates the user token
        /// </summary>
        /// <returns>The UserProfile object if Successful, or null otherwise</returns>
        private async Task<IOidcCredentials> GetOidcCredentials(CancellationToken cancellationToken)
        {
            // Declared outside the try so the catch blocks can put the provider address into the
            // error message.
            string idpUrl = null;
            try
            {
                // Check for existing credentials
                IOidcCredentials credentials = await _storage.GetCredentials(cancellationToken);

                // If no credentials found
                if (credentials == null)
                {
                    // Checked before any login UI can open, because a user cancel disables the
                    // controller.
                    if(_isDisabled)
                        return null; // shutting down

                    LoginMode loginMode = await _loginModeService.GetLoginMode(cancellationToken);
                    _logger.LogDebug(this, "OAuthController.GetOidcCredentials credentials not found in storage, start authentication process",
                        null, nameof(GetOidcCredentials));
                    _logger.LogDebug(this, "OAuthController.GetOidcCredentials calling CreateService",
                        null, nameof(GetOidcCredentials));
                    // Create OIDC service with appropriate login mode
                    IOpenIDConnectIdentityService service = CreateService(loginMode);

                    // Read before authenticating so a network failure can report which authority
                    // was contacted.
                    idpUrl = service.Profile?.AuthorityUrl;
                    // Authenticate
                    credentials = await service.Authenticate(cancellationToken);
                    // Store resolved credentials
                    await _storage.PutCredentials(credentials, cancellationToken);
                }
                // Return credentials
                return credentials;
            }
            catch (TaskCanceledException tce) when (!cancellationToken.IsCancellationRequested && !tce.CancellationToken.IsCancellationRequested)
            {
                // TaskCanceledException not caused by the caller's token or a timeout is taken as
                // the user closing the login UI, and is caught before the InvalidOperationException cases.
                _logger.LogInformation(this, "OAuthController.GetOidcCredentials user cancelled authentication UI.",
                    null, nameof(GetOidcCredentials));
                // Signal handler as well as we do not want to reopen the browser 
                // as result of credential refresh attempt
                if(OnUserCancelled != null)
                {
                    // Once disabled, every later get or reset returns at once; nothing shown here
                    // sets the flag back.
                    _isDisabled = true; // shutting down
                    // The returned task is not awaited, so the handler runs on while the cancel
                    // error is thrown.
                    OnUserCancelled?.Invoke();
                }
                // if the user cancelled the auth flow, throw a special exception
                throw AuthenticationException.CancelledError(null, null);
            }
            catch (InvalidOperationException ieex)
            {
                // handle specific inner exceptions
                // Task operation cancelled can occur when IDP service unavailable (non responsive), although when we want to create
                //  user impression that this is initiated by the user to avoid weird error conditions in the app and on the console 
                if (ieex.InnerException is TaskCanceledException)
                {
                    _logger.LogError(this, "OAuthController.GetOidcCredentials unable to access IDP service - task canceled exception.",
                        null, nameof(GetOidcCredentials));
                    throw AuthenticationException.TimeoutError("Connection to IDP service task cancelled", ieex);
                }
                else if (ieex.InnerException is TimeoutException)
                {
                    _logger.LogError(this, "OAuthController.GetOidcCredentials unable to access IDP service - timeout exception.", null,
                        nameof(GetOidcCredentials));
                    throw AuthenticationException.TimeoutError("Connection to IDP service timed out", ieex);
                }
                else if (ieex.InnerException is System.Net.Http.HttpRequestException)
                {
                    _logger.LogError(this, "OAuthController.GetOidcCredentials unable to access IDP service due to unstable connection.",
                        null, nameof(GetOidcCredentials));
                    // The original exception is not attached, only the address.
                    throw AuthenticationException.UnavailableError("IDP services is not found at provided URL: " + idpUrl, null);
                }
                else if (ieex.InnerException is OperationCanceledException)
                {
                    _logger.LogError(this, "OAuthController.GetOidcCredentials unable to access IDP service - operation canceled exception.", null,
                        nameof(GetOidcCredentials));
                    throw AuthenticationException.TimeoutError("Connection to IDP service - operation canceled", ieex);
                }
                else
                    _logger.LogError(this, "OAuthController.GetOidcCredentials failed: " + ieex.Message,
                        null, nameof(GetOidcCredentials));
                // Reached only by the last else branch, since every other branch throws first.
                throw AuthenticationException.UnknownError(null, ieex);
            }
            catch (Exception ex)
            {
                _logger.LogError(this, "OAuthController.GetOidcCredentials failed: " + ex.Message,
                        null, nameof(GetOidcCredentials));
                throw AuthenticationException.UnknownError(null, ex);
            }
        }

        /// <summary>
        /// Refreshes credentials (if required)
        /// </summary>
        /// <returns>Task (Credentials or null)</returns>
        /// <param name="credentials">Currently stored credentials</param>
        /// <param name="force">Force refreshing of token credentials</param>
        private async Task<IOidcCredentials> RefreshOidcCredentials(IOidcCredentials credentials, CancellationToken cancellationToken, bool force = false)
        {
            // No stored credentials means nothing to refresh; the caller goes on to authenticate.
            if (credentials == null)
                return null;

            string idpUrl = null;
            IOidcCredentials refreshedCredentials = null;
            try
            {
                // determine if the access_token is expired
                bool isExpired = force || credentials.AccessTokenExpiration < DateTime.UtcNow;
                LoginMode loginMode = await _loginModeService.GetLoginMode(cancellationToken);
                // A refresh is attempted only when a refresh token exists; otherwise an expired
                // token leads to deleting storage.
                if (isExpired && !string.IsNullOrEmpty(credentials.RefreshToken))
                {
                    _logger.LogDebug(this, $"Credentials are being refreshed, start refresh process",
                        null, nameof(RefreshOidcCredentials));
                    // Create OIDC service with appropriate login mode
                    IOpenIDConnectIdentityService service = CreateService(loginMode);
                    idpUrl = service.Profile?.AuthorityUrl;
                    // credentials expired, so request new credentials from the identity service
                    refreshedCredentials = await service.RefreshToken(credentials.RefreshToken, cancellationToken, credentials);
                    // store updated credentials
                    await _storage.PutCredentials(refreshedCredentials, cancellationToken);
                    // The refreshed credentials are used here without a null check.
                    _logger.LogDebug(this, $"Credentials refresh OK until {refreshedCredentials.AccessTokenExpiration}",
                        null, nameof(RefreshOidcCredentials));
                }
                else if (isExpired)
                {
                    _logger.LogDebug(this, "OAuthController.RefreshOidcCredentials credentials expired, refresh token is not available. Resetting credentials.",
                        null, nameof(RefreshOidcCredentials));
                    // refresh request failed and no valid refresh token remains,
                    //  all tokens should be treated as invalid and the user must re-authenticate
                    refreshedCredentials = null;
                    // Deleting makes the caller's next GetOidcCredentials find nothing and start
                    // interactive sign-in.
                    await _storage.DeleteCredentials(cancellationToken);
                }
                else
                {
                    // credentials still valid, just return the existing credentials
                    refreshedCredentials = credentials;
                }
            }
            catch (Exception ex)
            {
                // Provider errors often arrive wrapped, so the inner exception is checked first,
                // falling back to the outer one.
                var innerException = ex.InnerException ?? ex;
                if (innerException is TaskCanceledException || innerException is NullReferenceException || 
                    innerException is TimeoutException || innerException is OperationCanceledException)
                {
                    _logger.LogError(this, "OAuthController.RefreshOidcCredentials unable to access IDP service due to unstable connection.",
                        null, nameof(RefreshOidcCredentials));
                    throw AuthenticationException.TimeoutError("Connection to IDP service timedout", innerException);
                }
                else if (innerException is System.Net.Http.HttpRequestException)
                {
                    _logger.LogError(this, "OAuthController.RefreshOidcCredentials unable to access IDP service most likely due to inccorect service URL or lost connection.",
                        null, nameof(RefreshOidcCredentials));
                    throw AuthenticationException.UnavailableError("IDP services is not found at provided URL: " + idpUrl, null);
                }
                else if (innerException.Message != REFRESH_TOKEN_INVALID_ERROR_CODE)
                {
                    _logger.LogDebug(this, "OAuthController.RefreshOidcCredentials failed: " + innerException.GetType().Name + ": " + innerException.Message + ".",
                        null, nameof(RefreshOidcCredentials));
                    throw AuthenticationException.UnknownError("IDP service unable to complete request.", null);
                }
                _logger.LogDebug(this, "OAuthController.RefreshOidcCredentials failed: " + innerException.GetType().Name + ": " + innerException.Message + ". Resetting credentials.",
                        null, nameof(RefreshOidcCredentials));
                // refresh request failed and no valid refresh token remains,
                //  all tokens should be treated as invalid and the user must re-authenticate
                refreshedCredentials = null;
                // The refresh token was rejected, so stored credentials are dropped and null is
                // returned to start a new sign-in.
                await _storage.DeleteCredentials(cancellationToken);
            }
            return refreshedCredentials;  // This let's it fail silently
        }
        #endregion

    }
}
