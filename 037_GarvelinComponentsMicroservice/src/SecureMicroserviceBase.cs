/*
 * Adds OAuth to MicroserviceBase, so subclasses can build bearer authorization headers for their
 * requests.
 */
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using Garvelin.Components.Authentication;

namespace Garvelin.Components.Microservice
{
    public abstract class SecureMicroserviceBase : MicroserviceBase
    {
        private readonly IOAuthController _authController;

        public SecureMicroserviceBase(IOAuthController authController, IDiscoveryService discoveryService, string serviceName) : 
            base(discoveryService, serviceName)
        {
            _authController = authController;
        }

        /// <summary>
        /// Asks the auth controller for credentials on every call and wraps their access token in a
        /// Bearer header.
        /// </summary>
        protected virtual async Task<AuthenticationHeaderValue> GetAuthorizationHeader(CancellationToken cancellationToken = default(CancellationToken))
        {
            var credentials = await _authController.GetOAuthCredentials(cancellationToken);
            return new AuthenticationHeaderValue ("Bearer", credentials.AccessToken);
        }
    }
}
