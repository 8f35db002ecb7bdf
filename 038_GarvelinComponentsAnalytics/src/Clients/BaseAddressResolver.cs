/*
 * Supplies the base address for a named service. It is either looked up through the discovery
 * service on each call or fixed at construction. AnalyticsClient calls Resolve before every send
 * and uses the result as the HttpClient base address.
 */
using System;
using System.Threading.Tasks;
using Garvelin.Components.Common;
using Garvelin.Components.Common.Extensions;
using Garvelin.Components.Microservice;

namespace Garvelin.Components.Analytics.Clients
{
    public interface IBaseAddressResolver
    {
        Task<string> Resolve(string serviceName);
    }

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

            // Discovery failures are logged and turned into an empty string instead of an
            // exception. That empty address then fails when AnalyticsClient builds its Uri.
            try
            {
                return await _discoveryService.ResolveEndpointUrl(serviceName);
            }
            catch (Exception ex)
            {
                _logger.LogError<DiscoveryBaseAddressResolver>($"{serviceName} base address could not be resolved from the Discovery Service.", ex);
            }

            return string.Empty;
        }
    }

    public class StaticBaseAddressResolver : IBaseAddressResolver
    {
        private readonly string _baseAddress;

        public StaticBaseAddressResolver(string baseAddress)
        {
            _baseAddress = baseAddress;
        }

        /// <summary>
        /// serviceName is ignored, so every service name gets the same address.
        /// </summary>
        public Task<string> Resolve(string serviceName)
        {
            return Task.FromResult(_baseAddress);
        }
    }
}
