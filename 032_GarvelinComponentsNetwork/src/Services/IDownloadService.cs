/*
 * Contract for simple HTTP transfers: string download and upload, raw byte download, and download
 * to a file, with optional progress callbacks. The raw and file methods each come in both blocking
 * and Task-based forms.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Garvelin.Components.Network;

namespace Garvelin.Components.Network.Services
{
    public interface IDownloadService
    {
        /// <summary>
        /// The cancellation token is nullable, and DownloadService treats null as
        /// CancellationToken.None.
        /// </summary>
        Task<string> DownloadStringTaskAsync(string address,
            CancellationToken? cancellationToken = null);

        byte[] DownloadRawData(string url, Action<long, long> progressCallback = null);

        Task<byte[]> DownloadRawDataAsync(string url, Action<long, long> progressCallback = null);

        Task<IObbetixHttpWebResponse> DownloadFileAsync(string url, string filename,
            IDictionary<string, string> requestParams = null, Action<long, long> progressCallback = null);

        IObbetixHttpWebResponse DownloadFile(string url, string filename,
            IDictionary<string, string> requestParams = null, Action<long, long> progressCallback = null);

        Task<string> UploadStringTaskAsync(string address, string data, string mimeType = null,
            CancellationToken? cancellationToken = null);
    }
}
