// Stand-in for System.Device.Location (System.Device.dll, not in Mono): the accuracy a watcher asks for.
namespace System.Device.Location
{
    public enum GeoPositionAccuracy
    {
        Default = 0,
        High = 1
    }
}
