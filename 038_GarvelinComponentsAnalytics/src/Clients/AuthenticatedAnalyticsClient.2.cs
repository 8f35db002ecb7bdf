/*
 * Sends events like the base client, but sets the Authorization header from the token provider on
 * every request. Any bearer header that SendRequest added from a caller-supplied token is removed
 * first and replaced, so the provider's token is the one sent. Sending and error handling
 * otherwise match the base SendHttpRequestMessage, with failures logged under this class's name.
 */
using OBBETIX.Standard.RESTServices.Extensions;
using Talnotix.Core;
using Garvelin.Components.Analytics;
using Garvelin.Components.Analytics.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace Garvelin.Components.Analytics.Clients
{
    public class AuthenticatedAnalyticsClient : AnalyticsClient
    {
        private readonly IAnalyticsTokenProvider _tokenProvider;

        public AuthenticatedAnalyticsClient(string origin, string product, IBaseAddressResolver baseAddressResolver, ITalnotixLogManager logger, IAnalyticsTokenProvider tokenProvider) : base(origin, product, baseAddressResolver, logger)
        {
            _tokenProvider = tokenProvider;
        }

        protected override async Task<bool> SendHttpRequestMessage<T>(string type, string baseAddress, HttpRequestMessage request)
        {
            // Removing first means the request carries only the provider's token, not the
            // caller's.
            if (request.Headers.Contains("Authorization"))
            {
                request.Headers.Remove("Authorization");
            }
            request.Headers.Add("Authorization", $"Bearer {_tokenProvider.GetToken()}");

            using (var httpClient = new HttpClient { BaseAddress = new Uri(baseAddress) })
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
