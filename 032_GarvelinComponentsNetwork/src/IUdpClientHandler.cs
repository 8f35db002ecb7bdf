/*
 * Contract for receiving UDP datagrams with cancellation and for closing the handler.
 */
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace Garvelin.Components.Network
{
    public interface IUdpClientHandler
    {
        Task<UdpReceiveResult> ReceiveAsync(CancellationToken cancellationToken = default);

        void Close();
    }
}
