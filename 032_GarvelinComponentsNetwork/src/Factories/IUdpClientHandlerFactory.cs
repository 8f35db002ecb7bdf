/*
 * Contract for creating an IUdpClientHandler for a given IP endpoint.
 */
using System.Net;
using System.Net.Sockets;

namespace Garvelin.Components.Network.Factories
{
    public interface IUdpClientHandlerFactory
    {
        IUdpClientHandler Create(IPEndPoint ip);
    }
}
