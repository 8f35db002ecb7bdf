/*
 * Holds a request in memory: URI, method, body bytes, content type, timeout in milliseconds, an
 * optional target file and headers, which ObbetixHttpClient turns into an HttpRequestMessage.
 */
using System;
using System.IO;
using System.Collections.Generic;

namespace Garvelin.Components.Network
{
    public class ObbetixHttpRequestMessage: IObbetixHttpWebRequest
    {
        /// <summary>
        /// Keys compare case-sensitively, so "user-agent" and "User-Agent" are separate entries;
        /// AddHeader replaces a value only on an exact key match.
        /// </summary>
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
            get
            {
                if (_headers.TryGetValue("user-agent", out string result))
                {
                    return result;
                }
                return null;
            }
            set
            {
                AddHeader("user-agent", value);
            }
        }

        public long ContentLength => Content?.Length ?? 0;
        public byte[] Content { get; set; }
        public string FilePath { get; set; }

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
        /// Open-ended range from the given byte offset; e.g. AddRange(500) sets bytes=500-,
        /// replacing any earlier Range header.
        /// </summary>
        public void AddRange(int range)
        {
            AddHeader("Range", $"bytes={range}-");
        }

        /// <summary>
        /// Both ends are inclusive: AddRange(0, 99) asks for the first 100 bytes.
        /// </summary>
        public void AddRange(int from, int to)
        {
            AddHeader("Range", $"bytes={from}-{to}");
        }

        public Stream GetRequestStream()
        {
            return new MemoryStream(Content ?? new byte[] { });
        }
    }
}
