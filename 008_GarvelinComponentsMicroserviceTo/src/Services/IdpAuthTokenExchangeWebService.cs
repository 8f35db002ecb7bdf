/*
 * Calls a Microsoft Graph user info endpoint with a bearer token and turns the response into an
 * MsGraphResult. That result carries the status, any continuous access evaluation claims
 * challenge, a short message and the joined WWW-Authenticate header values. GetClaimsChallenge
 * drives the flow: it checks the endpoint configuration and sends the request through
 * MakeMsGraphUserInfoRequest. It then collects headers with GetWwwAuthenticateHeaders and picks
 * one of three outcomes by status code. Diagnostic text goes both to the injected log manager and
 * to Sentry breadcrumbs, and a single HttpClient built in the constructor serves every call on the
 * instance.
 */
using Garvelin.Components.Common;
using Garvelin.Components.Common.Extensions;
using Garvelin.Components.Microservice.TokenExchange.Models;
using Garvelin.Components.Network.Factories;
using Microsoft.Identity.Client;
using Sentry;
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace Garvelin.Components.Microservice.TokenExchange.Services
{
    public class MsGraphService : IMsGraphService
    {
        private readonly ITalnotixLogManager _logger;
        private readonly HttpClient _httpClient;

        public MsGraphService(ITalnotixLogManager logger, IHttpClientFactory httpClientFactory)
        {
            _logger = logger;
            // One client is built per instance from the factory with a 30-second TimeSpan and is
            // reused for every request this service sends.
            _httpClient = httpClientFactory.CreateClient(TimeSpan.FromSeconds(30));
        }

        public async Task<MsGraphResult> GetClaimsChallenge(EndpointInfo graphUserInfoEndpointConfig, string accessToken)
        {
            // Only the endpoint configuration is checked: a null config throws ArgumentException
            // before any request is sent, while accessToken is passed on unchecked.
            if (graphUserInfoEndpointConfig == null)
            {
                throw new ArgumentException("GetClaimsChallenge graphUserInfoEndpointConfig is null.");
            }

            HttpResponseMessage response = await MakeMsGraphUserInfoRequest(graphUserInfoEndpointConfig, accessToken);

            // Headers are read before branching, so every result, including a success, carries
            // them (null when absent), and every call records a breadcrumb.
            string wwwAuthenticateHeaders = GetWwwAuthenticateHeaders(response);
            if (response.IsSuccessStatusCode)
            {
                _logger.LogDebug<MsGraphService>("GetClaimsChallenge SUCCESS: User profile fetched from Microsoft Graph");
                return new MsGraphResult(response.StatusCode, string.Empty, "Access check passed", wwwAuthenticateHeaders);
            }
            else if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized && response.Headers.WwwAuthenticate.Any())
            {
                _logger.LogDebug<MsGraphService>($"GetClaimsChallenge WARNING: {response.StatusCode} received. Checking for CAE claims challenge...");

                // Reached only for 401 with at least one WWW-Authenticate header; a 401 without
                // that header falls through to the error branch below.
                string claimsChallenge = WwwAuthenticateParameters.GetClaimChallengeFromResponseHeaders(response.Headers);

                return new MsGraphResult(response.StatusCode, claimsChallenge, "CAE challenge received from MS Graph", wwwAuthenticateHeaders);
            }
            else
            {
                // Any other status, for example 403 or 500, is logged as an error and returned
                // with an empty claims challenge instead of throwing.
                _logger.LogError<MsGraphService>($"GetClaimsChallenge MS Graph call failed with HTTP {(int)response.StatusCode}");

                return new MsGraphResult(response.StatusCode, string.Empty, "Access check failed.", wwwAuthenticateHeaders);
            }
        }

        private async Task<HttpResponseMessage> MakeMsGraphUserInfoRequest(EndpointInfo graphUserInfoEndpointConfig, string accessToken)
        {
            // The verb match ignores case: "post" becomes POST, while null, empty or any other
            // verb such as "PUT" falls back to GET.
            HttpRequestMessage graphRequest = new HttpRequestMessage(graphUserInfoEndpointConfig.Verb?.ToUpper() == "POST" ? HttpMethod.Post : HttpMethod.Get, graphUserInfoEndpointConfig.Url);
            graphRequest.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", accessToken);

            HttpResponseMessage response = await _httpClient.SendAsync(graphRequest);

            if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
            {
                // For a 401 the body is read and added to the breadcrumb; the response is still
                // returned so the caller can inspect its status and headers.
                string responseContent = await response.Content.ReadAsStringAsync();
                string responseBody = $"CAE - MS Graph response status code: {response.StatusCode} - {responseContent}";

                SentryBreadcrumb(responseBody);
            }

            return response;
        }

        private string GetWwwAuthenticateHeaders(HttpResponseMessage response)
        {
            if (response.Headers.TryGetValues("WWW-Authenticate", out var headers))
            {
                // Multiple header values are joined with single spaces into one string.
                string headersString = string.Join(" ", headers);

                SentryBreadcrumb("CAE - WWW-Authenticate headers found: " + headersString);

                return headersString;
            }

            SentryBreadcrumb("CAE - WWW-Authenticate header was not present in the response.");

            return null;
        }

        private void SentryBreadcrumb(string message)
        {
            _logger.LogInformation<MsGraphService>(message);
            SentrySdk.AddBreadcrumb($"MsGraphService {message}");
        }

        private void SentryError(string message)
        {
            _logger.LogError<MsGraphService>(message);
            SentrySdk.CaptureMessage($"MsGraphService {message}", SentryLevel.Error);
        }
    }

    /// <summary>
    /// Immutable result of a claims check. ClaimsChallenge is empty except on the 401 challenge
    /// path, and Headers is null when no WWW-Authenticate header came back.
    /// </summary>
    public class MsGraphResult
    {
        public MsGraphResult(System.Net.HttpStatusCode httpStatusCode, string claimsChallenge, string message, string headers)
        {
            HttpStatusCode = httpStatusCode;
            ClaimsChallenge = claimsChallenge;
            Message = message;
            Headers = headers;
        }

        public System.Net.HttpStatusCode HttpStatusCode { get; }
        public string ClaimsChallenge { get; }

        public string Message { get; }
        public string Headers { get; }
    }
}
