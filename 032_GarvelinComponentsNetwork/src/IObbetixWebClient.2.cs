/*
 * Builds request objects from a URL, optional body bytes and parameters, then sends them. A send
 * returns either just the body bytes or a full response, and takes optional cancellation and a
 * progress callback with two long values.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Garvelin.Components.Network
{
    public interface IObbetixWebClient
    {
        IObbetixHttpWebRequest CreateRequest(string url, IDictionary<string, string> requestParams = null);

        IObbetixHttpWebRequest CreateRequest(string url, byte[] data, IDictionary<string, string> requestParams = null);

        Task<byte[]> SendRequest(
            IObbetixHttpWebRequest request,
            CancellationToken cancellationToken = default,
            Action<long, long> progressCallback = null);

        /// <summary>
        /// DownloadService uses this overload and checks IsSuccessStatusCode itself, so it gets the
        /// body of failed responses as well.
        /// </summary>
        Task<IObbetixHttpWebResponse> Send(
            IObbetixHttpWebRequest request,
            CancellationToken cancellationToken = default,
            Action<long, long> progressCallback = null);

        Task<long> GetContentSize(IObbetixHttpWebRequest request, CancellationToken cancellationToken = default);

        Uri GetProxy(Uri url);
    }
}
