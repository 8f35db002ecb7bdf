using System;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using System.Collections.Generic;

namespace Garvelin.Components.Common
{

    /// <summary>
    ///     Represents an (x,y) point on a plane to an accuracy of approximately 15 decimal places, provided
    ///     fixed point maths are used on the underlying value being represented by X and Y - such as spherical
    ///     mercator coordinates.
    /// </summary>
    [Serializable]
    public class PrecisionPoint
    {
        private double _x;
        private double _y;

        /// <summary>
        ///     Creates a new instance of PrecisionPoint from the specified PointF structure.
        /// </summary>
        public PrecisionPoint FromPointF(PointF point)
        {
            return new PrecisionPoint(point.X, point.Y);
        }

        /// <summary>
        ///     Creates a new instance of PrecisionPoint with specified X and Y values. 
        /// </summary>
        public PrecisionPoint(double x, double y)
        {
            _x = x;
            _y = y;
        }

        /// <summary>
        ///     Creates a new instance of PrecisionPoint with X and Y values based
        ///     on the specified PointF structure.
        /// </summary>
        public PrecisionPoint(PointF pt)
        {
            _x = pt.X;
            _y = pt.Y;
        }

        /// <summary>
        /// Parses a string containing a representation of a latitude/longitude coordinate.
        /// Supports the format (LAT,LON) or degrees, minutes, seconds + compass heading for each.
        /// </summary>
        /// <param name="stringInLatLongFormat"></param>
        /// <returns>A PrecisionPoint on success, or null on failure</returns>
        public static PrecisionPoint FromDMS(string stringInLatLongFormat)
        {

            // Latitude degrees take exactly two digits and longitude two or three. Each is
            // followed by optional minute digits, up to three second digits and a compass letter.
            // The whole string must match, with nothing before or after.
            Regex dmsInLocationFormat = new Regex(@"^(?<latdeg>[0-9]{2,2})(?<latmin>[0-9]{2,2})?(?<latsec>[0-9]{0,3})(?<latcompass>[NS])(?<longdeg>[0-9]{2,3})(?<longmin>[0-9]{2,2})?(?<longsec>[0-9]{0,3})(?<longcompass>[EW])$");
            Match dmsFormatMatch = dmsInLocationFormat.Match(stringInLatLongFormat);

            // supports ddmmssXdddmmssY where ss and mm are optional in each set and X = N or S and Y = E or W
            if (dmsFormatMatch.Success)
            {
                var latDeg = int.Parse(dmsFormatMatch.Groups["latdeg"].Value);
                var latMin = dmsFormatMatch.Groups["latmin"].Success ? int.Parse(dmsFormatMatch.Groups["latmin"].Value) : 0;
                // Seconds may be absent from the text. An empty group leaves them at zero.
                int latSec = 0;
                if (dmsFormatMatch.Groups["latsec"].Success && dmsFormatMatch.Groups["latsec"].Value.Length > 0)
                {
                    latSec = int.Parse(dmsFormatMatch.Groups["latsec"].Value);
                }
                var latCompass = dmsFormatMatch.Groups["latcompass"].Value;


                var longDeg = int.Parse(dmsFormatMatch.Groups["longdeg"].Value);
                var longMin = dmsFormatMatch.Groups["longmin"].Success ? int.Parse(dmsFormatMatch.Groups["longmin"].Value) : 0;
                int longSec = 0;
                if (dmsFormatMatch.Groups["longsec"].Success && dmsFormatMatch.Groups["longsec"].Value.Length > 0)
                {
                    longSec = int.Parse(dmsFormatMatch.Groups["longsec"].Value);
                }
                var longCompass = dmsFormatMatch.Groups["longcompass"].Value;

                // In this format X holds the longitude and Y the latitude, each signed by its
                // compass letter.
                return new PrecisionPoint(DMSToDegrees(longDeg, longMin, longSec, longCompass), DMSToDegrees(latDeg, latMin, latSec, latCompass));
            }

            // supports X.yyy E.zzz
            Match latLongPix = Regex.Match(stringInLatLongFormat, @"(?<LatitudeDirection>[\+\-NS])?(?<Latitude>\d+\.\d+)\s+(?<LongitudeDirection>[\+\-EW])?(?<Longitude>\d+\.\d+)", RegexOptions.IgnoreCase);
            if (latLongPix.Success)
            {
                var latitude = double.Parse(latLongPix.Groups["Latitude"].Value, System.Globalization.CultureInfo.InvariantCulture);
                var longitude = double.Parse(latLongPix.Groups["Longitude"].Value, System.Globalization.CultureInfo.InvariantCulture);
                // Only S or a minus sign makes the latitude negative. N, a plus sign or no prefix
                // leave it positive.
                if (latLongPix.Groups["LatitudeDirection"].Value.ToUpperInvariant() == "S" || latLongPix.Groups["LatitudeDirection"].Value == "-")
                {
                    latitude = latitude * -1;
                }
                if (latLongPix.Groups["LongitudeDirection"].Value.ToUpperInvariant() == "W" || latLongPix.Groups["LongitudeDirection"].Value == "-")
                {
                    longitude = longitude * -1;
                }
                return new PrecisionPoint(longitude, latitude);
            }

            // Neither format matched, so callers must check for null.
            return null;
        }

        /// <summary>
        /// Converts from degrees, minutes, seconds format to decimal degrees.
        /// </summary>
        /// <param name="degrees"></param>
        /// <param name="minutes"></param>
        /// <param name="seconds"></param>
        /// <param name="direction"></param>
        /// <returns></returns>
        private static double DMSToDegrees(double degrees, double minutes, double seconds, string direction)
        {
            // Only the first letter of direction is checked, ignoring case. Example: 51, 30, 36
            // with S gives 51 + 0.5 + 0.01 = 51.51, negated to -51.51.
            double toReturn = degrees;
            toReturn = toReturn + (minutes / 60);
            toReturn = toReturn + (seconds / 3600);
            // N/E is always plus sign so we will ignore N and E
            if (direction.StartsWith("W", StringComparison.InvariantCultureIgnoreCase) || direction.StartsWith("S", StringComparison.InvariantCultureIgnoreCase))
            {
                toReturn = toReturn * (-1);
            }
            return toReturn;
        }

        /// <summary>
        ///     Gets the x-coordinate of this PrecisionPoint structure. 
        /// </summary>
        /// <returns>
        ///     The x-coordinate of this <see cref="PrecisionPoint"/> structure.
        /// </returns>
        [XmlIgnore]
        public double X
        {
            get { return _x; }
            set { _x = value; }
        }

        /// <summary>
        ///     Gets the y-coordinate of this PrecisionPoint structure. 
        /// </summary>
        /// <returns>
        ///     The y-coordinate of this <see cref="PrecisionPoint"/> structure.
        /// </returns>
        [XmlIgnore]
        public double Y
        {
            get { return _y; }
            set { _y = value; }
        }

        /// <summary>
        ///     Gets a value that indicates whether this PrecisionPoint structure has zero 
        ///     values for its x and y coordinates.
        /// </summary>
        /// <returns>
        ///     This property returns true when this <see cref="PrecisionPoint"/> structure has 
        ///     both an x-coordinate and a y-coordinate of zero; otherwise, it returns false.
        /// </returns>
        public bool IsEmpty
        {
            // A real point at 0,0 also counts as empty.
            get { return ((X == 0) && (Y == 0)); }
        }

        /// <summary>
        ///     Returns a string that represents this Point.
        /// </summary>
        /// <returns>
        ///     A string that represents this Point.
        /// </returns>
        public override string ToString()
        {
            return string.Format("X={0}, Y={1}", X, Y);
        }

        /// <summary>
        ///     Converts an IList of precision points into a list of 'floating points'
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        public static IList<PointF> ConvertList(IList<PrecisionPoint> list)
        {
            // Every element must be non-null. Narrowing to float keeps only about seven
            // significant digits, so large values such as mercator coordinates lose fine detail.
            var precisionList = new List<PointF>(list.Count);
            for (int i = 0; i < list.Count; i++)
            {
                precisionList.Add(new PointF((float)list[i].X, (float)list[i].Y));
            }
            return precisionList;
        }

        /// <summary>
        ///     Converts a floating point point into a precision point
        /// </summary>
        /// <param name="pt"></param>
        /// <returns></returns>
        public static implicit operator PrecisionPoint(PointF pt)
        {
            return new PrecisionPoint(pt);
        }

        /// <summary>
        ///     Converts the specified <see cref="PrecisionPoint"/> to <see cref="PointF"/>. 
        /// </summary>
        /// <returns>
        ///     The <see cref="PointF"/> this method returns.
        ///     
        ///     Note! This could result in a loss of precision!
        /// </returns>
        public PointF ToPointF()
        {
            return new PointF((float)_x, (float)_y);
        }

        /// <summary>
        ///     Translates the given PrecisionPoint.
        /// </summary>
        /// <returns>
        ///     The translated PrecisionPoint.
        /// </returns>
        public static PrecisionPoint operator +(PrecisionPoint pointA, PrecisionPoint pointB)
        {
            // These operators always build a new point and leave both operands unchanged. A null
            // operand throws.
            return new PrecisionPoint(pointA.X + pointB.X, pointA.Y + pointB.Y);
        }

        /// <summary>
        ///     Translates a PrecisionPoint by a given PrecisionPoint.
        /// </summary>
        /// <returns>
        ///     The translated PrecisionPoint.
        /// </returns>
        public static PrecisionPoint operator -(PrecisionPoint pointA, PrecisionPoint pointB)
        {
            return new PrecisionPoint(pointA.X - pointB.X, pointA.Y - pointB.Y);
        }

        /// <summary>
        ///     Multiplies the given PrecisionPoint.
        /// </summary>
        /// <returns>
        ///     The multiplied PrecisionPoint.
        /// </returns>
        public static PrecisionPoint operator *(PrecisionPoint pointA, double value)
        {
            return new PrecisionPoint(pointA.X * value, pointA.Y * value);
        }

        /// <summary>
        ///     Divides the given PrecisionPoint.
        /// </summary>
        /// <returns>
        ///     The divided PrecisionPoint.
        /// </returns>
        public static PrecisionPoint operator /(PrecisionPoint pointA, double value)
        {
            // Dividing by zero follows double rules and yields infinity or NaN rather than
            // throwing.
            return new PrecisionPoint(pointA.X / value, pointA.Y / value);
        }

    }
}
