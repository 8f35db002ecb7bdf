// Stand-in for System.Device.Location (System.Device.dll, not in Mono): a location with its time.
namespace System.Device.Location
{
    public class GeoPosition<T>
    {
        public GeoPosition(DateTimeOffset timestamp, T location)
        {
            Timestamp = timestamp;
            Location = location;
        }

        public DateTimeOffset Timestamp { get; private set; }

        public T Location { get; private set; }
    }
}
