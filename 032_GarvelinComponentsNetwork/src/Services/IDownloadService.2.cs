/*
 * Contract for fetching a URL as text, raw bytes or a file, and for posting a string, with both
 * async and blocking forms. The string calls take a nullable cancellation token, while the byte
 * and file calls take an optional progress callback instead.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Garvelin.Components.Network.Services
{
    public interface IDownloadService
    {
        /// <summary>
        /// The default of default(CancellationToken?) is null, not CancellationToken.None.
        /// </summary>
        Task<string> DownloadStringTaskAsync(string address, System.Threading.CancellationToken? cancellationToken = default(System.Threading.CancellationToken?));

        byte[] DownloadRawData(string url, System.Action<long, long> progressCallback = null);

        Task<byte[]> DownloadRawDataAsync(
            string url,
            System.Action<long, long> progressCallback = null);

        Task<IObbetixHttpWebResponse> DownloadFileAsync(
            string url,
            string filename,
            IDictionary<string, string> requestParams = null,
            System.Action<long, long> progressCallback = null);

        IObbetixHttpWebResponse DownloadFile(
            string url,
            string filename,
            IDictionary<string, string> requestParams = null,
            System.Action<long, long> progressCallback = null);

        /// <summary>
        /// mimeType may be null; DownloadService then sends text/plain.
        /// </summary>
        Task<string> UploadStringTaskAsync(
            string address,
            string data,
            string mimeType = null,
            CancellationToken? cancellationToken = null);
    }
}
