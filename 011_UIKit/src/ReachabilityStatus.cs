/// <summary>
/// Network state carried by ReachabilityEventArgs.
/// </summary>
public enum ReachabilityStatus
{
    NotReachable,
    Wifi
}
