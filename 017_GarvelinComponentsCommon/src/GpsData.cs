using System;

namespace Garvelin.Components.Common
{
    /// <summary>
    /// Represents a position and associated data from a GPS
    /// </summary>
    public class GpsData : Location
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GpsData"/> class.
        /// </summary>
        /// <param name="date">The date.</param>
        /// <param name="latitude">The latitude.</param>
        /// <param name="longitude">The longitude.</param>
        /// <param name="alitude">The alitude in metres.</param>
        /// <param name="speedKnots">The speed in knots.</param>
        /// <param name="trackingDegrees">The tracking degrees.</param>
        /// <param name="horizontalAccuracyMeters">Horizontal accuracy in metres.</param>
        /// <param name="verticalAccuracyMeters">Vertical accuracy in metres.</param>
        public GpsData(DateTime date, double latitude, double longitude, float alitude, float speedKnots, float trackingDegrees, float horizontalAccuracyMeters = 0f, float verticalAccuracyMeters = 0f)
            : base(latitude, longitude, alitude)
        {
            // ToUniversalTime converts Local and Unspecified kinds (Unspecified is treated as
            // local), then the kind is forced to Utc, so Date is always on one clock for
            // comparison.
            Date = DateTime.SpecifyKind(date.ToUniversalTime(), DateTimeKind.Utc);
            Speed = new Speed(speedKnots, SpeedUnit.Knots);
            // Tracking returns this bearing's degrees.
            TrackingBearing = new Bearing(trackingDegrees, BearingUnit.Degrees); 
            HorizontalAccuracy = horizontalAccuracyMeters;
            VerticalAccuracy = verticalAccuracyMeters;
        }

        //GPS data is considered equal only if all properties are the same,
        //even its timestamp
        /// <summary>
        /// Determines whether the specified <see cref="GpsData" />, is equal to this instance.
        /// </summary>
        /// <param name="obj">The <see cref="GpsData" /> to compare with this instance.</param>
        /// <returns>
        ///   <c>true</c> if the specified <see cref="GpsData" /> is equal to this instance; otherwise, <c>false</c>.
        /// </returns>
        public bool Equal(GpsData obj)
        {
            // Accuracy, tracking bearing and magnetic variation take no part in this comparison.
            // Latitude is the same value as Y. obj must not be null.
            if (X == obj.X && Y == obj.Y && Speed == obj.Speed && Date == obj.Date && DirectionMagnetic == obj.DirectionMagnetic && AltitudeDistance == obj.AltitudeDistance && AltitudeMetres == obj.AltitudeMetres && Latitude == obj.Latitude)
            { return true; }
            return false;
        }
        
        /// <summary>
        /// Gets the location.
        /// </summary>
        /// <value>
        /// The location.
        /// </value>
        public Location Location
        {
            get
            {
                // Returns this instance itself, not a copy, so changes made through it alter this
                // reading.
                return this;
            }
        }
        
        /// <summary>
        /// Gets the magnetic variation, if any for the user's current location. Negative variation is East, anything else is west.
        /// </summary>
        /// <value>
        /// The magnetic variation.
        /// </value>
        public double MagneticVariation { get; private set; }

        /// <summary>
        /// Gets the speed in knots.
        /// </summary>
        /// <value>
        /// The speed.
        /// </value>
        public Speed Speed { get; private set; }

        /// <summary>
        /// Gets the tracking bearing.
        /// </summary>
        /// <value>
        /// The tracking bearing.
        /// </value>
        public Bearing TrackingBearing { get; private set; }
        /// <summary>
        /// Gets the direction of travel in degrees magnetic.
        /// </summary>
        /// <value>
        /// The direction magnetic.
        /// </value>
        public double DirectionMagnetic { get; private set; }

        /// <summary>
        /// Gets the date the reading was taken.
        /// </summary>
        /// <value>
        /// The date.
        /// </value>
        public DateTime Date { get; private set; }

        /// <summary>
        /// Determines whether this instance is valid.
        /// </summary>
        /// <returns>
        /// 	<c>true</c> if this instance is valid; otherwise, <c>false</c>.
        /// </returns>
        public bool Valid
        {
            // Always true, whatever the reading holds.
            get { return true; }
        }

        /// <summary>
        /// Gets the tracking in degrees magnetic.
        /// </summary>
        /// <value>
        /// The tracking.
        /// </value>
        public float Tracking
        {
            get
            {
                return TrackingBearing.Degrees;
            }
        }

        /// <summary>
        /// Gets the horizontal accuracy in metres.
        /// </summary>
        /// <value>
        /// The horizontal accuracy.
        /// </value>
        public float HorizontalAccuracy { get; private set; }

        /// <summary>
        /// Gets the vertical accuracy in metres.
        /// </summary>
        /// <value>
        /// The vertical accuracy.
        /// </value>
        public float VerticalAccuracy { get; private set; }
    }

}
