/*
 * Async, cancellable UDP receive that yields a UdpReceiveResult, plus a method to close the
 * handler.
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
