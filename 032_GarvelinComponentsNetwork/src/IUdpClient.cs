/*
 * Contract for a UDP client that connects by address and port, or by endpoint, and raises Received
 * for incoming data.
 */
using System;
using System.Threading.Tasks;
using Garvelin.Components.Common;

namespace Garvelin.Components.Network
{
    public interface IUdpClient
    {
        event EventHandler<UpdDataReceivedEventArgs> Received;
        
        Task ConnectAsync(string ip, int port, TimeSpan timeout = default);
        Task ConnectAsync(System.Net.IPEndPoint ipEndPoint, TimeSpan timeout = default);
        void Disconnect();
    }
}
