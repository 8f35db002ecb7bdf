using System;
using System.Collections.Generic;
using System.Drawing;

namespace Garvelin.Components.Common
{
    /// <summary>
    /// Geodesy on a spherical earth: great-circle distances, bearings and destination points, plus
    /// the angle conversions and plane helpers the map and route code share.
    /// </summary>
    public static class CalculationService
    {
        /// <summary>
        /// Mean earth radius in metres.
        /// </summary>
        public const double EarthRadiusMetres = 6371008.8;

        /// <summary>
        /// NATO mils in a full circle.
        /// </summary>
        private const float MilsPerCircle = 6400f;

        public static float ToRadians(float degrees)
        {
            return (float)(degrees * Math.PI / 180.0);
        }

        public static double ToRadians(double degrees)
        {
            return degrees * Math.PI / 180.0;
        }

        public static double ToDegrees(double radians)
        {
            return radians * 180.0 / Math.PI;
        }

        public static float MilsToDegrees(float mils)
        {
            return mils * 360f / MilsPerCircle;
        }

        public static float MilsToRadians(float mils)
        {
            return ToRadians(MilsToDegrees(mils));
        }

        /// <summary>
        /// Great-circle (haversine) distance between two locations; altitude is ignored.
        /// </summary>
        public static Distance DistanceBetween(Location from, Location to)
        {
            return new Distance((float)DistanceBetween(from.Longitude, from.Latitude, to.Longitude, to.Latitude), DistanceUnit.Metres);
        }

        /// <summary>
        /// Great-circle (haversine) distance in metres between two points given in degrees.
        /// </summary>
        public static double DistanceBetween(double fromLongitude, double fromLatitude, double toLongitude, double toLatitude)
        {
            double lat1 = ToRadians(fromLatitude);
            double lat2 = ToRadians(toLatitude);
            double dLat = lat2 - lat1;
            double dLon = ToRadians(toLongitude - fromLongitude);

            double a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2) + Math.Cos(lat1) * Math.Cos(lat2) * Math.Sin(dLon / 2) * Math.Sin(dLon / 2);
            return EarthRadiusMetres * 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));
        }

        /// <summary>
        /// Initial great-circle bearing from one location to another, 0 to 360 degrees from true north.
        /// </summary>
        public static Bearing GetBearing(Location from, Location to)
        {
            double lat1 = ToRadians(from.Latitude);
            double lat2 = ToRadians(to.Latitude);
            double dLon = ToRadians(to.Longitude - from.Longitude);

            double y = Math.Sin(dLon) * Math.Cos(lat2);
            double x = Math.Cos(lat1) * Math.Sin(lat2) - Math.Sin(lat1) * Math.Cos(lat2) * Math.Cos(dLon);
            double degrees = (ToDegrees(Math.Atan2(y, x)) + 360.0) % 360.0;
            return new Bearing(degrees, BearingUnit.Degrees);
        }

        /// <summary>
        /// The location reached by travelling the distance along a great circle that starts on the
        /// bearing. The start's altitude is kept.
        /// </summary>
        public static Location PointAtBearingFrom(Location start, Bearing bearing, Distance distance)
        {
            PrecisionPoint point = PointInDirectionAtDistance(start, bearing, distance.Metres);
            return new Location(point.Y, point.X, start.AltitudeMetres);
        }

        /// <summary>
        /// As <see cref="PointAtBearingFrom"/>, with the distance in metres; the point's X is the
        /// longitude and its Y the latitude.
        /// </summary>
        public static PrecisionPoint PointInDirectionAtDistance(Location start, Bearing bearing, double metres)
        {
            double angular = metres / EarthRadiusMetres;
            double theta = ToRadians((double)bearing.Degrees);
            double lat1 = ToRadians(start.Latitude);
            double lon1 = ToRadians(start.Longitude);

            double lat2 = Math.Asin(Math.Sin(lat1) * Math.Cos(angular) + Math.Cos(lat1) * Math.Sin(angular) * Math.Cos(theta));
            double lon2 = lon1 + Math.Atan2(Math.Sin(theta) * Math.Sin(angular) * Math.Cos(lat1), Math.Cos(angular) - Math.Sin(lat1) * Math.Sin(lat2));

            // Longitude back into -180..180.
            double longitude = (ToDegrees(lon2) + 540.0) % 360.0 - 180.0;
            return new PrecisionPoint(longitude, ToDegrees(lat2));
        }

        /// <summary>
        /// Where the fix will be after the given number of minutes at its speed and track.
        /// </summary>
        public static Location LocationFromCurrent(int minutes, GpsData gpsData)
        {
            Distance travelled = Distance.FromMeters(gpsData.Speed.MetresPerSecond * minutes * 60f);
            return PointAtBearingFrom(gpsData.Location, gpsData.TrackingBearing, travelled);
        }

        /// <summary>
        /// Slope (dy/dx) of the line through two points on a plane.
        /// </summary>
        public static double Gradient(PrecisionPoint a, PrecisionPoint b)
        {
            return (b.Y - a.Y) / (b.X - a.X);
        }

        /// <summary>
        /// Slope of a line at right angles to the line through two points on a plane.
        /// </summary>
        public static double PerpendicularGradient(PrecisionPoint a, PrecisionPoint b)
        {
            return -1.0 / Gradient(a, b);
        }

        /// <summary>
        /// Bounds of the points; top is the largest Y and bottom the smallest.
        /// </summary>
        public static void GetBounds(IEnumerable<PointF> points, out float left, out float right, out float top, out float bottom)
        {
            left = float.MaxValue;
            right = float.MinValue;
            top = float.MinValue;
            bottom = float.MaxValue;

            foreach (PointF point in points)
            {
                left = Math.Min(left, point.X);
                right = Math.Max(right, point.X);
                top = Math.Max(top, point.Y);
                bottom = Math.Min(bottom, point.Y);
            }
        }
    }
}
