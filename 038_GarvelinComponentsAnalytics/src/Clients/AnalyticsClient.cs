/*
 * Turns analytics events into JSON POSTs to the product analytics service. Each public Send method
 * names an event type and passes its details to SendRequest, which posts one event to api/Event,
 * or to SendBatchRequest, which posts a list to api/Events. Both build CreateEventRequest
 * envelopes whose Details field holds the payload serialized to a camel-case JSON string. Both
 * resolve the service base address through the IBaseAddressResolver on every call. They then hand
 * the request to the virtual SendHttpRequestMessage, which returns true only for a success status
 * code. Non-success responses are logged and reported as false; exceptions are not caught here and
 * pass to the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Unicode;
using System.Threading;
using System.Threading.Tasks;
using Garvelin.Components.Analytics.Models;
using Garvelin.Components.Common;
using Garvelin.Components.Common.Extensions;
using Garvelin.Components.Microservice;

namespace Garvelin.Components.Analytics.Clients
{
    public interface IAnalyticsClient
    {
        Task<bool> SendAppClosed(AppDetails details);

        Task<bool> SendUserCreated(OrganisationUserChangeDetails details);

        Task<bool> SendUsersCreated(List<OrganisationUserChangeDetails> details);

        Task<bool> SendUserDeleted(OrganisationUserChangeDetails details);

        Task<bool> SendUserLoggedIn(AuthenticationSessionDetails details, string token);

        Task<bool> SendUserLoggedOut(AuthenticationSessionDetails details, string token);

        Task<bool> SendMissionCreated(OperationChangeDetails details);

        Task<bool> SendMissionUserAdded(OperationUserChangeDetails details);

        Task<bool> SendMissionUsersAdded(List<OperationUserChangeDetails> details);

        Task<bool> SendMissionUserRemoved(OperationUserChangeDetails details);

        Task<bool> SendMissionUsersRemoved(List<OperationUserChangeDetails> details);

        Task<bool> SendMissionArchived(OperationChangeDetails details);

        Task<bool> SendMissionRestored(OperationChangeDetails details);

        Task<bool> SendSupergroupCreated(OrganisationChangeDetails details);

        Task<bool> SendSupergroupUsersDeleted(List<OrganisationUserChangeDetails> details);

        Task<bool> SendSupergroupUserCreated(OrganisationUserChangeDetails details);

        Task<bool> SendSupergroupDeleted(OrganisationChangeDetails details);
    }

    public class AnalyticsClient : IAnalyticsClient
    {
        /// <summary>
        /// Shared by the envelope and the nested payload so that both use camel-case property
        /// names. It is static, so it is built once for the type.
        /// </summary>
        private static readonly JsonSerializerOptions _serializerOptions = new JsonSerializerOptions
        {
            PropertyNamingPolicy = JsonNamingPolicy.CamelCase
        };

        protected readonly ITalnotixLogManager _logger;

        private readonly string _origin;

        /// <summary>
        /// Default Product value for every envelope; SendRequest replaces it with a non-blank
        /// appName.
        /// </summary>
        private readonly string _product;

        private readonly IBaseAddressResolver _baseAddressResolver;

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

        public async Task<bool> SendUserCreated(OrganisationUserChangeDetails details)
        {
            return await SendRequest("user.created", details);
        }

        public async Task<bool> SendUsersCreated(List<OrganisationUserChangeDetails> details)
        {
            return await SendBatchRequest("user.created", details);
        }

        public async Task<bool> SendUserDeleted(OrganisationUserChangeDetails details)
        {
            return await SendRequest("user.deleted", details);
        }

        /// <summary>
        /// Login and logout pass the details' own Timestamp and AppName. The envelope therefore
        /// carries the session time, and a set AppName replaces the configured product. A non-empty
        /// token becomes a bearer header.
        /// </summary>
        public async Task<bool> SendUserLoggedIn(AuthenticationSessionDetails details, string token)
        {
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
        /// The method is named for a restore, but the event type it sends is operation.unarchived.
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

        /// <summary>
        /// A batch of supergroup deletions is reported under the type organisation.user-removed.
        /// </summary>
        public async Task<bool> SendSupergroupUsersDeleted(List<OrganisationUserChangeDetails> details)
        {
            return await SendBatchRequest("organisation.user-removed", details);
        }

        public async Task<bool> SendSupergroupDeleted(OrganisationChangeDetails details)
        {
            return await SendRequest("organisation.deleted", details);
        }

        /// <summary>
        /// With no timestamp argument, the envelope time is the current UTC time. For example,
        /// SendAppClosed passes none, so AppDetails.Timestamp reaches the server only inside
        /// Details.
        /// </summary>
        private async Task<bool> SendRequest<T>(string type, T details, DateTimeOffset? timestamp = null, string appName = null, string token = null)
        {
            var actualTimestamp = timestamp ?? DateTimeOffset.UtcNow;
            var actualProduct = _product;
            // A null, empty or whitespace appName keeps _product. For example, an AppName of "  "
            // still sends the configured product.
            if (!string.IsNullOrWhiteSpace(appName))
            {
                actualProduct = appName;
            }

            // Details is serialized on its own first, so the envelope carries it as an escaped
            // JSON string, not a nested object. For example, {"userId":"u1"} arrives as a quoted
            // string value.
            var json = JsonSerializer.Serialize(new CreateEventRequest
            {
                Timestamp = actualTimestamp,
                Origin = _origin,
                Product = actualProduct,
                Type = type,
                Details = JsonSerializer.Serialize(details, _serializerOptions)
            }, _serializerOptions);

            var content = new StringContent(json, Encoding.UTF8, "application/json");

            // Resolved again on every request. If the result is empty, new Uri in
            // SendHttpRequestMessage throws UriFormatException, which propagates out of this
            // method.
            var analyticsUrl = await _baseAddressResolver.Resolve(MicroserviceConfig.GarvelinProductAnalytics);

            // Relative path, combined with the HttpClient BaseAddress when the request is sent.
            var request = new HttpRequestMessage
            {
                RequestUri = new Uri("api/Event", UriKind.Relative),
                Method = HttpMethod.Post,
                Content = content
            };

            // Only a non-empty token adds the header. The authenticated subclass removes and
            // replaces it before sending.
            if (!string.IsNullOrEmpty(token))
            {
                request.Headers.Add("Authorization", "Bearer " + token);
            }

            return await SendHttpRequestMessage<T>(type, analyticsUrl, request);
        }

        /// <summary>
        /// Unlike SendRequest, every event in the batch shares one timestamp and the configured
        /// product, and no token or app name is applied. An empty list serializes to [] and is
        /// still posted; a null list throws from Select before any request is built.
        /// </summary>
        private async Task<bool> SendBatchRequest<T>(string type, List<T> details, DateTimeOffset? timestamp = null)
        {
            var actualTimestamp = timestamp ?? DateTimeOffset.UtcNow;

            // The Select is enumerated by the serializer, so each Details string is built during
            // serialization.
            var json = JsonSerializer.Serialize(
                details.Select(d => new CreateEventRequest
                {
                    Timestamp = actualTimestamp,
                    Origin = _origin,
                    Product = _product,
                    Type = type,
                    Details = JsonSerializer.Serialize(d, _serializerOptions)
                }),
                _serializerOptions);

            var content = new StringContent(json, Encoding.UTF8, "application/json");

            var analyticsUrl = await _baseAddressResolver.Resolve(MicroserviceConfig.GarvelinProductAnalytics);

            var request = new HttpRequestMessage
            {
                RequestUri = new Uri("api/Events", UriKind.Relative),
                Method = HttpMethod.Post,
                Content = content
            };

            return await SendHttpRequestMessage<T>(type, analyticsUrl, request);
        }

        /// <summary>
        /// Virtual so that subclasses can change the request before sending. A new HttpClient with
        /// a 20-second timeout is created and disposed on each call. A non-success status is logged
        /// with its code and reason phrase and returns false. A timeout or network failure throws
        /// to the caller instead.
        /// </summary>
        protected virtual async Task<bool> SendHttpRequestMessage<T>(string type, string baseAddress, HttpRequestMessage request)
        {
            using (var httpClient = new HttpClient
            {
                BaseAddress = new Uri(baseAddress),
                Timeout = TimeSpan.FromSeconds(20)
            })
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
    }
}
