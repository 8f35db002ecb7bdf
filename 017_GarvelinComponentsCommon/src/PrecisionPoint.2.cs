using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Serialization;

namespace Garvelin.Components.Common
{
    //The PointF struct that comes bundled with .NET is limited by being 
    //single-precision floating point, which means we get accuracy of only about 7 significant digits 
    //(since it is a 32-bit floating point number). We need far more 
    //accuracy so that we can represent latitude and longitude with 
    //meter/millimeter level accuracy. Single-precision floating point is not well 
    //suited for geographic pinpointing, so instead of PointF we define this class.
    //This custom point class uses a double instead, giving us ~15-17 significant digits 
    //of accuracy.
    [Serializable()]
    public class PrecisionPoint
    {
        private double _x;
        private double _y;


        public PrecisionPoint FromPointF(PointF point)
        {
            return (new PrecisionPoint(point.X, point.Y));
        }

        /// <summary>
        /// Initializes a new instance of the PrecisionPoint class. Instead of
        /// having float as the x and y values like PointF, this constructor
        /// allows you to specify a double for both the x and y coordinate.
        /// </summary>
        /// <param name="x">The horizontal location of the point</param>
        /// <param name="y">The vertical location of the point</param>
        public PrecisionPoint(double x, double y)
        {
            _x = x;
            _y = y;
        }

        /// <summary>
        /// Initializes a new instance of the PrecisionPoint class.
        /// </summary>
        /// <param name="pt">The .NET PointF object that you want to convert to a PrecisionPoint</param>
        public PrecisionPoint(PointF pt)
        {
            _x = pt.X;
            _y = pt.Y;
        }

        /// <summary>
        /// Parses either packed degree-minute-second text or signed decimal text into a point with
        /// X as longitude and Y as latitude. Returns null when neither pattern matches.
        /// </summary>
        public static PrecisionPoint FromDMS(string stringInLatLongFormat)
        {
            //Test for degree minute second format
            Regex dms_expression = new Regex("^(?<latdeg>[0-9]{2,2})(?<latmin>[0-9]{2,2})?(?<latsec>[0-9]{0,3})(?<latcompass>[NS])(?<longdeg>[0-9]{2,3})(?<longmin>[0-9]{2,2})?(?<longsec>[0-9]{0,3})(?<longcompass>[EW])$");
            Match m1 = dms_expression.Match(stringInLatLongFormat);
            if (m1.Success)
            {
                int lat_deg = int.Parse(m1.Groups["latdeg"].Value);
                int lat_min = m1.Groups["latmin"].Success ? int.Parse(m1.Groups["latmin"].Value) : 0;
                int lat_sec = 0;
                if (m1.Groups["latsec"].Success && m1.Groups["latsec"].Value.Length > 0)
                {
                    lat_sec = int.Parse(m1.Groups["latsec"].Value);
                }
                string lat_dir = m1.Groups["latcompass"].Value;

                int long_deg = int.Parse(m1.Groups["longdeg"].Value);
                int long_min = m1.Groups["longmin"].Success ? int.Parse(m1.Groups["longmin"].Value) : 0;
                int long_sec = 0;
                if (m1.Groups["longsec"].Success && m1.Groups["longsec"].Value.Length > 0)
                {
                    long_sec = int.Parse(m1.Groups["longsec"].Value);
                }
                string long_dir = m1.Groups["longcompass"].Value;


                double lat = DMSToDegrees(lat_deg, lat_min, lat_sec, lat_dir);
                double lng = DMSToDegrees(long_deg, long_min, long_sec, long_dir);
                // The order is swapped here: longitude becomes X and latitude becomes Y.
                return new PrecisionPoint(lng, lat);
            }
            else
            {
                // This pattern has no anchors, so it takes the first decimal pair found anywhere
                // in the text. Both numbers must contain a decimal point.
                Match m2 = Regex.Match(stringInLatLongFormat, @"(?<LatitudeDirection>[\+\-NS])?(?<Latitude>\d+\.\d+)\s+(?<LongitudeDirection>[\+\-EW])?(?<Longitude>\d+\.\d+)", RegexOptions.IgnoreCase);
                if (m2.Success)
                {
                    double lat = double.Parse(m2.Groups["Latitude"].Value, CultureInfo.InvariantCulture);
                    double lng = double.Parse(m2.Groups["Longitude"].Value, CultureInfo.InvariantCulture);
                    // The sign is applied only from the captured prefix. A missing prefix leaves
                    // the value positive.
                    if (m2.Groups["LatitudeDirection"].Value.ToUpperInvariant() == "S" || m2.Groups["LatitudeDirection"].Value == "-")
                    {
                        lat = lat * -1;
                    }
                    if (m2.Groups["LongitudeDirection"].Value.ToUpperInvariant() == "W" || m2.Groups["LongitudeDirection"].Value == "-")
                    {
                        lng = lng * -1;
                    }

                    return new PrecisionPoint(lng, lat);
                }
            }
            return null;
        }


        /// <summary>
        /// Degrees plus minutes/60 plus seconds/3600, negated for W or S. For example, 51 degrees
        /// 30 minutes 0 seconds N gives 51 + 30/60 = 51.5, and the same value with S gives -51.5.
        /// </summary>
        private static double DMSToDegrees(double degrees, double minutes, double seconds, string direction)
        {
            double t = degrees;
            t += minutes / 60;
            t += seconds / 3600;
            if (direction.StartsWith("W", StringComparison.InvariantCultureIgnoreCase) || direction.StartsWith("S", StringComparison.InvariantCultureIgnoreCase))
            {
                t *= -1;
            }

            return t;
        }

        /// <summary>
        /// Gets or sets the horizontal value of this PrecisionPoint object.
        /// </summary>
        [XmlIgnore()]
        public double X
        {
            get { return _x; }
            set { _x = value; }
        }

        /// <summary>
        /// Gets or sets the vertical value of this PrecisionPoint object.
        /// </summary>
        [XmlIgnore()]
        public double Y
        {
            get { return _y; }
            set { _y = value; }
        }

        /// <summary>
        /// Gets a value indicating whether this PrecisionPoint is empty.
        /// </summary>
        public bool IsEmpty
        {
            // A point at exactly 0,0 reports as empty, even when that is a real coordinate.
            get { return (this.X == 0 && this.Y == 0); }
        }

        /// <summary>
        /// Converts this PrecisionPoint Object to a human readable string.
        /// </summary>
        /// <returns>A string that represents this PrecisionPoint.</returns>
        public override string ToString()
        {
            return string.Format("X={0}, Y={1}", this.X, this.Y);
        }

        /// <summary>
        /// Convert a list of PrecisionPoint objects to a list of .NET built-in PointF objects.
        /// </summary>
        /// <param name="list">The List of PrecisionPoint objects that will be converted
        /// to a list of PointF objects.</param>
        /// <returns>A list of PointF objects. Note that you only get the advantages
        /// of the precision when working with PrecisionPoint objects. .NET's PointF
        /// objects are still single-precision floating point.</returns>
        public static IList<PointF> ConvertList(IList<PrecisionPoint> list)
        {
            IList<PointF> converted = new List<PointF>(list.Count);
            for (int n = 0; n <= list.Count - 1; n++)
            {
                converted.Add(new PointF((float)list[n].X, (float)list[n].Y));
            }
            return converted;
        }

        /// <summary>
        /// This is implicit so a PointF can be passed wherever a PrecisionPoint is expected.
        /// Widening float to double loses nothing.
        /// </summary>
        public static implicit operator PrecisionPoint(PointF pt)
        {
            return new PrecisionPoint(pt.X, pt.Y);
        }

        public static PrecisionPoint operator +(PrecisionPoint pointA, PrecisionPoint pointB)
        {
            return new PrecisionPoint(pointA.X + pointB.X, pointA.Y + pointB.Y);
        }

        public static PrecisionPoint operator -(PrecisionPoint pointA, PrecisionPoint pointB)
        {
            return new PrecisionPoint(pointA.X - pointB.X, pointA.Y - pointB.Y);
        }

        public static PrecisionPoint operator *(PrecisionPoint pointA, double value)
        {
            return new PrecisionPoint(pointA.X * value, pointA.Y * value);
        }

        public static PrecisionPoint operator /(PrecisionPoint pointA, double value)
        {
            return new PrecisionPoint(pointA.X / value, pointA.Y / value);
        }

        public PointF ToPointF()
        {
            return (new PointF((float)_x, (float)_y));
        }
    }
}
