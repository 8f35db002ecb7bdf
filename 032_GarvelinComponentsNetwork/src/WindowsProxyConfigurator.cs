using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Garvelin.Components.Common;

namespace Garvelin.Components.Network
{
    /// <summary>
    /// Uses ProxyInUse when one is set, otherwise the system proxy (the Windows Internet Options
    /// settings).
    /// </summary>
    public class WindowsProxyConfigurator : IWebProxyConfigurator
    {
        private readonly ITalnotixLogManager _logger;

        public WindowsProxyConfigurator(ITalnotixLogManager logger)
        {
            _logger = logger;
        }

        /// <summary>
        /// Null means the system proxy.
        /// </summary>
        public WebProxy ProxyInUse { get; set; }

        public void Configure(HttpWebRequest request, Uri requestUri)
        {
            request.Proxy = GetProxy();
        }

        /// <summary>
        /// Makes the proxy the default for every HttpWebRequest and HttpClientHandler that sets
        /// none of its own.
        /// </summary>
        public void ConfigureDefault()
        {
            WebRequest.DefaultWebProxy = GetProxy();
        }

        /// <summary>
        /// Sends CONNECT for the target over a stream already open to the proxy and returns the
        /// proxy's reply, e.g. "HTTP/1.1 200 Connection established".
        /// </summary>
        public string ConnectProxy(string tag, NetworkStream networkStream, string targetHost, string targetPort)
        {
            byte[] connectBytes = Encoding.ASCII.GetBytes($"CONNECT {targetHost}:{targetPort} HTTP/1.1\r\nHost: {targetHost}:{targetPort}\r\n\r\n");
            networkStream.Write(connectBytes, 0, connectBytes.Length);
            networkStream.Flush();

            byte[] responseBytes = new byte[2048];
            int responseBytesRead = networkStream.Read(responseBytes, 0, responseBytes.Length);
            string response = Encoding.ASCII.GetString(responseBytes, 0, responseBytesRead);
            _logger.Log(TalnotixLogLevel.Debug, $"{tag} tunnel to {targetHost}:{targetPort}: {response}");
            return response;
        }

        /// <summary>
        /// Opens a connection to the target, through the proxy when one applies. Returns the
        /// proxy's reply to CONNECT, an empty string for a direct connection, or the error message
        /// when the connection fails.
        /// </summary>
        public string TestConnection(string targetHost, string targetPort)
        {
            Uri target = new Uri($"https://{targetHost}:{targetPort}");
            IWebProxy proxy = GetProxy();

            try
            {
                if (proxy == null || proxy.IsBypassed(target))
                {
                    using (new TcpClient(targetHost, int.Parse(targetPort)))
                    {
                        return string.Empty;
                    }
                }

                Uri proxyUri = proxy.GetProxy(target);
                using (TcpClient tcpClient = new TcpClient(proxyUri.DnsSafeHost, proxyUri.Port))
                {
                    return ConnectProxy(nameof(TestConnection), tcpClient.GetStream(), targetHost, targetPort);
                }
            }
            catch (Exception ex)
            {
                _logger.LogException($"{nameof(TestConnection)} to {targetHost}:{targetPort} failed", ex);
                return ex.Message;
            }
        }

        private IWebProxy GetProxy()
        {
            return ProxyInUse ?? WebRequest.GetSystemWebProxy();
        }
    }
}
