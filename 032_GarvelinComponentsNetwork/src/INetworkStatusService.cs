/*
 * Contract that reports whether the network is currently connected.
 */
namespace Garvelin.Components.Network
{
    public interface INetworkStatusService
    {
        bool IsConnected { get; }
    }
}
