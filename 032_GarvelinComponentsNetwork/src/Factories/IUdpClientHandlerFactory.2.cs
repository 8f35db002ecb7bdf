/*
 * Creates a UDP client handler for a given IPEndPoint.
 */
using System.Net;

namespace Garvelin.Components.Network.Factories
{
    public interface IUdpClientHandlerFactory
    {
        IUdpClientHandler Create(IPEndPoint ip);
    }
}
