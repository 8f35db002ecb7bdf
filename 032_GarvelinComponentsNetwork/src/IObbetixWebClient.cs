/*
 * Contract for building and sending HTTP requests. CreateRequest builds an IObbetixHttpWebRequest,
 * optionally with a byte body and request parameters. Send, SendRequest or GetContentSize then
 * execute it.
 */
using System;
using System.Collections.Generic;
using System.Net.WebSockets;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Connections;
using Microsoft.AspNetCore.SignalR.Client;

namespace Garvelin.Components.Network
{
    public interface IObbetixWebClient
    {
        IObbetixHttpWebRequest CreateRequest(string url, IDictionary<string, string> requestParams = null);

        IObbetixHttpWebRequest CreateRequest(string url, byte[] data, IDictionary<string, string> requestParams = null);

        Task<byte[]> SendRequest(IObbetixHttpWebRequest request, CancellationToken cancellationToken = default, Action<long, long> progressCallback = null);

        /// <summary>
        /// DownloadService checks IsSuccessStatusCode on the returned response itself rather than
        /// expecting an exception for error statuses.
        /// </summary>
        Task<IObbetixHttpWebResponse> Send(IObbetixHttpWebRequest request, CancellationToken cancellationToken = default, Action<long, long> progressCallback = null);

        Task<long> GetContentSize(IObbetixHttpWebRequest request, CancellationToken cancellationToken = default);

        Uri GetProxy(Uri url);
    }
}
