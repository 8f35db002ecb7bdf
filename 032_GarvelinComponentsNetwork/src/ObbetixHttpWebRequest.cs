/*
 * Wraps an HttpWebRequest built for one Uri, passing timeout, method, content type, headers, range
 * and proxy settings straight through to it. Setting Content only stores the bytes and updates
 * ContentLength, so the caller writes the body through GetRequestStream before calling
 * GetResponse. GetResponse wraps the result in ObbetixHttpWebResponse. FilePath is only held for
 * callers.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;

namespace Garvelin.Components.Network
{
    internal class ObbetixHttpWebRequest : IObbetixHttpWebRequest
    {
        private readonly HttpWebRequest _request;
        private readonly Uri _uri;
        private byte[] _content;
        private string _filePath;

        public ObbetixHttpWebRequest(Uri uri)
        {
            if (uri == null)
            {
                throw new ArgumentNullException("uri");
            }

            _uri = uri;
            // The as-cast yields null when the Uri's scheme makes WebRequest.Create return a
            // non-HTTP request, such as file or ftp, and the check below then throws.
            _request = WebRequest.Create(uri) as HttpWebRequest;

            if (_request == null)
            {
                throw new ArgumentNullException("_request");
            }
        }

        public int Timeout
        {
            get { return _request.Timeout; }
            set { _request.Timeout = value; }
        }

        public string Method
        {
            get { return _request.Method; }
            set { _request.Method = value; }
        }

        public string ContentType
        {
            get { return _request.ContentType; }
            set { _request.ContentType = value; }
        }

        public long ContentLength
        {
            get { return _request.ContentLength; }
            private set { _request.ContentLength = value; }
        }

        public byte[] Content
        {
            get { return _content; }
            // Keeps ContentLength in step with the array: null sets 0, and a 5-byte array sets 5.
            set
            {
                _content = value;
                if (_content == null)
                {
                    ContentLength = 0;
                }
                else
                {
                    ContentLength = _content.Length;
                }
            }
        }

        public string FilePath
        {
            get { return _filePath; }
            set { _filePath = value; }
        }

        public void ConfigureProxy(IWebProxyConfigurator configurator)
        {
            if (configurator != null)
            {
                configurator.Configure(_request, _uri);
            }
        }

        public Stream GetRequestStream()
        {
            return _request.GetRequestStream();
        }

        public IObbetixHttpWebResponse GetResponse()
        {
            return new ObbetixHttpWebResponse(_request.GetResponse());
        }

        public void AddHeader(string name, string value)
        {
            _request.Headers.Add(name, value);
        }

        /// <summary>
        /// HttpWebRequest.AddRange with one value sets a Range header of the form bytes=N-, which
        /// GetRange reads back.
        /// </summary>
        public void AddRange(int range)
        {
            _request.AddRange(range);
        }

        /// <summary>
        /// Reads the start offset back from the Range header: "bytes=100-" gives "100-", which is
        /// trimmed to "100" and parsed as 100. A missing header returns 0. A closed range such as
        /// "bytes=100-200" keeps its "-200", fails to parse and also returns 0.
        /// </summary>
        public int GetRange()
        {
            int value;
            string header = GetHeaderValue("Range");
            if (header != null)
            {
                header = header.TrimEnd('-');
            }
            if (int.TryParse(header, out value))
            {
                return value;
            }
            return 0;
        }

        /// <summary>
        /// Returns the text after the first '=' up to any second one, or null when the header is
        /// absent, empty or has no '='.
        /// </summary>
        private string GetHeaderValue(string name)
        {
            string value = null;

            if (_request.Headers.AllKeys.Contains(name))
            {
                value = _request.Headers[name];
            }

            if (!String.IsNullOrEmpty(value) && value.IndexOf('=') > -1)
            {
                return value.Split('=')[1];
            }

            return null;
        }       
    }
}
