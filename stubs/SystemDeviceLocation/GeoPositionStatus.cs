// Stand-in for System.Device.Location (System.Device.dll, not in Mono): the state of a watcher.
namespace System.Device.Location
{
    public enum GeoPositionStatus
    {
        Ready = 0,
        Initializing = 1,
        NoData = 2,
        Disabled = 3
    }
}
