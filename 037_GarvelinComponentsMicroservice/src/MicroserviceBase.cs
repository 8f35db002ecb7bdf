/*
 * Base class that binds a single service name, so subclasses resolve their endpoints by endpoint
 * name alone through the shared discovery service.
 */
using System.Collections.Specialized;
using System.Threading;
using System.Threading.Tasks;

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

        protected Task<string> ResolveEndpointUrl(string endpointName, CancellationToken cancellationToken=default(CancellationToken))
        {
            return ResolveEndpointUrl(endpointName, null, cancellationToken);       
        }

        protected virtual Task<string> ResolveEndpointUrl(string endpointName, NameValueCollection pathParams,
            CancellationToken cancellationToken = default(CancellationToken))
        {
            // A null or empty collection goes to the overload without parameters; both routes give
            // the same result when there is nothing to substitute.
            if (pathParams == null || pathParams.Count == 0)
            {
                return _discoveryService.ResolveEndpointUrl(_serviceName, endpointName, cancellationToken);
            }
            return _discoveryService.ResolveEndpointUrl(_serviceName, endpointName, pathParams, cancellationToken);
        }
    }
}
