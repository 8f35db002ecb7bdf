/*
 * Base classes for service clients that turn an endpoint name into a URL through a discovery
 * service, always scoped to the service name given at construction. A secure variant also builds a
 * Bearer authorization header from OAuth credentials fetched on each call.
 */
using System.Collections.Specialized;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using Garvelin.Components.Authentication;

namespace Garvelin.Components.Microservice
{
    public abstract class MicroserviceBase
    {
        private readonly IDiscoveryService _discoveryService;
        private readonly string _serviceName;

        public MicroserviceBase(IDiscoveryService discoveryService, string serviceName)
        {
            _discoveryService = discoveryService;
            _serviceName = serviceName;
        }

        protected Task<string> ResolveEndpointUrl(string endpointName, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Passes a null collection, which the virtual overload treats as having no path
            // parameters, so overriding that overload covers both entry points.
            return ResolveEndpointUrl(endpointName, (NameValueCollection)null, cancellationToken);
        }

        protected virtual Task<string> ResolveEndpointUrl(string endpointName, NameValueCollection pathParams, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Null and empty collections both take the plain discovery call; only a non-empty
            // collection is forwarded for path substitution.
            return pathParams == null || pathParams.Count == 0
                ? _discoveryService.ResolveEndpointUrl(_serviceName, endpointName, cancellationToken)
                : _discoveryService.ResolveEndpointUrl(_serviceName, endpointName, pathParams, cancellationToken);
        }
    }

    public abstract class SecureMicroserviceBase : MicroserviceBase
    {
        private readonly IOAuthController _authController;

        public SecureMicroserviceBase(IOAuthController authController, IDiscoveryService discoveryService, string serviceName)
            : base(discoveryService, serviceName)
        {
            _authController = authController;
        }

        protected virtual async Task<AuthenticationHeaderValue> GetAuthorizationHeader(CancellationToken cancellationToken = default(CancellationToken))
        {
            // Credentials are fetched anew on every call; this class keeps no token of its own.
            IOAuthCredentials credentials = await _authController.GetOAuthCredentials(cancellationToken);

            return new AuthenticationHeaderValue(
                "Bearer",
                credentials.AccessToken);
        }
    }
}
