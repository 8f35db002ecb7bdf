/*
 * Writes the form body into a memory stream as UTF-8 and returns its bytes, along with the
 * boundary the caller must put in the Content-Type header. Each part starts with "--" and the
 * boundary. The body ends with the boundary followed by "--".
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Text;

namespace Garvelin.Common
{
    /// <summary>
    /// Builds a multipart/form-data body: one part per request parameter, then the data as a
    /// file part.
    /// </summary>
    public class MultiPartFormUpload
    {
        public byte[] SetupMultipartRequest(NameValueCollection requestParams, byte[] data, out string boundary)
        {
            // A new GUID is used on each call, so the boundary is very unlikely to occur inside
            // the data.
            boundary = "----" + Guid.NewGuid().ToString("N");
            using (var body = new MemoryStream())
            {
                if (requestParams != null)
                {
                    foreach (string key in requestParams.Keys)
                    {
                        Write(body, string.Format("--{0}\r\nContent-Disposition: form-data; name=\"{1}\"\r\n\r\n{2}\r\n",
                            boundary, key, requestParams[key]));
                    }
                }

                if (data != null)
                {
                    Write(body, string.Format("--{0}\r\nContent-Disposition: form-data; name=\"file\"; filename=\"file\"\r\n" +
                                              "Content-Type: application/octet-stream\r\n\r\n", boundary));
                    // The data is copied raw, with no encoding, between the part headers and the
                    // closing CRLF.
                    body.Write(data, 0, data.Length);
                    Write(body, "\r\n");
                }

                Write(body, string.Format("--{0}--\r\n", boundary));
                return body.ToArray();
            }
        }

        private static void Write(Stream stream, string text)
        {
            var bytes = Encoding.UTF8.GetBytes(text);
            stream.Write(bytes, 0, bytes.Length);
        }
    }
}
