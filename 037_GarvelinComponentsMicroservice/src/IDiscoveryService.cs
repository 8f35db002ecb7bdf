/*
 * Contract for resolving microservice URLs by service and endpoint name, and for reading cached
 * addresses. IsReady reports whether the config cache has been filled.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Threading;
using System.Threading.Tasks;
using Garvelin.Components.Common;

namespace Garvelin.Components.Microservice
{
    /// <summary>
    /// Micro service management
    /// </summary>
    public interface IDiscoveryService
    {
        bool IsReady { get; }
        
        Task<string> GetDiscoveryServiceUrl(CancellationToken cancellationToken);

        List<string> GetAddresses(string name);
        
        /// <summary>
        /// The optional defaults live here, so callers that use the three-argument form through the
        /// interface get a null endpoint and no cancellation.
        /// </summary>
        Task<string> ResolveEndpointUrl(string microserviceName, string endpointName = null, CancellationToken cancellationToken = default);

        Task<string> ResolveEndpointUrl(string microserviceName, string endpointName, NameValueCollection endpointParams, CancellationToken cancellationToken);
    }
}
