/*
 * Looks up a service's base address through the discovery service on every call, with no caching.
 * A lookup that throws is logged and turned into an empty string, so callers receive an empty
 * string rather than an exception.
 */
using Garvelin.Components.Common;
using Garvelin.Components.Common.Extensions;
using Garvelin.Components.Microservice;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Garvelin.Components.Analytics.Clients
{
    public class DiscoveryBaseAddressResolver : IBaseAddressResolver
    {
        private readonly ITalnotixLogManager _logger;
        private readonly IDiscoveryService _discoveryService;

        public DiscoveryBaseAddressResolver(ITalnotixLogManager logger, IDiscoveryService discoveryService)
        {
            _logger = logger;
            _discoveryService = discoveryService;
        }

        public async Task<string> Resolve(string serviceName)
        {
            _logger.LogInformation<DiscoveryBaseAddressResolver>($"Resolving base address for {serviceName} from Discovery Service...");

            var baseAddress = string.Empty;

            try
            {
                // Passes null as the second argument and no cancellation token, so the lookup
                // cannot be cancelled from here.
                baseAddress = await _discoveryService.ResolveEndpointUrl(serviceName, null, CancellationToken.None);
            }
            catch (Exception ex)
            {
                _logger.LogError<DiscoveryBaseAddressResolver>($"{serviceName} base address could not be resolved from the Discovery Service.", ex);
            }

            return baseAddress;
        }
    }
}
