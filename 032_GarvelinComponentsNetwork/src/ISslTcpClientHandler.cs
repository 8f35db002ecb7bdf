/*
 * TCP client handler extended with SSL client authentication for a host.
 */
using System.Net.Security;
using System.Security.Authentication;

namespace Garvelin.Components.Network
{
    public interface ISslTcpClientHandler : ITcpClientHandler
    {
        void AuthenticateAsClient(string host);
    }
}
