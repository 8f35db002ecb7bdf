/*
 * Task-based TCP client operations: connect to an IP or DNS endpoint, receive a block of bytes,
 * send bytes and get back an int, and disconnect. Every async call accepts a cancellation token.
 */
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace Garvelin.Components.Network
{
    public interface ITcpClientHandler
    {
        bool IsConnected { get; }

        EndPoint RemoteEndPoint { get; }

        Task Connect(IPEndPoint ip, CancellationToken cancellationToken = default);
        Task Connect(DnsEndPoint dns, CancellationToken cancellationToken = default);
        Task<byte[]> Receive(CancellationToken cancellationToken = default);
        Task<int> Send(byte[] data, CancellationToken cancellationToken = default);

        void Disconnect();
    }
}
