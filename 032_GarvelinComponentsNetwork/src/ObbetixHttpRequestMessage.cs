/*
 * Stores one request's URI, method, body, content type, headers, optional timeout in milliseconds
 * and optional download file path. Setting FilePath makes the client stream the reply to that file
 * instead of memory.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Garvelin.Components.Network
{
    /// <summary>
    /// Request data consumed by ObbetixHttpClient. Headers are stored by exact name.
    /// </summary>
    public class ObbetixHttpRequestMessage : IObbetixHttpWebRequest
    {
        private readonly IDictionary<string, string> _headers;

        public ObbetixHttpRequestMessage(Uri uri)
        {
            Uri = uri;
            _headers = new Dictionary<string, string>();
        }

        public IEnumerable<KeyValuePair<string, string>> Headers => _headers;

        public Uri Uri { get; set; }

        public string Method { get; set; }

        public string ContentType { get; set; }

        public int? Timeout { get; set; }

        public string UserAgent
        {
            // Looks up only the exact key "user-agent". A header added as "User-Agent" through
            // AddHeader is a separate entry and is not returned here.
            get => _headers.TryGetValue("user-agent", out string userAgent) ? userAgent : null;
            set => AddHeader("user-agent", value);
        }

        public long ContentLength => Content?.Length ?? 0;

        public byte[] Content { get; set; }

        public string FilePath { get; set; }

        /// <summary>
        /// Sets the value for the exact name, replacing any earlier value, so each name holds one
        /// value.
        /// </summary>
        public void AddHeader(string name, string value)
        {
            if (_headers.ContainsKey(name))
            {
                _headers[name] = value;
            }
            else
            {
                _headers.Add(name, value);
            }
        }

        /// <summary>
        /// Requests everything from the given offset onward; for example, 1000 gives "bytes=1000-",
        /// as used to resume a file download.
        /// </summary>
        public void AddRange(long range)
        {
            AddHeader("Range", $"bytes={range}-");
        }

        public void AddRange(long from, long to)
        {
            AddHeader("Range", $"bytes={from}-{to}");
        }

        public Stream GetRequestStream()
        {
            // Wraps the body in a new stream, or an empty stream when Content is null.
            return new MemoryStream(Content ?? new byte[0]);
        }
    }
}
