/*
 * Event-driven contract for a TCP connection: connect by IP or DNS endpoint and send bytes, while
 * events report connection changes, received data and sent byte counts.
 */
using System;
using System.Net;

namespace Garvelin.Components.Network
{
    public interface ITcpClientConnection
    {
        event Action Connected;
        event Action<Exception> ConnectionFailed;
        event Action Disconnected;

        event Action<byte[]> DataReceived;
        event Action<int> DataSent;

        DateTime LastUsed { get; }

        bool IsConnected { get; }

        EndPoint RemoteEndPoint { get; }

        ITcpClientHandler Client { get; }

        void Connect(IPEndPoint ip);

        void Connect(DnsEndPoint dns);

        void Disconnect(bool raiseEvent = false);

        void SendData(byte[] data);
    }
}
