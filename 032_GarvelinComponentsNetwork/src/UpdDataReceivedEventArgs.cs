using System;
using System.Net;

namespace Garvelin.Components.Network
{
    /// <summary>
    /// One datagram raised by IUdpClient.Received: its bytes and the endpoint that sent it.
    /// </summary>
    public class UpdDataReceivedEventArgs : EventArgs
    {
        public UpdDataReceivedEventArgs(byte[] buffer, IPEndPoint remoteEndPoint)
        {
            Buffer = buffer;
            RemoteEndPoint = remoteEndPoint;
        }

        public byte[] Buffer { get; }

        public IPEndPoint RemoteEndPoint { get; }
    }
}
