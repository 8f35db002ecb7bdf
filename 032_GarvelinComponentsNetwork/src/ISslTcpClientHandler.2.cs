/*
 * Extends the TCP handler with a client-side SSL handshake against a named host.
 */
namespace Garvelin.Components.Network
{
    public interface ISslTcpClientHandler : ITcpClientHandler
    {
        void AuthenticateAsClient(string host);
    }
}
