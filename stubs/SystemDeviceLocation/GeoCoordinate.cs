// Stand-in for System.Device.Location (System.Device.dll, not in Mono): a fix; NaN where unknown.
namespace System.Device.Location
{
    public class GeoCoordinate
    {
        /// <summary>
        /// Unlike System.Device, accepts latitude beyond ±90 and longitude beyond ±180 without
        /// throwing.
        /// </summary>
        public GeoCoordinate(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
            Altitude = double.NaN;
            HorizontalAccuracy = double.NaN;
            VerticalAccuracy = double.NaN;
            Speed = double.NaN;
            Course = double.NaN;
        }

        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public double Altitude { get; set; }
        public double HorizontalAccuracy { get; set; }
        public double VerticalAccuracy { get; set; }
        public double Speed { get; set; }
        public double Course { get; set; }
    }
}
