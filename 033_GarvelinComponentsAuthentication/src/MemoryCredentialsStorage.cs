/*
 * Keeps one OIDC credentials object and one Basic credentials object in instance fields for the
 * life of the object, and hands them back as already-completed tasks. Nothing is persisted, and
 * the cancellation tokens are not used. DeleteCredentials clears both values together. The public
 * GetCredentials returns the OIDC value, while the Basic value is read only through the
 * IBasicCredentialsStorage interface.
 */
using System.Threading;
using System.Threading.Tasks;
using Garvelin.Components.Authentication.Models;
using IdentityModel.OidcClient;
using IdentityModel.OidcClient.Browser;

namespace Garvelin.Components.Authentication
{
    /// <summary>
    /// Stores Basic and OIDC credentials in memory
    /// </summary>
    public class MemoryCredentialsStorage : IOidcCredentialsStorage, IBasicCredentialsStorage
    {
        private IOidcCredentials _oidcCredentials;
        private IBasicCredentials _basicCredentials;

        public Task<bool> DeleteCredentials(CancellationToken cancellationToken)
        {
            _oidcCredentials = null;
            _basicCredentials = null;
            return Task.FromResult(true);
        }

        public Task<IOidcCredentials> GetCredentials(CancellationToken cancellationToken)
        {
            return Task.FromResult(_oidcCredentials);
        }

        public Task<bool> PutCredentials(IOidcCredentials credentials, CancellationToken cancellationToken)
        {
            _oidcCredentials = credentials;
            return Task.FromResult((true));
        }

        public Task<bool> PutCredentials(IBasicCredentials credentials, CancellationToken cancellationToken)
        {
            _basicCredentials = credentials;
            return Task.FromResult((true));
        }

        /// <summary>
        /// This is an explicit interface implementation because both interfaces declare
        /// GetCredentials with the same parameters but different return types. It returns null
        /// until a Basic value has been put.
        /// </summary>
        Task<IBasicCredentials> IBasicCredentialsStorage.GetCredentials(CancellationToken cancellationToken)
        {
            return Task.FromResult(_basicCredentials);
        }
    }
}
