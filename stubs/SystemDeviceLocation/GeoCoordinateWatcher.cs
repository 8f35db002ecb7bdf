// Stand-in for System.Device.Location (System.Device.dll of the .NET Framework, which Mono does not
// have): a watcher over no location provider.
using System;

namespace System.Device.Location
{
    /// <summary>
    /// A position watcher of a machine with no location provider: Start reports the status
    /// Disabled and no position ever arrives, so the program keeps its manual, demo or last stored
    /// location.
    /// </summary>
    public class GeoCoordinateWatcher : IDisposable
    {
        public GeoCoordinateWatcher(GeoPositionAccuracy desiredAccuracy)
        {
            Status = GeoPositionStatus.NoData;
        }

        public event EventHandler<GeoPositionStatusChangedEventArgs> StatusChanged;

        public event EventHandler<GeoPositionChangedEventArgs<GeoCoordinate>> PositionChanged;

        public GeoPositionStatus Status { get; private set; }

        public void Start()
        {
            Status = GeoPositionStatus.Disabled;
            StatusChanged?.Invoke(this, new GeoPositionStatusChangedEventArgs(Status));
        }

        public void Stop()
        {
            Status = GeoPositionStatus.NoData;
        }

        public void Dispose()
        {
            Stop();
        }
    }
}
