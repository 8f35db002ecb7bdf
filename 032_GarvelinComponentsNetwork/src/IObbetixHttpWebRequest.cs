/*
 * Describes a mutable HTTP request: target, method, body as bytes, stream or file path, headers,
 * byte ranges, timeout and user agent.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Garvelin.Components.Network
{
    /// <summary>
    /// Created by IObbetixWebClient.CreateRequest. Headers is read-only, so headers are added only
    /// through AddHeader.
    /// </summary>
    public interface IObbetixHttpWebRequest
    {
        IEnumerable<KeyValuePair<string, string>> Headers { get; }

        Uri Uri { get; set; }

        string Method { get; set; }

        string ContentType { get; set; }

        /// <summary>
        /// There is no setter here, so callers cannot assign the length through this interface.
        /// </summary>
        long ContentLength { get; }

        byte[] Content { get; set; }

        string FilePath { get; set; }

        Stream GetRequestStream();

        void AddHeader(string name, string value);

        void AddRange(long range);

        void AddRange(long from, long to);
        
        /// <summary>
        /// The timeout is nullable, so a request may leave it unset.
        /// </summary>
        int? Timeout { get; set; }

        string UserAgent { get; set; }
    }
}
