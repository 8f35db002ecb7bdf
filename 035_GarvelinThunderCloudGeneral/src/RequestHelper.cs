using System;
using System.Collections.Specialized;
using System.IO;
using System.Web;

namespace Garvelin.ThunderCloud.General
{
	public static class RequestHelper
	{
        private const string POST = "POST";
        private const string GET = "GET";
        private const string HEAD = "HEAD";
        private const string MULTIPART = "multipart";
        private const string FORMENCODED = "application/x-www-form-urlencoded";
        private const string APPZIP = "application/zip";

        /// <summary>
        /// Wraps the request so the same logic serves HttpRequest and HttpRequestBase callers.
        /// </summary>
        public static string GetParam(HttpRequest request, string name, Action<string> logger = null)
        {
            return GetParam(new HttpRequestWrapper(request), name, logger);
        }

        // Use this method instead of the QueryString collection of the HTTP Request
        // - only use the QueryString collection for GET or HEAD as... 
        // From https://msdn.microsoft.com/en-us/library/system.net.httpwebrequest.method%28v=vs.110%29.aspx
        //
        // "The request contains values that were submitted with an HTML form using the HTTP POST method. 
        // The parameters that follow the form action are encoded in the request body."
        // 
        // Thus 
        // POST - selects the form values, then the query string (unless MULTIPART FormData or APP_X_WWW_FORM_ENCODED)
        // GET/HEAD - only uses the QueryString
        // Otherwise return an empty string
        public static string GetParam(HttpRequestBase request, string name, Action<string> logger = null)
        {
            // Returns null when the name is absent from the chosen collection, but an empty string
            // for methods other than POST, GET or HEAD.
            string value;

            if (string.Compare(request.HttpMethod, POST, true) == 0)
            {
                // Content type may be missing, so it is treated as empty.
                string contentType = request.ContentType ?? string.Empty;

                // Math.Min keeps Substring in range for types shorter than "multipart". Split
                // drops parameters such as "; charset=UTF-8" before comparing.
                if (string.Compare(contentType.Substring(0, Math.Min(contentType.Length, MULTIPART.Length)), MULTIPART, true) == 0 ||
					string.Compare(contentType.Split(';')[0].Trim(), FORMENCODED, true) == 0)
                {
                    value = request.Form[name];
                }
                else
                {
                    // POST bodies of other types (e.g. JSON) are not parsed here, so only URL
                    // parameters can be read.
                    value = request.QueryString[name];
                    if (logger != null)
                    {
                        logger("WARNING: RequestHelper:GetParam - POST - '" + name + "' Param on URL for " + request.FilePath);
                    }
                }
            }
            else if (string.Compare(request.HttpMethod, GET, true) == 0 || string.Compare(request.HttpMethod, HEAD, true) == 0)
            {
                value = request.QueryString[name];
                if (logger != null)
                {
                    logger("WARNING: RequestHelper:GetParam - GET - '" + name + "' Param on URL for " + request.FilePath);
                }
            }
            else
            {
                value = string.Empty;
                if (logger != null)
                {
                    logger("WARNING: RequestHelper:GetParam - GET - '" + name + "' Param not found for " + request.FilePath);
                }
            }
            return value;
        }

        public static NameValueCollection GetParams(HttpRequest request)
        {
            return GetParams(new HttpRequestWrapper(request));
        }

        /// <summary>
        /// Same method and content-type rules as GetParam. Unsupported methods get an empty
        /// collection rather than null.
        /// </summary>
        public static NameValueCollection GetParams(HttpRequestBase request)
        {
            NameValueCollection values;
            if (string.Compare(request.HttpMethod, POST, true) == 0)
            {
                string contentType = request.ContentType ?? string.Empty;

                if (string.Compare(contentType.Substring(0, Math.Min(contentType.Length, MULTIPART.Length)), MULTIPART, true) == 0 ||
					string.Compare(contentType.Split(';')[0].Trim(), FORMENCODED, true) == 0)
                {
                    values = request.Form;
                }
                else
                {
                    values = request.QueryString;
                }
            }
            else if (string.Compare(request.HttpMethod, GET, true) == 0 || string.Compare(request.HttpMethod, HEAD, true) == 0)
            {
                values = request.QueryString;
            }
            else
            {
                values = new NameValueCollection();
            }

            return values;
        }

        // Read bytes from a Request
        // - will return raw data (but for Multipart form, only returns the first "form-data" section)
        public static byte[] GetData(HttpRequest request)
        {
            // Returns null for form-encoded POSTs, multipart POSTs without exactly one file, and
            // methods other than POST, GET or HEAD.
            byte[] data = null;

            if (string.Compare(request.HttpMethod, POST, true) == 0)
            {
                // Unlike GetParam, this match is case-sensitive, and ContentType must be non-null.
                if (request.ContentType.StartsWith(MULTIPART))
                {
                    if(request.Files.Count==1)
                        data = ReadFromStream(request.Files[0].InputStream);
                }
                else if(request.ContentType.Split(';')[0].Trim()!=FORMENCODED)
                {
                    data = ReadFromStream(request.InputStream);
                }
            }
            else if (string.Compare(request.HttpMethod, GET, true) == 0 || string.Compare(request.HttpMethod, HEAD, true) == 0)
            {
                data = ReadFromStream(request.InputStream);
            }
            return data;
        }

        // Read bytes from a Stream
        private static byte[] ReadFromStream(Stream stream)
        {
            // Requires a seekable stream. The int cast covers bodies up to about 2 GB.
            int length = (int)stream.Length;
            // Disposing the reader also closes the stream, so it cannot be read again afterwards.
            using (BinaryReader reader = new BinaryReader(stream))
            {
                return reader.ReadBytes(length);
            }
        }
    }
}
