using System;

namespace Garvelin.Components.Common
{
    /// <summary>
    /// A GPS fix is itself a Location, so the Location property returns this same object.
    /// </summary>
    public class GpsData : Location
    {

        public GpsData(DateTime date, double latitude, double longitude, float alitude,
            float speedKnots, float trackingDegrees,
            float horizontalAccuracyMeters = 0, float verticalAccuracyMeters = 0)
            : base(latitude, longitude, alitude)
        {
            // Any time is turned to UTC; an Unspecified time is treated as local during the
            // conversion.
            Date = DateTime.SpecifyKind(date.ToUniversalTime(), DateTimeKind.Utc);
            Speed = new Speed(speedKnots, SpeedUnit.Knots);
            TrackingBearing = new Bearing(trackingDegrees, BearingUnit.Degrees);
            // An accuracy of 0 is the default when the receiver gives none.
            HorizontalAccuracy = horizontalAccuracyMeters;
            VerticalAccuracy = verticalAccuracyMeters;
        }

        public bool Equal(GpsData obj)
        {
            // MagneticVariation, tracking and accuracies are not compared, so fixes that differ
            // only in these count as equal.
            if (X == obj.X && Y == obj.Y && Speed == obj.Speed
                && Date == obj.Date && DirectionMagnetic == obj.DirectionMagnetic
                && AltitudeDistance == obj.AltitudeDistance && AltitudeMetres == obj.AltitudeMetres && Latitude == obj.Latitude)
            {
                return true;
            }
            return false;
        }

        public Location Location
        {
            get { return this; }
        }

        /// <summary>
        /// Magnetic variation at this GPS location. Negative is East.
        /// </summary>
        public double MagneticVariation { get;  private set; }

        /// <summary>
        /// Speed
        /// </summary>
        public Speed Speed { get; private set; }

        /// <summary>
        /// Direction of tracking
        /// </summary>
        public Bearing TrackingBearing { get; private set; }

        /// <summary>
        /// Magnetic direction
        /// </summary>
        public Double DirectionMagnetic { get; private set; }

        /// <summary>
        /// Date in UTC format
        /// </summary>
        public System.DateTime Date { get; private set; }

        /// <summary>
        /// Valid GPS data
        /// </summary>
        public bool Valid
        {
            // Always true for every instance.
            get { return true; }
        }

        /// <summary>
        /// Tracking
        /// </summary>
        public float Tracking
        {
            get
            {
                return TrackingBearing.Degrees;
            }
        }

        /// <summary>
        /// Horizontal Accuracy in meters
        /// </summary>
        public float HorizontalAccuracy { get; private set; }

        /// <summary>
        /// Vertical Accuracy in meters
        /// </summary>
        public float VerticalAccuracy { get; private set; }
    }
}
