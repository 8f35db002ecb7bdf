/*
 * Describes an HTTP request's target, method, body, headers, byte ranges, timeout and user agent
 * without exposing the underlying transport.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Garvelin.Components.Network
{
    /// <summary>
    /// Transport-neutral request description built by IObbetixWebClient.CreateRequest and sent by
    /// its Send methods.
    /// </summary>
    public interface IObbetixHttpWebRequest
    {
        IEnumerable<KeyValuePair<string, string>> Headers { get; }

        Uri Uri { get; set; }

        string Method { get; set; }

        string ContentType { get; set; }

        long ContentLength { get; }

        byte[] Content { get; set; }

        /// <summary>
        /// DownloadService.DownloadFileAsync sets this to the destination file name instead of
        /// filling Content.
        /// </summary>
        string FilePath { get; set; }

        int? Timeout { get; set; }

        string UserAgent { get; set; }

        Stream GetRequestStream();

        void AddHeader(string name, string value);

        void AddRange(int range);

        void AddRange(int from, int to);
    }
}
