/*
 * Finds a free port by briefly binding a TcpListener to it, then serves that port with an
 * HttpListener on a background task. The task passes requests to the handler one at a time and
 * closes each response afterwards. ReadBody and Reply let handlers read and write UTF-8 bodies.
 * Dispose closes the listener, which makes GetContext throw and ends the loop.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace Garvelin.MissionControl.Tests
{
    /// <summary>
    /// An HttpListener on 127.0.0.1 and a free port; each request goes to the handler, then the
    /// response is closed.
    /// </summary>
    internal sealed class LocalHttpServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();

        public LocalHttpServer(Action<HttpListenerContext> handler)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Url = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/";
            probe.Stop();

            _listener.Prefixes.Add(Url);
            _listener.Start();
            Task.Run(() =>
            {
                while (_listener.IsListening)
                {
                    HttpListenerContext context;
                    // GetContext throws once the listener is closed, and returning ends the
                    // serving task.
                    try { context = _listener.GetContext(); } catch { return; }
                    // The response is closed in a finally block, so the client gets its reply even
                    // when the handler throws.
                    try { handler(context); } finally { context.Response.Close(); }
                }
            });
        }

        public string Url { get; }

        public static string ReadBody(HttpListenerRequest request)
        {
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8)) return reader.ReadToEnd();
        }

        public static void Reply(HttpListenerResponse response, int status, string body, string contentType = "application/json")
        {
            var bytes = Encoding.UTF8.GetBytes(body);
            response.StatusCode = status;
            response.ContentType = contentType;
            // The content length is set from the encoded byte count before the body is written.
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
        }

        public void Dispose() => _listener.Close();
    }
}
