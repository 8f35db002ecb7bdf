/*
 * Exposes this class's asynchronous endpoint resolution as a blocking address lookup for callers
 * of the Talnotix discovery interface. Both members end in ResolveEndpointUrl, and OnReady is a
 * caller-set callback.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Renmeza.ServiceInterface;
using Garvelin.Components.Common;
using Garvelin.Components.ThunderCloud.Client;

namespace Garvelin.Components.Microservice
{
    public partial class DiscoveryService : IDiscoveryService, ITalnotixDiscoveryManager
    {
        public Action OnReady { get; set; }

        #region ITalnotixDiscoveryManager

        /// <summary>
        /// Runs one lookup with fixed keys and drops the result, so whatever work a resolution
        /// triggers is done before callers need an address.
        /// </summary>
        public void EnsureInit()
        {
            GetAddress("initMicroserviceConfigs", "initMicroserviceEndpointConfigs", null);
        }

        public string GetAddress(string microserviceKey, string endpointName, NameValueCollection endpointParams)
        {
            // Task.Run moves the async call off the caller's synchronization context before
            // blocking on it, which avoids a deadlock on UI or request threads. GetResult rethrows
            // the original exception rather than an AggregateException, and CancellationToken.None
            // means the wait cannot be cancelled.
            return Task.Run(() => ResolveEndpointUrl(microserviceKey, endpointName, endpointParams, CancellationToken.None)).ConfigureAwait(false).GetAwaiter().GetResult();
        }

        #endregion ITalnotixDiscoveryManager
    }
}
