using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Text;
using System.Text.RegularExpressions;
using System.Globalization;

namespace Garvelin.Components.Common
{
    /// <summary>
    /// A position in lat/lon with altitude, in Geodectic coordinates!!!!!! NEVER containes procejted geodictic coordinates
    /// </summary>
    [Serializable]
    public class Location : PrecisionPoint
    {
        /// <summary>
        /// The altitude in metres
        /// </summary>
        protected float _altitudeMetres;

        /// <summary>
        /// Gets the location with interpolation.
        /// </summary>
        /// <param name="locations">The locations.</param>
        /// <returns></returns>
        public static IList<Location> Interpolate(ICollection<Location> locations)
        {
            // Keeps the first point, then only points where the bearing from the last kept point
            // turns by more than 1 degree. The final point is always kept. Empty input gives an
            // empty list. Capacity starts at half the input count.
            IList<Location> inputTracks = new List<Location>(locations.Count / 2);

            Location lastLocation = null;
            Location newLocation = null;
            Bearing? prevBearing = null;

            foreach (var location in locations)
            {
                if (lastLocation == null)
                {
                    lastLocation = location;
                    inputTracks.Add(location);
                    continue;
                }
                // Measured from the last kept point, not the previous input point, so a gentle
                // curve builds up until it passes 1 degree.
                var curBearing = Garvelin.Components.Common.CalculationService.GetBearing(lastLocation, location);

                // The second point only seeds the reference bearing and is not kept by the loop
                // itself.
                if (prevBearing == null)
                {
                    prevBearing = curBearing;
                }
                else
                {
                    var bearingChange = curBearing - prevBearing.Value;
                    // A turn of more than 1 degree either way keeps the point and resets both
                    // references.
                    if (Math.Abs(bearingChange.Degrees) > 1f)
                    {
                        lastLocation = location;
                        prevBearing = curBearing;
                        inputTracks.Add(location);
                    }
                }
                newLocation = location;
            }

            // A single-point input leaves newLocation null, so nothing more is added.
            if (newLocation != null) //Last point needs to be added
            {
                if (inputTracks.Count > 0)
                {
                    // Stops the final point being added twice when the loop already kept it.
                    if (inputTracks[inputTracks.Count - 1] != newLocation)
                    {
                        inputTracks.Add(newLocation);
                    }
                }
            }
            // Writes to the console on every call.
            Console.WriteLine("Interpolated in: {0}, out: {1}", locations.Count, inputTracks.Count);
            return inputTracks;
        }

        /// <summary>
        /// Removes the locations in close proximity.
        /// </summary>
        /// <param name="locations">The locations.</param>
        /// <param name="metersPerPixel">The meters per pixel.</param>
        /// <returns></returns>
        public static IList<Location> RemoveLocationsInCloseProximity(ICollection<Location> locations, float metersPerPixel)
        {
            // Keeps the first point, then only points more than 3 pixels from the last kept one at
            // the given scale. The final point is always kept. Capacity starts at a quarter of the
            // input count.
            IList<Location> inputTracks = new List<Location>(locations.Count / 4);

            Location lastLocation = null;
            Location newLocation = null;
            float distance = 0f;
            foreach (var location in locations)
            {
                if (lastLocation == null)
                {
                    lastLocation = location;
                    inputTracks.Add(location);
                    continue;
                }

                var curDistance = Garvelin.Components.Common.CalculationService.DistanceBetween(lastLocation, location).Metres;

                // The first measured distance only seeds the state, so the second point is not
                // kept by the loop. If that distance is exactly 0 (a repeat of the first point),
                // the next point seeds again.
                if (distance == 0f)
                {
                    distance = curDistance;
                }
                else
                {
                    // With metersPerPixel 10, a point must be over 30 m away. Float division by
                    // zero gives infinity or NaN rather than throwing.
                    if (curDistance / metersPerPixel > 3f) //pixels
                    {
                        lastLocation = location;
                        distance = curDistance;
                        inputTracks.Add(location);
                    }
                }
                newLocation = location;
            }

            if (newLocation != null) //Last point needs to be added
            {
                if (inputTracks.Count > 0)
                {
                    if (inputTracks[inputTracks.Count - 1] != newLocation)
                    {
                        inputTracks.Add(newLocation);
                    }
                }
            }
            Console.WriteLine("RemoveLocationsInCloseProximity in: {0}, out: {1}", locations.Count, inputTracks.Count);
            return inputTracks;
        }
        
        /// <summary>
        /// Determines whether [is valid latitude] [the specified latitude].
        /// </summary>
        /// <param name="latitude">The latitude.</param>
        /// <returns>
        /// 	<c>true</c> if [is valid latitude] [the specified latitude]; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsValidLatitude(double latitude)
        {
            // Bounds are inclusive. NaN is rejected because every comparison with it is false.
            return latitude >= -90.0 && latitude <= 90.0;
        }

        /// <summary>
        /// Determines whether [is valid longitude] [the specified longitude].
        /// </summary>
        /// <param name="longitude">The longitude.</param>
        /// <returns>
        /// 	<c>true</c> if [is valid longitude] [the specified longitude]; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsValidLongitude(double longitude)
        {
            return longitude >= -180.0 && longitude <= 180.0;
        }

        /// <summary>
        /// Determines whether [is valid location] [the specified latitude].
        /// </summary>
        /// <param name="latitude">The latitude.</param>
        /// <param name="longitude">The longitude.</param>
        /// <returns>
        /// 	<c>true</c> if [is valid location] [the specified latitude]; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsValidLocation(double latitude, double longitude)
        {
            // Same inclusive bounds as the two single-axis checks combined.
            return latitude >= -90.0 && latitude <= 90.0 &&
                   longitude >= -180.0 && longitude <= 180.0;
        }

        /// <summary>
        /// Every branch yields the absolute difference without wrapping at 180, so 170 and -170
        /// give 340.
        /// </summary>
        public double GetLonDifference(Location other)
        {
            if (this.Longitude > 0 && other.Longitude > 0)
            {
                return Math.Abs(this.Longitude - other.Longitude);
            }
            if(this.Longitude > 0 && other.Longitude < 0)
            {
                return this.Longitude - other.Longitude;
            }
            if (this.Longitude < 0 && other.Longitude > 0)
            {
                return other.Longitude - this.Longitude;
            }
            return Math.Abs(this.Longitude - other.Longitude);
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="Location"/> class.
        /// </summary>
        public Location()
            : base(0, 0)
        {

        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Location"/> class.
        /// </summary>
        /// <param name="sourceLocation">The source location.</param>
        public Location(Location sourceLocation)
            : this(sourceLocation.Latitude, sourceLocation.Longitude, sourceLocation.AltitudeMetres)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Location"/> class.
        /// </summary>
        /// <param name="latDegrees">The lat degrees.</param>
        /// <param name="latMinutes">The lat minutes.</param>
        /// <param name="latSeconds">The lat seconds.</param>
        /// <param name="latDirection">The lat direction.</param>
        /// <param name="lngDegrees">The LNG degrees.</param>
        /// <param name="lngMinutes">The LNG minutes.</param>
        /// <param name="lngSeconds">The LNG seconds.</param>
        /// <param name="lngDirection">The LNG direction.</param>
        public Location(int latDegrees, int latMinutes, double latSeconds, CompassPoint latDirection, int lngDegrees, int lngMinutes, double lngSeconds, CompassPoint lngDirection)
            : this(ToDecimalDegress(latDegrees, latMinutes, latSeconds, latDirection), ToDecimalDegress(lngDegrees, lngMinutes, lngSeconds, lngDirection), 0.0f)
        {

        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Location"/> class.
        /// </summary>
        /// <param name="lat">The lat.</param>
        /// <param name="lon">The lon.</param>
        /// <param name="alt">The alt.</param>
        public Location(double lat, double lon, Distance alt)
            : this(lat, lon, alt.Metres)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Location"/> class.
        /// </summary>
        /// <param name="lat">Lat.</param>
        /// <param name="lon">Lon.</param>
        /// <param name="altitudeMetres">Alt.</param>
        public Location(double lat, double lon, float altitudeMetres = 0.0f)
            : base(lon, lat)
        {
            // PrecisionPoint takes (x, y), so longitude is passed as X and latitude as Y. Latitude
            // and Longitude map back onto them.
            _altitudeMetres = altitudeMetres;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Location"/> class.
        /// </summary>
        /// <param name="position">The position.</param>
        /// <param name="altitudeMetres">The altitude metres.</param>
        public Location(Location position, float altitudeMetres)
            : this(position.Latitude, position.Longitude, altitudeMetres)
        {
        }

        /// <summary>
        /// Parses the specified string to find a set of coordinates
        /// </summary>
        /// <param name="str">The STR.</param>
        /// <returns></returns>
        public static Location Parse(string str)
        {
            // Upper-casing lets hemisphere letters match in either case. A null str throws here.
            str = str.Trim().ToUpper();

            Console.WriteLine("Trying Decimal Degrees");
            // Patterns are tried in order and the first full match wins, so reordering them can
            // change how a string is read. Decimal degrees allow a hemisphere letter before or
            // after each number, e.g. "51.5N, 0.12W" gives 51.5, -0.12.
            var decimalDegreesMatch = Regex.Match(str, @"\A([NS]?)\s*([-|+]?\d+\.?\d*)\s*([NS]?)\s*[,|\s]\s*([EW]?)\s*([-|+]?\d+\.?\d*)\s*([EW]?)\s*\Z");

            if (decimalDegreesMatch.Success)
            {
                Console.WriteLine("Match");
                return new Location(ParseDecimalDegreesValue(decimalDegreesMatch, false), ParseDecimalDegreesValue(decimalDegreesMatch, true), 0.0f);
            }

            Console.WriteLine("Trying Degrees Mins Seconds");
            // Three numbers per coordinate, separated by symbols or spaces, e.g. 51°30'36"N gives
            // 51.51.
            Match degreesMinsSecsMatch = Regex.Match(str, @"\A([NS]?)\s*(\d+)\s*[°|\s]\s*(\d+)\s*['|\s]\s*(\d+\.?\d*)\s*[""|\s]?\s*([NS]?)\s*?[,|\s]\s*([WE]?)\s*(\d+)\s*[°|\s]\s*(\d+)\s*['|\s]\s*(\d+\.?\d*)\s*[""|\s]?\s*([WE]?)\Z");

            if (degreesMinsSecsMatch.Success)
            {
                Console.WriteLine("Match");
                return new Location(ParseDegreesMinsSecsValue(degreesMinsSecsMatch, false), ParseDegreesMinsSecsValue(degreesMinsSecsMatch, true), 0.0f);
            }

            Console.WriteLine("Trying Degrees Mins Seconds 2");
            // Fixed widths: three-digit degrees (latitude too), two-digit minutes and seconds,
            // which may be packed, e.g. "0513000N0000730W" gives 51.5, -0.125.
            Match degreesMinsSecsMatch2 = Regex.Match(str, @"\A([NS])?\s*([-|+]?\d{3})\s*(\d{2})\s*(\d{2}\.?\d*)\s*([NS])?\s*,?\s*([EW])?\s*([-|+]?\d{3})\s*(\d{2})\s*(\d{2}\.?\d*)\s*([EW])?\Z");

            if (degreesMinsSecsMatch2.Success)
            {
                Console.WriteLine("Match");
                return new Location(ParseDegreesMinsSecsValue2(degreesMinsSecsMatch2, false), ParseDegreesMinsSecsValue2(degreesMinsSecsMatch2, true), 0.0f);
            }

            Console.WriteLine("Trying Degrees Decimal Minutes");
            // Degrees plus decimal minutes of at least two digits, e.g. "51 30.5N 000 07.25W"
            // gives about 51.5083, -0.1208.
            Match degreesDecimalMinutesMatch = Regex.Match(str, @"\A([NS])?\s*(\d+)\s*[°|\s]?\s*(\d+\.?\d+?)\s*['|\s]?\s*([NS])?\s*[,|\s]?\s*([EW])?\s*(\d+)\s*[°|\s]\s*(\d+\.?\d+?)\s*['|\s]?\s*([EW])?\Z");

            if (degreesDecimalMinutesMatch.Success)
            {
                Console.WriteLine("Match");
                return new Location(ParseDegreesMinsValue(degreesDecimalMinutesMatch, false), ParseDegreesMinsValue(degreesDecimalMinutesMatch, true), 0.0f);
            }

            Console.WriteLine("Trying ICAO");
            // The empty groups keep the numbering the same as the decimal-minutes pattern, so
            // ParseDegreesMinsValue reads both. "5130N00007W" gives 51.5, about -0.1167.
            Match icaoLocationMatch = Regex.Match(str, @"\A()(\d{2})(\d{2})([NS])()(\d{3})(\d{2})([EW])\Z");

            if (icaoLocationMatch.Success)
            {
                Console.WriteLine("Match");
                return new Location(ParseDegreesMinsValue(icaoLocationMatch, false), ParseDegreesMinsValue(icaoLocationMatch, true), 0.0f);
            }

            // Null when no format matches. Callers must check for it.
            return null;
        }

        /// <summary>
        /// Parses the decimal degrees value.
        /// </summary>
        /// <param name="decimalDegreesMatch">The decimal degrees match.</param>
        /// <param name="asLongitude">if set to <c>true</c> [as longitude].</param>
        /// <returns></returns>
        private static double ParseDecimalDegreesValue(Match decimalDegreesMatch, bool asLongitude)
        {
            // Groups 1 to 3 hold latitude (leading letter, number, trailing letter) and 4 to 6
            // hold longitude.
            int captureOffset = asLongitude ? 4 : 1;
            CompassPoint? direction = ReadDirection(decimalDegreesMatch.Groups[captureOffset].Value, asLongitude);
            var coordinateValue = Double.Parse(decimalDegreesMatch.Groups[captureOffset + 1].Value, CultureInfo.InvariantCulture);

            // A leading letter takes precedence over a trailing one.
            if (direction == null)
                direction = ReadDirection(decimalDegreesMatch.Groups[captureOffset + 2].Value, asLongitude);

            // With no letter, N or E is used so the number keeps its own sign. "51.5S" gives
            // -51.5, and an unlettered "-51.5" stays -51.5.
            if (direction == null)
                direction = asLongitude ? CompassPoint.East : CompassPoint.North; //Default Value: E or N

            return GetDirectionMultiplier(direction.Value) * coordinateValue;
        }

        /// <summary>
        /// Parses the degrees mins secs value.
        /// </summary>
        /// <param name="degreesMinsSecsMatch">The degrees mins secs match.</param>
        /// <param name="asLongitude">if set to <c>true</c> [as longitude].</param>
        /// <returns></returns>
        private static double ParseDegreesMinsSecsValue(Match degreesMinsSecsMatch, bool asLongitude)
        {
            // Groups 1 to 5 hold latitude (letter, degrees, minutes, seconds, letter) and 6 to 10
            // hold longitude. Example: 51, 30, 36 gives 51 + 0.5 + 0.01 = 51.51.
            int captureOffset = asLongitude ? 6 : 1;
            CompassPoint? direction = ReadDirection(degreesMinsSecsMatch.Groups[captureOffset].Value, asLongitude);
            int degrees = Int32.Parse(degreesMinsSecsMatch.Groups[captureOffset + 1].Value);
            int minutes = Int32.Parse(degreesMinsSecsMatch.Groups[captureOffset + 2].Value);
            double seconds = Double.Parse(degreesMinsSecsMatch.Groups[captureOffset + 3].Value, CultureInfo.InvariantCulture);

            if (direction == null)
                direction = ReadDirection(degreesMinsSecsMatch.Groups[captureOffset + 4].Value, asLongitude);

            if (direction == null)
                direction = asLongitude ? CompassPoint.East : CompassPoint.North; //Default Value: E or N

            return GetDirectionMultiplier(direction.Value) * (degrees + (minutes / 60.0) + (seconds / 3600));
        }

        /// <summary>
        /// Parses the degrees mins secs value.
        /// </summary>
        /// <param name="degreesMinsSecsMatch">The degrees mins secs match.</param>
        /// <param name="asLongitude">if set to <c>true</c> [as longitude].</param>
        /// <returns></returns>
        private static double ParseDegreesMinsSecsValue2(Match degreesMinsSecsMatch, bool asLongitude)
        {
            int captureOffset = asLongitude ? 6 : 1;
            CompassPoint? direction = ReadDirection(degreesMinsSecsMatch.Groups[captureOffset].Value, asLongitude);
            int degrees = Int32.Parse(degreesMinsSecsMatch.Groups[captureOffset + 1].Value);
            int minutes = Int32.Parse(degreesMinsSecsMatch.Groups[captureOffset + 2].Value);
            double seconds = Double.Parse(degreesMinsSecsMatch.Groups[captureOffset + 3].Value, CultureInfo.InvariantCulture);

            if (direction == null)
                direction = ReadDirection(degreesMinsSecsMatch.Groups[captureOffset + 4].Value, asLongitude);

            if (direction == null)
                direction = asLongitude ? CompassPoint.East : CompassPoint.North; //Default Value: E or N

            double value = GetDirectionMultiplier(direction.Value);
            // Signed degrees are made positive so minutes and seconds add to the magnitude. "-051
            // 30 00" gives -51.5, not -50.5.
            if(degrees<0 || degreesMinsSecsMatch.Groups[captureOffset + 1].Value.StartsWith("-", StringComparison.Ordinal))
            {
                value *= -1;
                degrees = Math.Abs(degrees);
            }
            return value * (degrees + (minutes / 60.0) + (seconds / 3600));
        }

        /// <summary>
        /// Parses the degrees mins value.
        /// </summary>
        /// <param name="degreesMinsMatch">The degrees mins match.</param>
        /// <param name="asLongitude">if set to <c>true</c> [as longitude].</param>
        /// <returns></returns>
        private static double ParseDegreesMinsValue(Match degreesMinsMatch, bool asLongitude)
        {
            // Groups 1 to 4 hold latitude (letter, degrees, decimal minutes, letter) and 5 to 8
            // hold longitude. Minutes may be fractional: 30.5 adds about 0.5083.
            int captureOffset = asLongitude ? 5 : 1;
            CompassPoint? direction = ReadDirection(degreesMinsMatch.Groups[captureOffset].Value, asLongitude);
            int degrees = Int32.Parse(degreesMinsMatch.Groups[captureOffset + 1].Value);
            double minutes = Double.Parse(degreesMinsMatch.Groups[captureOffset + 2].Value, CultureInfo.InvariantCulture);

            if (direction == null)
                direction = ReadDirection(degreesMinsMatch.Groups[captureOffset + 3].Value, asLongitude);

            if (direction == null)
                direction = asLongitude ? CompassPoint.East : CompassPoint.North; //Default Value: E or N

            double value = GetDirectionMultiplier(direction.Value);

            if(degrees<0)
            {
                value *= -1;
                degrees = Math.Abs(degrees);
            }
            return value * (degrees + (minutes / 60));
        }

        /// <summary>
        /// Reads the direction.
        /// </summary>
        /// <param name="direction">The direction.</param>
        /// <returns></returns>
        private static CompassPoint? ReadDirection(string direction)
        {
            // Empty, whitespace or unknown text returns null rather than throwing.
            if (String.IsNullOrWhiteSpace(direction))
                return null;

            switch (direction.Trim().ToUpper())
            {
                case "N": return CompassPoint.North;
                case "S": return CompassPoint.South;
                case "E": return CompassPoint.East;
                case "W": return CompassPoint.West;
                default: return null;
            }
        }

        /// <summary>
        /// Reads the direction.
        /// </summary>
        /// <param name="direction">The direction.</param>
        /// <param name="expectLongitude">if set to <c>true</c> [expect longitude].</param>
        /// <returns></returns>
        private static CompassPoint? ReadDirection(string direction, bool expectLongitude)
        {
            // A letter for the other axis, such as E in a latitude slot, counts as absent, so the
            // trailing letter or the N/E default applies.
            CompassPoint? compassDirection = ReadDirection(direction);

            if (compassDirection == null)
                return null;

            if (expectLongitude && IsLongitude(compassDirection.Value))
                return compassDirection;

            else if (!expectLongitude && IsLatitude(compassDirection.Value))
                return compassDirection;

            return null;
        }

        /// <summary>
        /// Gets the direction multiplier.
        /// </summary>
        /// <param name="direction">The direction.</param>
        /// <returns></returns>
        private static int GetDirectionMultiplier(CompassPoint direction)
        {
            // Parse only passes values from ReadDirection or the N/E defaults, so the throw is
            // never reached from there.
            switch (direction)
            {
                case CompassPoint.North: return 1;
                case CompassPoint.East: return 1;
                case CompassPoint.South: return -1;
                case CompassPoint.West: return -1;
                default: throw new InvalidEnumArgumentException("Direction must be one of the four cardinal points, not '" + direction + "'");
            }
        }

        /// <summary>
        /// Determines whether the specified direction is longitude.
        /// </summary>
        /// <param name="direction">The direction.</param>
        /// <returns>
        /// 	<c>true</c> if the specified direction is longitude; otherwise, <c>false</c>.
        /// </returns>
        private static bool IsLongitude(CompassPoint direction)
        {
            return direction == CompassPoint.East || direction == CompassPoint.West;
        }

        /// <summary>
        /// Determines whether the specified direction is latitude.
        /// </summary>
        /// <param name="direction">The direction.</param>
        /// <returns>
        /// 	<c>true</c> if the specified direction is latitude; otherwise, <c>false</c>.
        /// </returns>
        private static bool IsLatitude(CompassPoint direction)
        {
            return direction == CompassPoint.North || direction == CompassPoint.South;
        }

        /// <summary>
        /// Gets or sets the latitude in degrees.
        /// </summary>
        /// <value>
        /// The latitude.
        /// </value>
        public double Latitude
        {
            // Latitude is the Y coordinate.
            get { return Y; }
            set { Y = value; }
        }

        /// <summary>
        /// Gets or sets the longitude in degrees.
        /// </summary>
        /// <value>
        /// The longitude.
        /// </value>
        public double Longitude
        {
            // Longitude is the X coordinate.
            get { return X; }
            set { X = value; }
        }

        /// <summary>
        /// Obslete in favour of AltitudeMetres
        /// </summary>
        /// <value>
        /// The altitude.
        /// </value>
        [Obsolete("Replaced with AltitudeMetres. Units should be specified or the Distance wrapper should be used.")]
        [XmlIgnore]
        public float Altitude
        {
            // Shares the field with AltitudeMetres. XmlIgnore keeps it out of XML, so the value is
            // written once.
            get { return _altitudeMetres; }
            set { _altitudeMetres = value; }
        }

        /// <summary>
        /// Gets or sets the altitude.
        /// </summary>
        /// <value>
        /// The distance.
        /// </value>
        public float AltitudeMetres
        {
            get { return _altitudeMetres; }
            set { _altitudeMetres = value; }
        }


        /// <summary>
        /// Parses the specified latitude decimal minute.
        /// </summary>
        /// <param name="latitudeDecimalMinutes">The latitude decimal minutes.</param>
        /// <param name="longitudeDecimalMinutes">The longitude decimal minutes.</param>
        /// <returns></returns>
        public static Location Parse(string latitudeDecimalMinutes, string longitudeDecimalMinutes)
        {
            // Each argument is packed DDMM.mm text parsed in invariant culture, e.g. "5130.5"
            // gives about 51.5083 and "-00007.25" about -0.1208.
            return new Location(DecimalMinutesToDecimalDegrees(Double.Parse(latitudeDecimalMinutes, CultureInfo.InvariantCulture)), DecimalMinutesToDecimalDegrees(Double.Parse(longitudeDecimalMinutes, CultureInfo.InvariantCulture)));
        }

        /// <summary>
        /// Converts the lat/lon co-ords from they're entered (and usually used) format into the decimal degrees (like Latitude,Longitude) format. These are the most reliable form of co-ordinates to display.
        /// </summary>
        /// <param name="decimalMinutesValue">The decimal minutes type value.</param>
        private static double DecimalMinutesToDecimalDegrees(double decimalMinutesValue)
        {
            // Works on the magnitude and reapplies the sign afterwards. 5130.5 / 100 = 51.305,
            // floor 51, remainder 30.5 minutes / 60 = 0.5083. Zero stays zero.
            int sign = Math.Sign(decimalMinutesValue);
            double degreesWithMinutes = (Math.Abs(decimalMinutesValue) / 100.0);
            double degreesValue = Math.Floor(degreesWithMinutes);
            double minutesValue = ((degreesWithMinutes - degreesValue) * 100.0) / 60;
            return (degreesValue + minutesValue) * sign;
        }

        /// <summary>
        /// Checks if two Location points have latlongs or alts that are within a specified rangle of each other
        /// </summary>
        /// <param name="l1">First Location</param>
        /// <param name="l2">Second Location</param>
        /// <param name="margin">A Margin to allow for in the easting, northing and altitude calculation</param>
        /// <returns>true if within range</returns>
        public static bool CheckEqualsWithinRange(Location l1, Location l2, double margin)
        {
            // Bounds are exclusive, so margin must be above zero for any pair to pass. One margin
            // applies to degrees and metres alike.
            return l1.X > (l2.X - margin) && l1.X < (l2.X + margin) &&
                   l1.Y > (l2.Y - margin) && l1.Y < (l2.Y + margin) &&
                   l1._altitudeMetres > (l2._altitudeMetres - margin) && l1._altitudeMetres < (l2._altitudeMetres + margin);
        }

        /// <summary>
        /// Converts the minutes seconds to decimal degrees.
        /// </summary>
        /// <param name="degrees">The degrees.</param>
        /// <param name="minutes">The minutes.</param>
        /// <param name="seconds">The seconds.</param>
        /// <param name="direction">The direction.</param>
        /// <returns></returns>
        public static double ToDecimalDegress(int degrees, int minutes, double seconds, CompassPoint direction)
        {
            // Degrees are expected unsigned; W or S negates the whole sum. 0°7'30"W gives -(0.1167
            // + 0.0083) = -0.125.
            double dResult = degrees;
            dResult = dResult + (minutes) / (60.0);
            dResult = dResult + seconds / 3600.0;
            if (direction == CompassPoint.West || direction == CompassPoint.South)
            {
                dResult = dResult * -1;
            }

            return dResult;
        }

        #region Internal Conversion
        private static void ToDMS(double decimalDegrees, bool isLatitude, out short degrees, out short minutes, out double seconds, out CompassPoint direction)
        {

            // Direction is taken from the sign before the value is made absolute. -0.125 as
            // longitude gives W, 0, 7, 30.
            if (decimalDegrees < 0.0)
                direction = isLatitude ? CompassPoint.South : CompassPoint.West;
            else
                direction = isLatitude ? CompassPoint.North : CompassPoint.East;

            decimalDegrees = Math.Abs(decimalDegrees);
            degrees = (short)Math.Floor(Math.Abs(decimalDegrees));
            decimalDegrees -= degrees;
            decimalDegrees *= 60;
            minutes = (short)Math.Floor(decimalDegrees);
            decimalDegrees -= minutes;
            // Seconds are rounded to 8 places to absorb floating-point residue from the
            // subtractions.
            seconds = Math.Round(decimalDegrees * 60, 8);
        }


        #endregion

        /// <summary>
        /// Returns a <see cref="System.String"/> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String"/> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            // Numbers use the current culture's format.
            return string.Format("Lat(Y)={0}, Lon(X)={1}, Alt(Z)={2}", Latitude, Longitude, AltitudeMetres);
        }

        /// <summary>
        /// Returns a <see cref="System.String"/> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String"/> that represents this instance.
        /// </returns>
        public string ToDecimalLatitudeLongitudeString()
        {
            return string.Format("{0}, {1}", Latitude, Longitude);
        }

        /// <summary>
        /// Returns a <see cref="System.String"/> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String"/> that represents this instance.
        /// </returns>
        public string ToString(int decimalPlaces, bool appendAltitude)
        {
            // Builds a format such as "0.000" for 3 places. A negative count throws from the
            // StringBuilder constructor.
            var zeros = new StringBuilder(decimalPlaces);
            for (int i = 0; i < decimalPlaces; i++)
            {
                zeros.Append('0');
            }

            string zeroDigits = zeros.ToString();
            return string.Format("Lat(Y)={0:0." + zeroDigits + "}, Lon(X)={1:0." + zeroDigits + "}", Latitude, Longitude) + (appendAltitude ? string.Format(", Alt(Z)={0:0." + zeroDigits + "}", AltitudeMetres) : "");
        }

        /// <summary>
        /// Copies this instance.
        /// </summary>
        /// <returns></returns>
        public Location Copy()
        {
            // Always returns a plain Location, so copying a GpsData drops its speed, date and
            // accuracy.
            return new Location(Latitude, Longitude, _altitudeMetres);
        }

        /// <summary>
        /// Determines whether this instance is valid.
        /// </summary>
        /// <returns>
        /// 	<c>true</c> if this instance is valid; otherwise, <c>false</c>.
        /// </returns>
        public bool IsValid
        {
            // Same inclusive bounds as IsValidLocation.
            get { return Latitude >= -90 && Latitude <= 90 && Longitude >= -180 && Longitude <= 180; }
        }

        /// <summary>
        /// Gets or sets the altitude.
        /// </summary>
        /// <value>
        /// The distance.
        /// </value>
        [XmlIgnore]
        public Distance AltitudeDistance
        {
            // A new Distance is built on every read. The setter keeps only the metres value.
            get { return new Distance(_altitudeMetres, DistanceUnit.Metres); }
            set
            {
                _altitudeMetres = value.Metres;
            }
        }

        /// <summary>
        /// Transforms to spherical mercator.
        /// </summary>
        /// <returns></returns>
        public PrecisionPoint ToSphericalMercator()
        {
            return SphericalMercator.LatLonToProjection(Latitude, Longitude, true);
        }

        /// <summary>
        /// Determines whether [is lat lon equal to] [the specified other].
        /// </summary>
        /// <param name="other">The other.</param>
        /// <param name="precision">The precision.</param>
        /// <returns>
        /// 	<c>true</c> if [is lat lon equal to] [the specified other]; otherwise, <c>false</c>.
        /// </returns>
        public bool IsLatLonEqualTo(Location other, double precision)
        {
            // Bounds are inclusive, so precision 0 is an exact match. Altitude is ignored, unlike
            // CheckEqualsWithinRange.
            return (Math.Abs(Latitude - other.Latitude) <= precision) && (Math.Abs(Longitude - other.Longitude) <= precision);
        }
    }
}
