/*
 * UDP client that connects by address string and port or by endpoint, with an optional timeout,
 * and raises Received for incoming data.
 */
using System;
using System.Threading.Tasks;
using System.Net;

namespace Garvelin.Components.Network
{
    public interface IUdpClient
    {
        event EventHandler<UpdDataReceivedEventArgs> Received;

        Task ConnectAsync(string ip, int port, TimeSpan timeout = default(TimeSpan));
        Task ConnectAsync(IPEndPoint ipEndPoint, TimeSpan timeout = default(TimeSpan));

        void Disconnect();
    }
}
