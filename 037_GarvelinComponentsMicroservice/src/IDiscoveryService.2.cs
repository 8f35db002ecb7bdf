/*
 * Defines the asynchronous contract for finding the discovery service and turning a microservice
 * and endpoint name into a URL.
 */
using System.Collections.Specialized;
using System.Threading;
using System.Threading.Tasks;

namespace Garvelin.Components.Microservice
{
    public interface IDiscoveryService
    {
        Task<string> GetDiscoveryServiceUrl(CancellationToken cancellationToken);

        Task<string> ResolveEndpointUrl(string microserviceName, string endpointName, CancellationToken cancellationToken);

        /// <summary>
        /// This overload also takes name/value parameters for the endpoint lookup.
        /// </summary>
        Task<string> ResolveEndpointUrl(string microserviceName, string endpointName, NameValueCollection endpointParams, CancellationToken cancellationToken);
    }
}
