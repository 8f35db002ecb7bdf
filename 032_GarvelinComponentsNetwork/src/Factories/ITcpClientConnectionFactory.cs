/*
 * Creates plain or SSL TCP client connections, each capped at a maximum message size, with an
 * optional timeout that is TimeSpan.Zero when omitted.
 */
using System.Net.Sockets;
using Garvelin.Components.Network;

namespace Garvelin.Components.Network.Factories
{
    public interface ITcpClientConnectionFactory
    {
        ITcpClientConnection Create(
            AddressFamily addressFamily,
            int maxMessageSize,
            System.TimeSpan timeout = default(System.TimeSpan));

        ITcpClientConnection CreateSsl(SslTcpClientHandlerOptions options, int maxMessageSize, System.TimeSpan timeout = default(System.TimeSpan));
    }
}
