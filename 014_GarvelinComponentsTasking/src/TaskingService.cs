/*
 * Fetches one task by Guid from the garvelin.task.v3 microservice over HTTP and returns it as an
 * ITaskDefinition. GetTask builds the request through CreateRequest, which resolves the endpoint
 * URL through the base class and adds an Authorization header. It then sends the request through
 * SendRequest, which turns a WebException into an error response instead of throwing. Non-success
 * responses are mapped onto TaskingServiceError codes. Every failure that leaves GetTask is logged
 * and surfaces as a TaskingServiceException.
 */
using Garvelin.Components.Common.Extensions;
using Talnotix.Core;
using Garvelin.Components.Authentication;
using Garvelin.Components.Common;
using Garvelin.Components.Microservice;
using Garvelin.Components.Network;
using System;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Garvelin.Components.Tasking
{
    public interface ITaskingService
    {
        Task<ITaskDefinition> GetTask(Guid taskId, CancellationToken cancellationToken = default);
    }

    public class TaskingService : SecureMicroserviceBase, ITaskingService
    {
        /// <summary>
        /// MICROSERVICE_NAME goes to the base constructor; GET_TASK_ENDPOINT names the endpoint
        /// resolved together with the path parameters in CreateRequest.
        /// </summary>
        private const string MICROSERVICE_NAME = "garvelin.task.v3";
        private const string GET_TASK_ENDPOINT = "get task by id";

        private readonly IObbetixWebClient _webClient;
        private readonly ITalnotixLogManager _logger;
        private readonly ITalnotixJsonManager _jsonSerializer;

        public TaskingService(
            IObbetixWebClient webClient,
            IOAuthController authController,
            IDiscoveryService discoveryService,
            ITalnotixLogManager logger,
            ITalnotixJsonManager jsonSerializer)
            : base(authController, discoveryService, MICROSERVICE_NAME)
        {
            _webClient = webClient;
            _logger = logger;
            _jsonSerializer = jsonSerializer;
        }

        public async Task<ITaskDefinition> GetTask(Guid taskId, CancellationToken cancellationToken)
        {
            try
            {
                // The Guid is sent as path parameter "obbetixTaskId" in its default hyphenated
                // text form.
                var pathParams = new CompatNameValueCollection
                {
                    {"obbetixTaskId", taskId.ToString()}
                };
                var request = await CreateRequest(GET_TASK_ENDPOINT, pathParams, cancellationToken);
                request.Method = "GET";

                // Because SendRequest does not throw on WebException, HTTP failures arrive here as
                // a response whose IsSuccessStatusCode is false.
                var response = await SendRequest(request, cancellationToken);

                string content;
                // Status 401 maps to Authorization and 403 to Permission. Any other non-success
                // code, including int.MaxValue from ToErrorHttpWebResponse, maps to Unknown. The
                // body, or empty text when it is null, goes into the message.
                if (!response.IsSuccessStatusCode)
                {
                    var error = Encoding.UTF8.GetString(response.Content ?? new byte[0]);
                    var errorCode = response.StatusCode switch
                    {
                        (int)HttpStatusCode.Unauthorized => TaskingServiceError.Authorization,
                        (int)HttpStatusCode.Forbidden => TaskingServiceError.Permission,
                        _ => TaskingServiceError.Unknown,
                    };

                    throw new TaskingServiceException(errorCode,
                        $"request failed with status code {response.StatusCode}, error: {error}");
                }

                // A successful status with no body is still an error, as there is nothing to
                // deserialize.
                if (response.Content == null || response.Content.Length == 0)
                {
                    throw new TaskingServiceException(TaskingServiceError.Unknown, "response content is empty");
                }

                content = Encoding.UTF8.GetString(response.Content);

                // The same serializer parses this body and later the nested AdditionalInfo string.
                var taskDTO = _jsonSerializer.DeserializeObject<TaskDefinitionDTO>(content);
                return taskDTO.ToTaskDefinition(_jsonSerializer);
            }
            catch (Exception exception)
            {
                // Each failure is logged with the task id first. A TaskingServiceException is
                // rethrown with a bare throw, so its error code and stack trace are kept. Any
                // other exception is wrapped as Unknown, with the original kept as the inner
                // exception.
                _logger.LogError<TaskingService>($"error getting task with ID={taskId}: {exception.Message}");
                if (exception is TaskingServiceException)
                {
                    throw;
                }
                throw new TaskingServiceException(TaskingServiceError.Unknown, exception.Message, exception);
            }
        }

        /// <summary>
        /// The URL is resolved before authorization is fetched. Only a failure to get or add the
        /// header becomes an Authorization error; failures from URL resolution or request creation
        /// reach GetTask's catch and become Unknown.
        /// </summary>
        private async Task<IObbetixHttpWebRequest> CreateRequest(
            string endpointName,
            CompatNameValueCollection pathParams,
            CancellationToken cancellationToken)
        {
            var endpointUrl = await ResolveEndpointUrl(endpointName, pathParams, cancellationToken);
            var request = _webClient.CreateRequest(endpointUrl, default);
            try
            {
                var authorizationHeader = await GetAuthorizationHeader(cancellationToken);
                // The header value is the scheme and parameter joined by one space.
                request.AddHeader("Authorization", $"{authorizationHeader.Scheme} {authorizationHeader.Parameter}");
            }
            catch (Exception e)
            {
                throw new TaskingServiceException(TaskingServiceError.Authorization, e.Message, e);
            }

            return request;
        }

        /// <summary>
        /// Only WebException is caught here. Other exceptions, including those from cancellation,
        /// go on to GetTask's catch.
        /// </summary>
        private async Task<IObbetixHttpWebResponse> SendRequest(IObbetixHttpWebRequest request, CancellationToken cancellationToken)
        {
            IObbetixHttpWebResponse response;
            try
            {
                response = await _webClient.Send(request, cancellationToken, null);
            }
            catch (WebException wex)
            {
                response = wex.ToErrorHttpWebResponse();
            }

            return response;
        }
    }
}
