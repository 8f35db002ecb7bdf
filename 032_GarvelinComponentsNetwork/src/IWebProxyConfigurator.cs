/*
 * Contract for choosing a web proxy and applying it to requests, and for opening or testing a
 * connection to a target host through that proxy.
 */
using System.Net;
using System.Net.Sockets;

namespace Garvelin.Components.Network
{
    public interface IWebProxyConfigurator
    {
        WebProxy ProxyInUse { get; set; }

        void Configure(HttpWebRequest request, System.Uri requestUri);

        void ConfigureDefault();

        string ConnectProxy(string tag, NetworkStream networkStream, string targetHost, string targetPort);

        string TestConnection(string targetHost, string targetPort);
    }
}
