/*
 * Reports through a single flag whether the network is connected.
 */
namespace Garvelin.Components.Network
{
    public interface INetworkStatusService
    {
        bool IsConnected { get; }
    }
}
