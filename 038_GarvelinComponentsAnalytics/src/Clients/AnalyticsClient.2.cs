/*
 * Sends analytics events as HTTP POSTs to the product analytics service, looking up its base
 * address through the resolver before each request. Each public Send method fixes an event type
 * string and passes its payload to SendRequest for one event or to SendBatchRequest for a list.
 * Both wrap the payload in CreateEventRequest, serialize it as camel-case JSON and hand the
 * message to SendHttpRequestMessage, which subclasses may override. The result is false for a
 * non-success status and true otherwise.
 */
using Garvelin.Components.Common.Extensions;
using MicroServiceType = Garvelin.Components.Microservice.MicroserviceConfig;
using Garvelin.Components.Common;
using Garvelin.Components.Analytics.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace Garvelin.Components.Analytics.Clients
{
    public class AnalyticsClient : IAnalyticsClient
    {
        public AnalyticsClient(string origin, string product, IBaseAddressResolver baseAddressResolver, ITalnotixLogManager logger)
        {
            _origin = origin;
            _product = product;
            _baseAddressResolver = baseAddressResolver;
            _logger = logger;
        }

        public async Task<bool> SendAppClosed(AppDetails details)
        {
            return await SendRequest("app.closed", details);
        }

        public async Task<bool> SendUserCreated(UserChangeDetails details)
        {
            return await SendRequest("user.created", details);
        }

        public async Task<bool> SendUsersCreated(List<UserChangeDetails> details)
        {
            return await SendBatchRequest("user.created", details);
        }

        public async Task<bool> SendUserDeleted(UserChangeDetails details)
        {
            return await SendRequest("user.deleted", details);
        }

        public async Task<bool> SendUserLoggedIn(AuthenticationSessionDetails details, string token)
        {
            // Login and logout pass the payload's own timestamp and app name, so they are the only
            // events whose time and product can come from the caller rather than from the clock
            // and the constructor.
            return await SendRequest("user.logged-in", details, details.Timestamp, details.AppName, token);
        }

        public async Task<bool> SendUserLoggedOut(AuthenticationSessionDetails details, string token)
        {
            return await SendRequest("user.logged-out", details, details.Timestamp, details.AppName, token);
        }

        public async Task<bool> SendMissionCreated(OperationChangeDetails details)
        {
            return await SendRequest("operation.created", details);
        }

        public async Task<bool> SendMissionUserAdded(OperationUserChangeDetails details)
        {
            return await SendRequest("operation.user-added", details);
        }

        public async Task<bool> SendMissionUsersAdded(List<OperationUserChangeDetails> details)
        {
            return await SendBatchRequest("operation.user-added", details);
        }
        public async Task<bool> SendMissionUserRemoved(OperationUserChangeDetails details)
        {
            return await SendRequest("operation.user-removed", details);
        }

        public async Task<bool> SendMissionUsersRemoved(List<OperationUserChangeDetails> details)
        {
            return await SendBatchRequest("operation.user-removed", details);
        }

        public async Task<bool> SendMissionArchived(OperationChangeDetails details)
        {
            return await SendRequest("operation.archived", details);
        }

        /// <summary>
        /// The type string sent for a restore is operation.unarchived.
        /// </summary>
        public async Task<bool> SendMissionRestored(OperationChangeDetails details)
        {
            return await SendRequest("operation.unarchived", details);
        }

        public async Task<bool> SendSupergroupCreated(OrganisationChangeDetails details)
        {
            return await SendRequest("organisation.created", details);
        }

        public async Task<bool> SendSupergroupUserCreated(OrganisationUserChangeDetails details)
        {
            return await SendRequest("organisation.user-created", details);
        }

        public async Task<bool> SendSupergroupUsersDeleted(List<OrganisationUserChangeDetails> details)
        {
            return await SendBatchRequest("organisation.user-removed", details);
        }

        public async Task<bool> SendSupergroupDeleted(OrganisationChangeDetails details)
        {
            return await SendRequest("organisation.deleted", details);
        }

        /// <summary>
        /// Builds and sends one event. A null timestamp falls back to the current UTC time, and a
        /// non-blank appName replaces the configured product: appName "Portal" sends Product
        /// "Portal", while null or "  " keeps _product. A non-empty token is added as a bearer
        /// Authorization header on this request only.
        /// </summary>
        private async Task<bool> SendRequest<T>(string type, T details, DateTimeOffset? timestamp = null, string appName = null, string token = null)
        {
            var eventTimestamp = timestamp ?? DateTimeOffset.UtcNow;

            var product = _product;
            if (!string.IsNullOrWhiteSpace(appName))
            {
                product = appName;
            }

            // Details is serialized first, so the outer body carries it as a JSON string value
            // rather than a nested object. Both passes use camel-case names, so Timestamp is
            // written as timestamp.
            var json = JsonSerializer.Serialize(new CreateEventRequest
            {
                Timestamp = eventTimestamp,
                Origin = _origin,
                Product = product,
                Type = type,
                Details = JsonSerializer.Serialize(details, _serializerOptions)
            }, _serializerOptions);

            var content = new StringContent(json, Encoding.UTF8, "application/json");
            // The base address is resolved on every send, so a resolver that changes its answer
            // affects later events without a new client.
            var baseAddress = await _baseAddressResolver.Resolve(MicroServiceType.GarvelinProductAnalytics);

            var request = new HttpRequestMessage
            {
                RequestUri = new Uri("api/Event", UriKind.Relative),
                Method = HttpMethod.Post,
                Content = content
            };

            if (!string.IsNullOrEmpty(token))
            {
                request.Headers.Add("Authorization", $"Bearer {token}");
            }

            return await SendHttpRequestMessage<T>(type, baseAddress, request);
        }

        /// <summary>
        /// Sends a whole list as one JSON array to api/Events. Every element shares one timestamp,
        /// the configured origin and product, and the given type. Three items yield a three-element
        /// array in a single POST, and an empty list posts []. A null list throws from Select
        /// before anything is sent.
        /// </summary>
        private async Task<bool> SendBatchRequest<T>(string type, List<T> details, DateTimeOffset? timestamp = null)
        {
            var actualTimestamp = timestamp ?? DateTimeOffset.UtcNow;

            var json = JsonSerializer.Serialize(details.Select(d => new CreateEventRequest
            {
                Timestamp = actualTimestamp,
                Origin = _origin,
                Product = _product,
                Type = type,
                Details = JsonSerializer.Serialize(d, _serializerOptions)
            }), _serializerOptions);

            var content = new StringContent(json, Encoding.UTF8, "application/json");
            var baseAddress = await _baseAddressResolver.Resolve(MicroServiceType.GarvelinProductAnalytics);

            var request = new HttpRequestMessage
            {
                RequestUri = new Uri("api/Events", UriKind.Relative),
                Method = HttpMethod.Post,
                Content = content
            };

            return await SendHttpRequestMessage<T>(type, baseAddress, request);
        }

        /// <summary>
        /// Joins the request's relative path to the resolved base address through a new HttpClient.
        /// A non-success status is logged with its code and reason and returns false. Exceptions
        /// from the send are not caught here and reach the caller.
        /// </summary>
        protected virtual async Task<bool> SendHttpRequestMessage<T>(string type, string baseAddress, HttpRequestMessage request)
        {
            using (var httpClient = new HttpClient { BaseAddress = new Uri(baseAddress) })
            {
                var response = await httpClient.SendAsync(request);

                if (!response.IsSuccessStatusCode)
                {
                    _logger.LogError<AnalyticsClient>($"Failed to send {type} analytics event: {response.StatusCode} - {response.ReasonPhrase}");
                    return false;
                }
            }

            return true;
        }

        protected readonly ITalnotixLogManager _logger;
        private readonly string _origin;
        private readonly string _product;
        private readonly IBaseAddressResolver _baseAddressResolver;

        /// <summary>
        /// Used by every client for both the inner details and the outer request, so property names
        /// go out in camel case.
        /// </summary>
        private static readonly JsonSerializerOptions _serializerOptions = new JsonSerializerOptions
        {
            PropertyNamingPolicy = JsonNamingPolicy.CamelCase
        };
    }
}
