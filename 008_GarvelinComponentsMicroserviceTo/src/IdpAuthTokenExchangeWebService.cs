/*
 * Fetches an upstream identity-provider token from a discovered microservice's token-exchange
 * endpoint, authorised with a header from the base class. Each call runs the request under a Polly
 * policy: one first attempt plus up to three retries, one second apart, on any exception.
 * ExchangeToken never throws. On failure or a non-200 status it returns the response object as it
 * stands, which is the empty instance created at the start unless an earlier attempt replaced it.
 * The caller then sees a null UpstreamToken. The Sentry helpers mirror those in the
 * access-evaluation service and send each distinct error once per instance.
 */
using Garvelin.Components.Authentication;
using Garvelin.Components.Common;
using Garvelin.Components.Microservice.TokenExchange.Exceptions;
using Garvelin.Components.Microservice.TokenExchange.Models;
using Polly;
using Garvelin.Components.Network;
using Sentry;
using System;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using Garvelin.Components.Common.Extensions;
using Newtonsoft.Json;

namespace Garvelin.Components.Microservice.TokenExchange
{
    public class IdpAuthTokenExchangeWebService : SecureMicroserviceBase, IIdpAuthTokenExchangeWebService
    {
        /// <summary>
        /// Service name passed to the base class for endpoint discovery.
        /// </summary>
        private const string MICROSERVICE_NAME = "garvelin.keycloakwrapper";
        /// <summary>
        /// Endpoint name resolved through the base class's ResolveEndpointUrl.
        /// </summary>
        private const string GET_TOKEN_EXCHANGE_ENDPOINT = "token exchange 3";

        private readonly IObbetixWebClient _webClient;
        private readonly int maxApiCallRetryCount = 3;
        private readonly int apiCallRetrySleepSeconds = 1;

        private readonly ITalnotixLogManager _logger;

        public IdpAuthTokenExchangeWebService(IObbetixWebClient webClient, IOAuthController authController, IDiscoveryService discoveryService, ITalnotixLogManager logger) : base(authController, discoveryService, MICROSERVICE_NAME)
        {
            _webClient = webClient;
            _logger = logger;
        }

        public async Task<TokenExchangeResponse> ExchangeToken(CancellationToken cancellationToken = default)
        {
            // Captured and reassigned inside the retried lambda, so both catch blocks return
            // whatever the last successful deserialisation produced.
            var tokenExchangeResponse = new TokenExchangeResponse();

            // onRetry runs before each one-second wait, so every failed attempt except the last is
            // reported here. The last one surfaces in the catch blocks below.
            var policy = Policy.Handle<Exception>().WaitAndRetryAsync(this.maxApiCallRetryCount,
                (int attempt) => TimeSpan.FromSeconds(this.apiCallRetrySleepSeconds),
                (exception, timeSpan) =>
                {
                    SentryBreadcrumb("CAE - Retry attempt due to error getting Token Exchange - " + exception.Message);
                    SentryException(exception.Message, exception);
                });
            try
            {
                return await policy.ExecuteAsync(async () =>
                {
                    var request = await CreateRequest(GET_TOKEN_EXCHANGE_ENDPOINT, null, cancellationToken);
                    request.Method = "GET";
                    SentryBreadcrumb($"CAE - sending token exchange request to {request.Uri}");

                    var httpClient = await _webClient.Send(request, cancellationToken);
                    // The client's numeric status is cast to HttpStatusCode, for example 200
                    // becomes OK.
                    var statusCode = (System.Net.HttpStatusCode)httpClient.StatusCode;
                    SentryBreadcrumb($"CAE - token exchange HTTP response {statusCode}");

                    if (statusCode == System.Net.HttpStatusCode.OK)
                    {
                        var responseStr = System.Text.Encoding.UTF8.GetString(httpClient.Content);
                        if (!string.IsNullOrEmpty(responseStr))
                        {
                            // Deserialisation can yield null, for example for a body of "null".
                            // ExchangeToken then returns null, which the caller handles with
                            // null-conditional access.
                            tokenExchangeResponse = JsonConvert.DeserializeObject<TokenExchangeResponse>(responseStr);
                            if (tokenExchangeResponse == null)
                            {
                                SentryError("CAE - tokenExchangeResponse object is null");
                            }
                            else if (string.IsNullOrWhiteSpace(tokenExchangeResponse.UpstreamToken))
                            {
                                SentryError("CAE - tokenExchangeResponse.UpstreamToken is null or empty. HTTP Response: " + responseStr);
                            }
                            else
                            {
                                // Logs at most the first six characters. Math.Min keeps Substring
                                // in range for tokens shorter than that.
                                SentryBreadcrumb("CAE - received upstream token " + tokenExchangeResponse.UpstreamToken.Substring(0, Math.Min(6, tokenExchangeResponse.UpstreamToken.Length)) + "...");
                            }
                        }
                        else
                        {
                            SentryError("CAE - HTTP 200 for token exchange but responseStr is null or empty.");
                        }
                    }
                    else
                    {
                        // A non-200 status is not an exception, so it is not retried. The
                        // unchanged response is returned.
                        SentryBreadcrumb($"CAE - token exchange HTTP Status={statusCode}");
                    }

                    return tokenExchangeResponse;
                });
            }
            catch (TaskCanceledException ex)
            {
                SentryError($"CAE token exchange failed after {this.maxApiCallRetryCount} retries: {ex.Message}");
                return tokenExchangeResponse;
            }
            catch (Exception ex)
            {
                SentryException(ex.Message, ex);
                return tokenExchangeResponse;
            }
        }

        /// <summary>
        /// Endpoint-resolution failures propagate as they are, while header failures are wrapped as
        /// Authorization errors. Both are caught by the retry policy because it handles every
        /// Exception.
        /// </summary>
        private async Task<IObbetixHttpWebRequest> CreateRequest(string endpointName, System.Collections.Specialized.NameValueCollection pathParams, CancellationToken cancellationToken)
        {
            var apiEndpointUrl = await ResolveEndpointUrl(endpointName, pathParams, cancellationToken);

            var request = _webClient.CreateRequest(apiEndpointUrl);

            try
            {
                var ah = await GetAuthorizationHeader(cancellationToken);
                // Rebuilds the header as scheme then parameter, for example "Bearer abc".
                request.AddHeader("Authorization", $"{ah.Scheme} {ah.Parameter}");
            }
            catch (Exception x)
            {
                throw new TokenExchangeServiceException(TokenExchangeServiceError.Authorization, x.Message, x);
            }

            return request;
        }


        private void SentryBreadcrumb(string message)
        {
            _logger.LogInformation<IdpAuthTokenExchangeWebService>(message);
            SentrySdk.AddBreadcrumb("IdpAuthTokenExchangeWebService " + message);
        }

        private readonly System.Collections.Generic.HashSet<int> _alreadyLogged = new System.Collections.Generic.HashSet<int>();

        private void SentryError(string message)
        {
            _logger.LogError<IdpAuthTokenExchangeWebService>(message);
            if (_alreadyLogged.Add(message.GetHashCode()))
            {
                SentrySdk.CaptureMessage("IdpAuthTokenExchangeWebService " + message, SentryLevel.Error);
            }
        }

        private void SentryException(string message, Exception exception)
        {
            _logger.LogError<IdpAuthTokenExchangeWebService>(message, exception);
            if (_alreadyLogged.Add($"{message} {exception}".GetHashCode()))
            {
                SentrySdk.CaptureException(exception);
            }
        }
    }
}
