using Garvelin.Components.Common;
using System;
using System.Threading;
using System.Threading.Tasks;
using Garvelin.Components.Common.Extensions;

namespace Garvelin.Components.Authentication
{
    /// <inheritdoc />
    public class BasicAuthController : IBasicAuthController
    {
        #region Private members
        /// <summary>
        /// The stored credentials storage service.
        /// </summary>
        private readonly IBasicCredentialsStorage _storage;
        /// <summary>
        /// The basic authentication service.
        /// </summary>
        private readonly IBasicAuthenticationService _service;
        /// <summary>
        /// Logger service
        /// </summary>
        private readonly ITalnotixLogManager _logger;
        /// <summary>
        /// Semaphore to prevent multiple authentication requests from executing
        /// concurrently, which can cause the login EditText to disappear
        /// </summary>
        private readonly SemaphoreSlim _getCredentialsSemaphore;
        #endregion

        #region Constructors
        /// <summary>
        /// Creates a new BasicAuthController service instance.
        /// </summary>
        /// <param name="service">The authentication service.</param>
        /// <param name="storage">The secure credentials storage service.</param>
        /// <param name="logger">Logging service</param>
        public BasicAuthController(IBasicAuthenticationService service, IBasicCredentialsStorage storage, ITalnotixLogManager logger)
        {
            _storage = storage;
            _service = service;
            _logger = logger;
            // A count of one makes every GetBasicCredentials call run alone; the single instance
            // is shared by both public entry points.
            _getCredentialsSemaphore = new SemaphoreSlim(1, 1);
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Gets the basic credentials
        /// </summary>
        /// <returns>Credentials</returns>
        /// <param name="cancellationToken">Cancellation token</param>
        public Task<IBasicCredentials> GetBasicCredentials(CancellationToken cancellationToken)
        {
            // Uses stored credentials when present and authenticates only if storage is empty.
            return GetBasicCredentials(false, cancellationToken);
        }

        /// <summary>
        /// Replaces (authenticate new) basic credentials.
        /// </summary>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>The BasicCredentials or null</returns>
        public Task<IBasicCredentials> ReplaceBasicCredentials(CancellationToken cancellationToken)
        {
            // Always authenticates again and overwrites what is stored, even when credentials
            // exist.
            return GetBasicCredentials(true, cancellationToken);
        }

        /// <summary>
        /// Resets the basic credentials.
        /// </summary>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>Task (True on success)</returns>
        public async Task<bool> ResetBasicCredentials(CancellationToken cancellationToken)
        {
            try
            {
                // check for existing credentials
                IBasicCredentials credentials = await _storage.GetCredentials(cancellationToken);
                // if credentials found
                if (credentials != null)
                {
                    // The result of the delete is passed through, so a storage that reports
                    // failure makes the reset return false.
                    return await _storage.DeleteCredentials(cancellationToken);
                }
                // nothing to reset
                return true;
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed; the caller sees only false.
                _logger.LogError(this, "failed", ex, nameof(ResetBasicCredentials));
            }
            // as we have been requested not to fail
            return false;
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Returns null on any failure, including cancellation, instead of throwing, so callers
        /// must treat null as "no credentials".
        /// </summary>
        private async Task<IBasicCredentials> GetBasicCredentials(bool replaceCredentials, CancellationToken cancellationToken)
        {
            try
            {
                // The wait sits inside the try, so the finally releases even if the wait itself
                // never completed; the wait takes no token, so cancellation only reaches the
                // storage and service calls.
                await _getCredentialsSemaphore.WaitAsync();
                // check for existing credentials
                IBasicCredentials credentials = await _storage.GetCredentials(cancellationToken);
                // if no credentials found
                if (credentials == null || replaceCredentials)
                {
                    var message = replaceCredentials
                        ? "replace current credentials in storage, start authentication process"
                        : "credentials not found in storage, start authentication process"; 
                    _logger.LogDebug(this, message, null, nameof(GetBasicCredentials));
                    // authenticate
                    credentials = await _service.Authenticate(cancellationToken);
                    // store resolved credentials
                    await _storage.PutCredentials(credentials, cancellationToken);
                }
                else
                {
                    Console.WriteLine("BasicAuthController.GetBasicCredentials credentials found in storage");
                }
                // Return credentials
                return credentials;
            }
            catch (TaskCanceledException ex)
            {
                _logger.LogError(this, "failed", ex, nameof(GetBasicCredentials));
                // Cancellation is handled the same way as other errors here; it is caught apart
                // only so it can be told apart later.
                return null;
            }
            catch (Exception ex)
            {
                // Log error
                _logger.LogError(this, "failed", ex, nameof(GetBasicCredentials));
                return null;
            }
            finally
            {
                _getCredentialsSemaphore.Release();
            }
        }
        #endregion
    }
}
