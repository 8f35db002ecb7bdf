using Garvelin.Components.ThunderCloud.Client.Extensions;
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace Garvelin.Components.ThunderCloud.Client
{
    /// <summary>
    /// Represents the results of a request to the ThunderCloud web service.
    /// </summary>
    public class ThunderCloudServiceResult
    {
        /// <summary>
        /// With both arguments null the result is a success. Either one being set makes HasError
        /// true.
        /// </summary>
        public ThunderCloudServiceResult(string errorMessage = null, Exception errorDetails = null)
        {
            ErrorMessage = errorMessage;
            ErrorDetails = errorDetails;
        }

        /// <summary>
        /// Whether there was an error while conducting our operation against the web service.
        /// </summary>
        public bool HasError => !string.IsNullOrEmpty(ErrorMessage) || ErrorDetails != null;

        /// <summary>
        /// Whether the error was due to a connectivity issue, or if it was due to some other error in the web request or response.
        /// </summary>
        public bool HasConnectionError => CheckHasConnectionError();

        /// <summary>
        /// An explanation of the error that occurred. This will still be set in the case of a
        /// connection error, but will be more generic compared to specific properties like HttpRequestException.
        /// </summary>
        public string ErrorMessage { get; }

        /// <summary>
        /// A more generic exception that was caught, e.g. an HttpRequestException. This will be null
        /// if there is a more specific reason for why an error occurred (failed response received, for example).
        /// </summary>
        public Exception ErrorDetails { get; }

        /// <summary>
        /// Order matters here. A WebException found anywhere in the chain decides the answer, even
        /// when the answer is false, before HttpRequestException or TaskCanceledException is looked
        /// at. For example, an HttpRequestException wrapping a WebException with status
        /// ProtocolError gives false.
        /// </summary>
        private bool CheckHasConnectionError()
        {
            // WebExceptions with Statuses
            var webException = ErrorDetails as WebException ?? ErrorDetails?.FindInnerException<WebException>();
            if (webException != null)
            {
                // These statuses mean the transport failed. Any other status, such as
                // ProtocolError where the server answered with an error, counts as not a
                // connection problem.
                switch (webException.Status)
                {
                    case WebExceptionStatus.NameResolutionFailure:
                    case WebExceptionStatus.ConnectFailure:
                    case WebExceptionStatus.ReceiveFailure:
                    case WebExceptionStatus.SendFailure:
                    case WebExceptionStatus.PipelineFailure:
                    case WebExceptionStatus.RequestCanceled:
                    case WebExceptionStatus.ConnectionClosed:
                    case WebExceptionStatus.Timeout:
                    case WebExceptionStatus.UnknownError:
                        return true;
                    default:
                        return false;
                }
            }

            // HttpRequestExceptions with no specific information
            var httpRequestException = ErrorDetails as HttpRequestException ?? ErrorDetails?.FindInnerException<HttpRequestException>();
            if (httpRequestException != null)
            {
                // An HttpRequestException without a WebException carries no status, so any such
                // exception is treated as a connectivity failure.
                return true;
            }

            var taskCanceledException = ErrorDetails as TaskCanceledException ?? ErrorDetails?.FindInnerException<TaskCanceledException>();
            if (taskCanceledException != null)
            {
                // HttpClient reports timeouts as TaskCanceledException, so every cancellation is
                // counted as a connection error.
                return true;
            }

            // A result that carries only an ErrorMessage has HasError true but HasConnectionError
            // false.
            return false;
        }
    }

    /// <summary>
    /// Represents the results of a request to the ThunderCloud web service, which also includes a data model of
    /// the response body.
    /// </summary>
    public class ThunderCloudServiceResult<TData> : ThunderCloudServiceResult
    {
        /// <summary>
        /// Data is stored whether or not there is an error, so check HasError before trusting it.
        /// </summary>
        public ThunderCloudServiceResult(TData data, string errorMessage = null, Exception errorDetails = null) : base(errorMessage, errorDetails)
        {
            Data = data;
        }

        /// <summary>
        /// The data returned from the service.
        /// </summary>
        public TData Data { get; }
    }
}
