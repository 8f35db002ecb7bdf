/*
 * Carries the outcome of a service call as an optional error message and exception, with a generic
 * subclass that adds the returned data. HasConnectionError inspects the exception, or one nested
 * inside it, to tell network-level failures apart from other errors.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using OBBETIX.Standard.RESTServices.Extensions;

namespace Garvelin.Components.ThunderCloud.Client
{
	public class ThunderCloudServiceResult
	{
		public ThunderCloudServiceResult(string errorMessage = null, Exception errorDetails = null)
		{
			ErrorMessage = errorMessage;
			ErrorDetails = errorDetails;
		}


		/// <summary>
		/// Either a non-empty message or any exception counts as an error, so a result built with
		/// no arguments means success.
		/// </summary>
		public bool HasError => !string.IsNullOrEmpty(ErrorMessage) || ErrorDetails != null;

		public bool HasConnectionError => CheckHasConnectionError();

		public string ErrorMessage { get; }
		public Exception ErrorDetails { get; }


		/// <summary>
		/// A WebException decides alone by its status, even if an HttpRequestException or
		/// TaskCanceledException is also present; otherwise either of those two counts as a
		/// connection error. With no exception every lookup yields null and the result is false.
		/// </summary>
		private bool CheckHasConnectionError()
		{
			// See:
			// https://docs.microsoft.com/en-us/dotnet/api/system.net.webexception.status?view=netframework-4.6
			// https://docs.microsoft.com/en-us/dotnet/api/system.net.http.httprequestexception?view=netframework-4.6
			// https://docs.microsoft.com/en-gb/dotnet/api/system.threading.tasks.taskcanceledexception?view=netframework-4.6
			var webException = ErrorDetails as WebException ?? ErrorDetails?.FindInnerException<WebException>();
			if (webException != null)
			{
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
					// Statuses such as ProtocolError, where the server did answer, are not counted
					// as connection failures.
					default:
						return false;
				}
			}

			var requestException = ErrorDetails as HttpRequestException ?? ErrorDetails?.FindInnerException<HttpRequestException>();
			if (requestException != null)
				return true;

			var taskCanceledException = ErrorDetails as TaskCanceledException ?? ErrorDetails?.FindInnerException<TaskCanceledException>();
			if (taskCanceledException != null)
				return true;

			return false;
		}
	}

	public class ThunderCloudServiceResult<TData> : ThunderCloudServiceResult
	{
		public ThunderCloudServiceResult(TData data, string errorMessage = null, Exception errorDetails = null) : base(errorMessage, errorDetails)
		{
			Data = data;
		}

		public TData Data { get; }
	}
}
