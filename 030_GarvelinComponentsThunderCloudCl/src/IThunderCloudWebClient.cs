using System;
using System.Collections.Specialized;
using System.Threading;
using System.Threading.Tasks;

namespace Garvelin.Components.ThunderCloud.Client
{
	/// <summary>
	/// Represents an event informing progress for a web call.
	/// </summary>
	public interface IThunderCloudWebClientProgress
	{
		/// <summary>
		/// Gets the user state for this progress event.
		/// </summary>
		object UserState { get; }

		/// <summary>
		/// Gets the total number of bytes to tranfer.
		/// </summary>
		int Total { get; }

		/// <summary>
		/// Gets the number of bytes transfered.
		/// </summary>
		int Current { get; }
	}

	/// <summary>
	/// Represents the response from a call to download or upload data/file.
	/// </summary>
	public interface IThunderCloudWebClientResponse
	{
		/// <summary>
		/// Gets the user state for the response.
		/// </summary>
		object UserState { get; }

		/// <summary>
		/// Gets if the call thown an exception.
		/// </summary>
		Exception Exception { get; }

		/// <summary>
		/// Gets the response bytes content.
		/// </summary>
		byte[] Data { get; }

		/// <summary>
		/// Throws exception if the response is not successful.
		/// </summary>
		void ThrowIfError();
	}

	/// <summary>
	/// Represents methods to manage all the operations to communicate to Thunder Cloud.
	/// </summary>
	public interface IThunderCloudWebClient
	{
		/// <summary>
		/// Authenticated fetch into memory. When paramsOnUrl is true, parameters go on the query
		/// string instead of the body.
		/// </summary>
		Task<IThunderCloudWebClientResponse> ObbetixDownloadData(string url, NameValueCollection requestParams = null, object userState = null, bool paramsOnUrl = false, CancellationToken cancellationToken = default(CancellationToken), Action<IThunderCloudWebClientProgress> progressCallback = null);
		/// <summary>
		/// Same fetch sent without user credentials, for anonymous feeds.
		/// </summary>
		Task<IThunderCloudWebClientResponse> ObbetixAnonymousDownloadData(string url, NameValueCollection requestParams = null, object userState = null, bool paramsOnUrl = false, CancellationToken cancellationToken = default(CancellationToken), Action<IThunderCloudWebClientProgress> progressCallback = null);
		/// <summary>
		/// Authenticated upload of raw bytes along with request parameters.
		/// </summary>
		Task<IThunderCloudWebClientResponse> ObbetixUploadData(string url, NameValueCollection requestParams, byte[] data, object userState = null, bool paramsOnUrl = false, CancellationToken cancellationToken = default(CancellationToken), Action<IThunderCloudWebClientProgress> progressCallback = null);
		/// <summary>
		/// Upload sent without user credentials.
		/// </summary>
		Task<IThunderCloudWebClientResponse> ObbetixAnonymousUploadData(string url, NameValueCollection requestParams, byte[] data, object userState = null, bool paramsOnUrl = false, CancellationToken cancellationToken = default(CancellationToken), Action<IThunderCloudWebClientProgress> progressCallback = null);
		/// <summary>
		/// Writes the response to filename; when resumable is true, a partial file can be continued
		/// rather than restarted.
		/// </summary>
		Task<IThunderCloudWebClientResponse> ObbetixDownloadFile(string url, string filename, NameValueCollection requestParams = null, object userState = null, bool paramsOnUrl = false, bool resumable = false, CancellationToken cancellationToken = default(CancellationToken), Action<IThunderCloudWebClientProgress> progressCallback = null);
		/// <summary>
		/// File download sent without user credentials.
		/// </summary>
		Task<IThunderCloudWebClientResponse> ObbetixAnonymousDownloadFile(string url, string filename, NameValueCollection requestParams = null, object userState = null, bool paramsOnUrl = false, bool resumable = false, CancellationToken cancellationToken = default(CancellationToken), Action<IThunderCloudWebClientProgress> progressCallback = null);
	}
}
