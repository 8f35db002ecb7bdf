/*
 * Event-driven TCP connection: callers call Connect, Disconnect and SendData. They learn of
 * connection, failure, disconnection, received bytes and sends through events, and the underlying
 * handler is exposed as Client.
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
