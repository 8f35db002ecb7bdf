/*
 * Sends analytics events like its base class, but stamps each request with a bearer token from the
 * token provider, fetched fresh on every send. Batch requests, which the base sends without a
 * header, therefore get one too.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Garvelin.Components.Analytics.Models;
using Garvelin.Components.Common;
using Garvelin.Components.Common.Extensions;

namespace Garvelin.Components.Analytics.Clients
{
    public class AuthenticatedAnalyticsClient : AnalyticsClient
    {
        private readonly IAnalyticsTokenProvider _tokenProvider;

        public AuthenticatedAnalyticsClient(string origin, string product, IBaseAddressResolver baseAddressResolver, ITalnotixLogManager logger,
            IAnalyticsTokenProvider tokenProvider)
            : base(origin, product, baseAddressResolver, logger)
        {
            _tokenProvider = tokenProvider;
        }

        protected override async Task<bool> SendHttpRequestMessage<T>(string type, string baseAddress, HttpRequestMessage request)
        {
            // Removes any header that SendRequest added from a login or logout token, so the
            // provider's token replaces the caller's.
            if (request.Headers.Contains("Authorization"))
            {
                request.Headers.Remove("Authorization");
            }

            // GetToken runs on each send, so a changed token is picked up without rebuilding the
            // client.
            request.Headers.Add("Authorization", "Bearer " + _tokenProvider.GetToken());

            // Same send, timeout and failure handling as the base method, with this type as the
            // log category.
            using (var httpClient = new HttpClient
            {
                BaseAddress = new Uri(baseAddress),
                Timeout = TimeSpan.FromSeconds(20)
            })
            {
                var response = await httpClient.SendAsync(request);
                if (!response.IsSuccessStatusCode)
                {
                    _logger.LogError<AuthenticatedAnalyticsClient>($"Failed to send {type} analytics event: {response.StatusCode} - {response.ReasonPhrase}");
                    return false;
                }
            }

            return true;
        }
    }
}
