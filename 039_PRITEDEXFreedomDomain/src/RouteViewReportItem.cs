using System;
using Garvelin.Components.Common;

namespace PRITEDEX.Freedom.Domain
{
    /// <summary>
    /// Represents a record of the route view report.
    /// </summary>
    /// <remarks>The record holds the ATS position name, the latitude and longitude of the ATS position
    /// as well as the bearing and distance from the previous position, and finally the total distance
    /// travelled from the beginning of the route.</remarks>
    public class RouteViewReportItem
    {
        private readonly string _name;
        private readonly string _latitude;
        private readonly string _longitude;
        private readonly int _bearingDegrees;
        private readonly double _distance;
        private readonly double _distanceRemaining;


        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="name">ATS position name</param>
        /// <param name="latitude">Formated latitude string</param>
        /// <param name="longitude">Formated longitude string</param>
        /// <param name="bearing">Bearing the the previous ATS position</param>
        /// <param name="distance">Distance to the previous ATS position</param>
        /// <param name="distanceRemaining">Distance remaining to the end ATS position</param>
        public RouteViewReportItem(string name, string latitude, string longitude, Bearing bearing, double distance, double distanceRemaining)
        {
            // Latitude and longitude are kept as already formatted strings, so this record holds
            // no numeric position to calculate with.
            _name = name;
            _latitude = latitude;
            _longitude = longitude;
            // The bearing is rounded to the nearest whole degree: 89.5 rounds to 90 but 90.5 to
            // 90, as Math.Round uses banker's rounding by default.
            _bearingDegrees = (int)Math.Round(bearing.Degrees);
            // Both distances are stored as given with no unit conversion; Distance is to the
            // previous position and DistanceRemaining to the end of the route.
            _distance = distance;
            _distanceRemaining = distanceRemaining;
        }

        /// <summary>
        /// Gets the name.
        /// </summary>
        public string Name
        {
            get { return _name; }
        }

        /// <summary>
        /// Gets the latitude.
        /// </summary>
        public string Latitude
        {
            get { return _latitude; }
        }

        /// <summary>
        /// Gets the longitude.
        /// </summary>
        public string Longitude
        {
            get { return _longitude; }
        }

        /// <summary>
        /// Gets the bearing in degrees.
        /// </summary>
        public int Bearing
        {
            get { return _bearingDegrees; }
        }

        /// <summary>
        /// Gets the distance in meters
        /// </summary>
        public double Distance
        {
            get { return _distance; }
        }

        /// <summary>
        /// Gets the distance remaining in meters
        /// </summary>
        public double DistanceRemaining
        {
            get { return _distanceRemaining; }
        }
    }
}
