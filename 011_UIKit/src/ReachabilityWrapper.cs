/*
 * Answers the network-status service by reading the shared Reachability2 instance's reachable
 * flag.
 */
using Garvelin.Components.Network;

public class ReachabilityWrapper : INetworkStatusService
{
    public bool IsConnected => Reachability2.Instance.IsReachable;
}
