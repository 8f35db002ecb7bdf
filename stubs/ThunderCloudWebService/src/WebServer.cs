// Stand-in for the ThunderCloud web service, which is not in the commit (stubs/ThunderCloudWebService):
// the HTTP listener that hands each request to the handler of its path.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using ICSharpCode.SharpZipLib.Zip;

namespace ThunderCloudWebService
{
    /// <summary>
    /// An HttpListener on 127.0.0.1 and a port. Each request goes to the handler whose path prefix is
    /// the longest that starts the request's path (case-insensitive), then its response is closed; a
    /// request no handler takes is answered 404, a handler's exception 500.
    /// </summary>
    public sealed class WebServer
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly List<KeyValuePair<string, Action<HttpListenerContext>>> _handlers = new List<KeyValuePair<string, Action<HttpListenerContext>>>();

        public WebServer(int port)
        {
            BaseUrl = $"http://127.0.0.1:{port}/";
            _listener.Prefixes.Add(BaseUrl);
        }

        /// <summary>
        /// The address of the service, ending in a slash.
        /// </summary>
        public string BaseUrl { get; }

        /// <summary>
        /// Serves the same handlers over https on 127.0.0.1 and this port too; under Mono the
        /// listener reads its certificate from ~/.config/.mono/httplistener/{port}.cer and .pvk.
        /// </summary>
        public void ListenHttps(int port)
        {
            _listener.Prefixes.Add($"https://127.0.0.1:{port}/");
        }

        public void Map(string pathPrefix, Action<HttpListenerContext> handler)
        {
            _handlers.Add(new KeyValuePair<string, Action<HttpListenerContext>>(pathPrefix, handler));
        }

        public void Start()
        {
            _listener.Start();
            Task.Run(() =>
            {
                while (_listener.IsListening)
                {
                    HttpListenerContext context;
                    try
                    {
                        context = _listener.GetContext();
                    }
                    catch (Exception)
                    {
                        return;
                    }
                    Task.Run(() => Handle(context));
                }
            });
        }

        public void Stop()
        {
            _listener.Close();
        }

        private void Handle(HttpListenerContext context)
        {
            var path = context.Request.Url.AbsolutePath;
            try
            {
                var handler = _handlers.Where(h => path.StartsWith(h.Key, StringComparison.OrdinalIgnoreCase))
                    .OrderByDescending(h => h.Key.Length)
                    .Select(h => h.Value)
                    .FirstOrDefault();
                if (handler == null)
                {
                    Reply(context.Response, 404, "Not found: " + path, "text/plain");
                }
                else
                {
                    handler(context);
                }
                Console.WriteLine("{0:HH:mm:ss} {1} {2} {3}", DateTime.Now, context.Request.HttpMethod, path, context.Response.StatusCode);
            }
            catch (Exception ex)
            {
                Console.WriteLine("{0:HH:mm:ss} {1} {2} failed: {3}", DateTime.Now, context.Request.HttpMethod, path, ex);
                try
                {
                    Reply(context.Response, 500, ex.Message, "text/plain");
                }
                catch (Exception)
                {
                }
            }
            finally
            {
                context.Response.Close();
            }
        }

        public static void Reply(HttpListenerResponse response, int status, string body, string contentType = "application/json")
        {
            Reply(response, status, Encoding.UTF8.GetBytes(body), contentType + "; charset=utf-8");
        }

        public static void Reply(HttpListenerResponse response, int status, byte[] body, string contentType)
        {
            response.StatusCode = status;
            response.ContentType = contentType;
            response.ContentLength64 = body.Length;
            response.OutputStream.Write(body, 0, body.Length);
        }

        /// <summary>
        /// The XML as the web service's handlers send it: a zip archive whose one entry is the text in UTF-8.
        /// </summary>
        public static void ReplyZipped(HttpListenerResponse response, string xml)
        {
            ReplyZipped(response, "data.xml", Encoding.UTF8.GetBytes(xml), DateTime.Now);
        }

        /// <summary>
        /// A zip archive whose one entry holds the data, with its name and time.
        /// </summary>
        public static void ReplyZipped(HttpListenerResponse response, string name, byte[] data, DateTime time)
        {
            var output = new MemoryStream();
            using (var zip = new ZipOutputStream(output))
            {
                zip.PutNextEntry(new ZipEntry(name) { Size = data.Length, DateTime = time });
                zip.Write(data, 0, data.Length);
                zip.CloseEntry();
            }
            Reply(response, 200, output.ToArray(), "application/zip");
        }

        public static void Redirect(HttpListenerResponse response, string location)
        {
            response.StatusCode = 302;
            response.RedirectLocation = location;
        }

        /// <summary>
        /// The fields of a form-urlencoded request body.
        /// </summary>
        public static NameValueCollection ReadForm(HttpListenerRequest request)
        {
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
            {
                return HttpUtility.ParseQueryString(reader.ReadToEnd());
            }
        }
    }
}
