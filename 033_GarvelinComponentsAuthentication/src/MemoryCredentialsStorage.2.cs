using System.Threading;
using System.Threading.Tasks;

namespace Garvelin.Components.Authentication
{
    /// <summary>
    /// Volatile memory OIDC/Basic credentials storage service.
    /// </summary>
    public class MemoryCredentialsStorage : IOidcCredentialsStorage, IBasicCredentialsStorage
    {
        /// <summary>
        /// The OIDC credentials.
        /// </summary>
        private IOidcCredentials _oidcCredentials;

        /// <summary>
        /// The basic credentials.
        /// </summary>
        private IBasicCredentials _basicCredentials;

        /// <summary>
        /// Deletes the credentials.
        /// </summary>
        /// <returns>Task</returns>
        /// <param name="cancellationToken">The cancellation token.</param>
        public Task<bool> DeleteCredentials(CancellationToken cancellationToken)
        {
            // Clears both kinds at once, so deleting OIDC credentials also drops basic ones and
            // the other way round.
            _oidcCredentials = null;
            _basicCredentials = null;
            return Task.FromResult(true);
        }

        /// <summary>
        /// Gets the credentials.
        /// </summary>
        /// <returns>Task</returns>
        /// <param name="cancellationToken">The cancellation token.</param>
        public Task<IOidcCredentials> GetCredentials(CancellationToken cancellationToken)
        {
            // Returns the same instance that was stored, so changes made by a caller are seen by
            // every later reader.
            return Task.FromResult(_oidcCredentials);
        }

        /// <summary>
        /// Puts the credentials.
        /// </summary>
        /// <returns>Task</returns>
        /// <param name="credentials">Credentials.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        public Task<bool> PutCredentials(IOidcCredentials credentials, CancellationToken cancellationToken)
        {
            // A null argument is stored as is, which later reads as "no credentials".
            _oidcCredentials = credentials;
            return Task.FromResult(true);
        }

        /// <summary>
        /// Puts the credentials.
        /// </summary>
        /// <returns>Task</returns>
        /// <param name="credentials">Credentials.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        public Task<bool> PutCredentials(IBasicCredentials credentials, CancellationToken cancellationToken)
        {
            _basicCredentials = credentials;
            return Task.FromResult(true);
        }

        /// <summary>
        /// Gets the credentials.
        /// </summary>
        /// <returns>Task</returns>
        /// <param name="cancellationToken">The cancellation token.</param>
        Task<IBasicCredentials> IBasicCredentialsStorage.GetCredentials(CancellationToken cancellationToken)
        {
            // Implemented explicitly because both interfaces declare GetCredentials with the same
            // parameters but different return types.
            return Task.FromResult(_basicCredentials);
        }
    }
}
