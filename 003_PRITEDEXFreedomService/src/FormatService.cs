/*
 * Turns a Location into display text in several coordinate formats and parses such text back into
 * a Location. For degree-based formats, a public method picks a template and a count of decimals
 * and fills the decimals in with string.Format. It then hands the result to
 * FormatCoordinate(string, Location) or FormatCoordinatePart(string, double), which split the
 * value into degrees, minutes and seconds and map template letters to argument indexes. Grid
 * formats (OSGB, MGRS, UTM, Irish grid and the OSRef-based northing/easting) go straight to
 * DotNetCoords or OrdnanceSurveyGridConvertor. ParseCoordinatePart scans degree text one character
 * at a time, and GetCoordinateFormatString supplies a regular expression for each format and axis.
 */
using System;
using PRITEDEX.Freedom.Domain;
using DotNetCoords;
using DotNetCoords.Datum;
using PRITEDEX.Freedom.Service.Formatting;
using Garvelin.Components.Common;

namespace PRITEDEX.Freedom.Service
{
    /// <summary>
    /// Every member is static and the only shared data are the constants below, so the methods can
    /// be called in any order.
    /// </summary>
    public static class FormatService
    {
       // normalise coordinate formats
       const string LAT_DECIMAL_FORMAT = @"ttt {{z}}{{d:00{0}}}";
       const string LAT_DEGREES_DECIMAL_MINS_FORMAT = @"{{p}} {{d:00}}° {{m:00{0}}}'";
       const string LAT_DEGREES_MINS_SECS_FORMAT = @"{{p}} {{d:00}}° {{m:00}}' {{s:00{0}}}''";
       /// <summary>
       /// Has no {0} slot, so the decimals string is dropped and the part always prints whole
       /// degrees, whole minutes and the hemisphere letter, e.g. 51.5 gives 5130N.
       /// </summary>
       const string LAT_DEGREES_MINS_ICAO_FPL = "{{d:00}}{{m:00}}{{p}}"; 

       // normalise coordinate formats
       const string LONG_DECIMAL_FORMAT = @"TTT {{Z}}{{D:000{0}}}";
       const string LONG_DEGREES_DECIMAL_MINS_FORMAT =   @"{{P}} {{D:000}}° {{M:00{0}}}'";
       const string LONG_DEGREES_MINS_SECS_FORMAT = @"{{P}} {{D:000}}° {{M:00}}' {{S:00{0}}}''";
       /// <summary>
       /// Three-digit degrees: -0.12 gives degrees 000, minutes 7.2 printed as 07 and hemisphere W,
       /// so 00007W.
       /// </summary>
       const string LONG_DEGREES_MINS_ICAO_FPL = "{{D:000}}{{M:00}}{{P}}";

        /// <summary>
        /// Decimal places chosen per format by FormatCoordinatePart(format, coordinate,
        /// isLatitude). The ICAO value has no effect because its templates have no {0} slot, and
        /// the OSGB value has no effect because grid formats return before the decimals are read.
        /// </summary>
        const int DEGREE_DECIMALS = 5;
        const int MINUTE_DECIMALS = 2;
        const int SECOND_DECIMALS = 0;
        const int OSGB_DECIMALS = 10;
        const int ICAO_FPL_DECIMALS = 11;
        const int MGRS_DECIMALS = 14;
        const int UTM_DECIMALS = 8;
        const int NORTHING_EASTING_DECIMALS = 6;

        /// <summary>
        /// Only picks a decimal count for the format and passes it on to the overload that takes
        /// dp. The latitude or longitude template is chosen there.
        /// </summary>
        public static string FormatCoordinatePart( CoordinateFormat format, Location coordinate, bool isLatitude )
        {
            var dp = 0;
            // A format with no case here keeps dp at 0, which gives whole numbers with no decimal
            // point.
            switch (format)
            {
                case CoordinateFormat.DegreesMinutes:
                    dp = DEGREE_DECIMALS;
                    break;
                case CoordinateFormat.DegreesDecimalMinutes:
                    dp = MINUTE_DECIMALS;
                    break;
                case CoordinateFormat.DegreesMinutesSeconds:
                    dp = SECOND_DECIMALS;
                    break;
                case CoordinateFormat.OSGB:
                    dp = OSGB_DECIMALS;
                    break;
                case CoordinateFormat.ICAO_FPL:
                    dp = ICAO_FPL_DECIMALS;
                    break;
                // MGRS, UTM and Northing_Easting have no part template. These counts therefore
                // become decimal places of a plain decimal-degree string, e.g. 14 places for MGRS.
                case CoordinateFormat.MGRS:
                    dp = MGRS_DECIMALS;
                    break;
                case CoordinateFormat.UTM:
                    dp = UTM_DECIMALS;
                    break;
                case CoordinateFormat.Northing_Easting:
                    dp = NORTHING_EASTING_DECIMALS;
                    break;
                // Irish grid reuses the OSGB count, which is likewise never read because the Irish
                // branch returns before dp is used.
                case CoordinateFormat.IrishGrid:
                    dp = OSGB_DECIMALS;
                    break;
            }
            return FormatCoordinatePart(format, dp, coordinate, isLatitude);
       }

        /// <summary>
        /// Gives a shorter text than FormatCoordinate for the same format. It uses fewer decimals
        /// or a coarser form, and for grids it uses shorter references.
        /// </summary>
        public static string FormatCoordinateShort(CoordinateFormat format, Location coordinate)
        {
            string returnValue = string.Empty;
            switch (format)
            {
                case CoordinateFormat.DegreesMinutes:
                    returnValue = FormatCoordinate(format, 2, coordinate);
                    break;
                case CoordinateFormat.DegreesDecimalMinutes:
                    // With 0 decimals the minutes print whole, e.g. 51.5, -0.12 gives N 51° 30' W
                    // 000° 07'.
                    returnValue = FormatCoordinate(CoordinateFormat.DegreesDecimalMinutes, 0, coordinate);
                    break;
                case CoordinateFormat.DegreesMinutesSeconds:
                    // Seconds are not shown in the short form; the DegreesDecimalMinutes template
                    // is used instead, so the output matches the case above.
                    returnValue = FormatCoordinate(CoordinateFormat.DegreesDecimalMinutes, 0, coordinate);
                    break;
                case CoordinateFormat.OSGB:
                    // Passes 6 to the convertor where FormatCoordinate passes OSGB_DECIMALS,
                    // giving the shorter OSGB string.
                    returnValue = OrdnanceSurveyGridConvertor.OsGridRefFromWgs84LatLon(coordinate.Latitude, coordinate.Longitude, 6);
                    break;
                case CoordinateFormat.ICAO_FPL:
                    // The ICAO branch of FormatCoordinate ignores dp, so the 2 here changes
                    // nothing.
                    returnValue = FormatCoordinate(format, 2, coordinate);
                    break;
                case CoordinateFormat.MGRS:
                    LatLng latLngMgrs = new LatLng(coordinate.Latitude,coordinate.Longitude);
                    returnValue = latLngMgrs.ToMGRSRef().ToString();
                    break;
                case CoordinateFormat.UTM:
                    LatLng latLngUtm = new LatLng(coordinate.Latitude,coordinate.Longitude);
                    // Coordinates the library rejects for UTM get a fixed message instead of a
                    // reference.
                    returnValue = latLngUtm.isValidUTMRef() ? latLngUtm.ToUtmRef().ToString() : "Outside UTM Grid";
                    break;
                case CoordinateFormat.Northing_Easting:
                    returnValue = FormatCoordinate(format, 2, coordinate);
                    break;
                case CoordinateFormat.IrishGrid:
                    LatLng latLngIrish = new LatLng(coordinate.Latitude, coordinate.Longitude, 0, WGS84Datum.Instance);
                    // Builds the Irish reference from a LatLng with an explicit WGS84 datum and
                    // height 0, and returns the six-figure form instead of the eleven-figure one.
                    returnValue = new IrishRef(latLngIrish).ToSixFigureString();
                    break;
                default:
                    // Unlisted formats fall back to decimal degrees with 2 places.
                    returnValue = FormatCoordinate(format, 2, coordinate);
                    break;
            }
            return returnValue;
        }

        
        /// <summary>
        /// Formats a full latitude and longitude pair. Grid and ICAO formats return at once and
        /// ignore dp. Degree formats combine the latitude and longitude templates with a space and
        /// finish in FormatCoordinate(string, Location).
        /// </summary>
        public static string FormatCoordinate(CoordinateFormat format, int dp, Location coordinate)
        {
            // A null coordinate yields an empty string here, before any conversion is attempted.
            if (coordinate == null) return string.Empty;

            // ReSharper disable JoinDeclarationAndInitializer
            string decimals = string.Empty;
            // Builds the suffix placed into the templates' {0}: dp 2 gives ".00", and dp 0 or
            // below leaves it empty, so values print as whole numbers.
            if (dp > 0)
            {
                decimals = new string('0', dp);
                decimals = '.' + decimals;
            }

			string formatString = String.Empty; 
            switch (format)
            {
                case CoordinateFormat.DegreesMinutes:
                    // DegreesMinutes uses the decimal-degree templates, e.g. with dp 5, 51.5,
                    // -0.12 gives Lat +51.50000 Lon -000.12000.
                    formatString = LAT_DECIMAL_FORMAT + ' ' + LONG_DECIMAL_FORMAT;
                    break;

                case CoordinateFormat.DegreesDecimalMinutes:
                    // With dp 2, 51.5, -0.12 gives N 51° 30.00' W 000° 07.20'.
                    formatString = LAT_DEGREES_DECIMAL_MINS_FORMAT + ' ' + LONG_DEGREES_DECIMAL_MINS_FORMAT;
                    break;

                case CoordinateFormat.DegreesMinutesSeconds:
                    // With dp 0, 51.5 gives N 51° 30' 00'' for the latitude part.
                    formatString = LAT_DEGREES_MINS_SECS_FORMAT + ' ' + LONG_DEGREES_MINS_SECS_FORMAT;
                    break;

                case CoordinateFormat.OSGB:
                    int decimalPlaces = 8;
                    decimalPlaces = OSGB_DECIMALS;
                    // Returns the grid reference alone; dp plays no part.
                    return OrdnanceSurveyGridConvertor.OsGridRefFromWgs84LatLon(coordinate.Latitude, coordinate.Longitude, decimalPlaces);

                case CoordinateFormat.ICAO_FPL:
                    // Built from its own degree and minute split, not from the templates, so dp is
                    // unused.
                    return FormatIcaoFlightPlanCoordinate(coordinate);

                case CoordinateFormat.MGRS:
                    LatLng latLngMgrs = new LatLng(coordinate.Latitude, coordinate.Longitude);
                    return latLngMgrs.ToMGRSRef().ToString();

                case CoordinateFormat.UTM:
                    LatLng latLngUtm = new LatLng(coordinate.Latitude, coordinate.Longitude);
                    return latLngUtm.isValidUTMRef() ? latLngUtm.ToUtmRef().ToString() : "Outside UTM Grid";

                case CoordinateFormat.Northing_Easting:
                    LatLng latLngUtm2 = new LatLng(coordinate.Latitude, coordinate.Longitude);
                    // Converts through the library's OSRef and returns its string form.
                    return latLngUtm2.ToOSRef().ToString();

                case CoordinateFormat.IrishGrid:
                    LatLng latLngIrish = new LatLng(coordinate.Latitude, coordinate.Longitude, 0, WGS84Datum.Instance);
                    // Same eleven-figure Irish reference as the part formatter returns.
                    return new IrishRef(latLngIrish).ToElevenFigureString(true);

                default:
                    // Unknown formats fall back to decimal degrees with the requested places.
                    formatString = LAT_DECIMAL_FORMAT + ' ' + LONG_DECIMAL_FORMAT;
                    break;
            }
            // The inner string.Format inserts the decimals and collapses the doubled braces. The
            // outer call maps letters to indexes and fills in the values.
            return FormatCoordinate(string.Format(formatString, decimals), coordinate);
       }

        /// <summary>
        /// Joins two degree and minute pairs into ddmmN followed by dddmmE, e.g. 51.5, -0.12 gives
        /// 5130N00007W.
        /// </summary>
        static string FormatIcaoFlightPlanCoordinate(Location coordinate)
        {
            Tuple<int, int> latDegMin = GetIcaoFlightPlanCoordinatePart(coordinate.Latitude);
            Tuple<int, int> lonDegMin = GetIcaoFlightPlanCoordinatePart(coordinate.Longitude);

            // Zero counts as N and E, because only values below zero give S or W.
            return string.Format("{0:00}{1:00}{2}{3:000}{4:00}{5}", 
                                    latDegMin.Item1, latDegMin.Item2, coordinate.Latitude < 0 ? 'S' : 'N',
                                    lonDegMin.Item1, lonDegMin.Item2, coordinate.Longitude < 0 ? 'W' : 'E');
        }

        /// <summary>
        /// Splits an angle into whole degrees and minutes rounded to the nearest whole minute,
        /// ignoring the sign.
        /// </summary>
        static Tuple<int, int> GetIcaoFlightPlanCoordinatePart(double latOrLon)
        {
            if (latOrLon < 0)
                latOrLon *= -1;
            int deg = (int)latOrLon;
            // Math.Round without a mode rounds halves to even, so 30.5 minutes becomes 30 and 31.5
            // becomes 32.
            int min = (int)System.Math.Round((latOrLon - deg) * 60);
            // Rounding can reach 60, which is carried into degrees: 51.995 gives 59.7 minutes,
            // rounded to 60, so the result is 52 degrees 0 minutes.
            if (min >= 60)
            {
                deg += 1;
                min = 0;
            }
            return new Tuple<int, int>(deg, min);
        }

        /// <summary>
        /// Formats just one axis. Grid formats cannot be split, so they return the whole reference
        /// whatever isLatitude says. Degree formats pick the latitude or longitude template and
        /// pass only that axis value on.
        /// </summary>
        public static string FormatCoordinatePart(CoordinateFormat format, int dp, Location coordinate, bool isLatitude)
        {
            // Grid formats cannot be split into parts, so the whole grid reference is returned.
            if ( format == CoordinateFormat.OSGB )
            {
                // Passes 8 to the convertor, against 10 in FormatCoordinate and 6 in the short
                // form.
                return OrdnanceSurveyGridConvertor.OsGridRefFromWgs84LatLon( coordinate.Latitude, coordinate.Longitude, 8 );
            }
            else if (format == CoordinateFormat.IrishGrid)
            {
                LatLng latLngIrish = new LatLng(coordinate.Latitude, coordinate.Longitude, 0, WGS84Datum.Instance);
                return new IrishRef(latLngIrish).ToElevenFigureString(true);
            }

            string decimals = string.Empty;
            // Same suffix rule as FormatCoordinate: dp 2 gives ".00", and 0 gives no decimal
            // point.
            if (dp > 0)
            {
                decimals = new string('0', dp);
                decimals = '.' + decimals;
            }

			var formatString = string.Empty; 
            // Latitude templates use lower-case letters and longitude templates use upper-case
            // ones. FormatCoordinatePart(string, double) fills both sets of slots from the one
            // value passed, so either template works.
            if (isLatitude)
            {
                switch (format)
                {
                    case CoordinateFormat.DegreesMinutes:
                        formatString = LAT_DECIMAL_FORMAT;
                        break;

                    case CoordinateFormat.DegreesDecimalMinutes:
                        formatString = LAT_DEGREES_DECIMAL_MINS_FORMAT;
                        break;

                    case CoordinateFormat.DegreesMinutesSeconds:
                        formatString = LAT_DEGREES_MINS_SECS_FORMAT;
                        break;
                    // The ICAO part template prints ddmm plus N or S whatever dp is, since it has
                    // no decimals slot.
                    case CoordinateFormat.ICAO_FPL:
                        formatString = LAT_DEGREES_MINS_ICAO_FPL;
                        break;
                    default:
                        formatString = LAT_DECIMAL_FORMAT;
                        break;
                }
                // Only the latitude value is passed on, so the output depends on nothing but that
                // angle.
                return FormatCoordinatePart(string.Format( formatString, decimals), coordinate.Latitude);
            }
            else
            {
                switch (format)
                {
                    case CoordinateFormat.DegreesMinutes:
                        formatString = LONG_DECIMAL_FORMAT;
                        break;

                    case CoordinateFormat.DegreesDecimalMinutes:
                        formatString = LONG_DEGREES_DECIMAL_MINS_FORMAT;
                        break;

                    case CoordinateFormat.DegreesMinutesSeconds:
                        formatString = LONG_DEGREES_MINS_SECS_FORMAT;
                        break;
                    case CoordinateFormat.ICAO_FPL:
                        formatString = LONG_DEGREES_MINS_ICAO_FPL;
                        break;
                    default:
                        formatString = LONG_DECIMAL_FORMAT;
                        break;
                }
                // Same as the latitude branch with the longitude value and the upper-case
                // templates, e.g. ICAO -0.12 gives 00007W.
                return FormatCoordinatePart(string.Format( formatString, decimals), coordinate.Longitude);
            }

       }

		/// <summary>
		/// Coordinate formatting.
		/// Users may supply a custom format to display
		/// the coordinate, in which case it is displayed
		/// as entered. Alternatively, the following predefined
		/// formats apply. Note that IDs are case sensitive
		/// (upper case 'm' replaces lower case 's', etc.)
		/// d=degree, m=minutes, s=seconds
		/// </summary>
		/// <param name="formatString"></param>
		/// <param name="coordinate">A coordinate</param>
		/// <returns></returns>
        public static string FormatCoordinate(string formatString, Location coordinate)
        {
            // Format data into floating point values.
            double fLat = System.Math.Abs(coordinate.Latitude);
            // Works on absolute values; the sign comes back only through the hemisphere and sign
            // characters chosen below.
            double fLon = System.Math.Abs(coordinate.Longitude);

            // Minutes come from the fractional degrees and seconds from the fractional minutes.
            // For example, 51.5125 gives 0.5125 × 60 = 30.75 minutes, and 0.75 × 60 = 45 seconds.
            double fLatMinutes = ( fLat - (int)fLat ) * 60;
            double fLonMinutes = ( fLon - (int)fLon ) * 60;

            double fLatSeconds = ( fLatMinutes- (int)fLatMinutes ) * 60;
            double fLonSeconds = ( fLonMinutes - (int)fLonMinutes ) * 60;

            // Round off to nearest 1/1000 second
            fLatSeconds = System.Math.Round(fLatSeconds, 3);
            // Rounding here removes floating-point noise from the subtraction and multiplication,
            // so values such as 44.9999999 print as 45.
            fLonSeconds = System.Math.Round(fLonSeconds, 3);
            fLatMinutes = System.Math.Round(fLatMinutes, 5);
            fLonMinutes = System.Math.Round(fLonMinutes, 5);
            fLat = System.Math.Round(fLat, 5);
            fLon = System.Math.Round(fLon, 5);

            // A value that rounding pushed to 60 or more is brought back below 60.
            if (fLatSeconds >= 60)
            {
                fLatSeconds -= 60;
            }
            if (fLatMinutes >= 60)
            {
                fLatMinutes -= 60;
            }
            if (fLonSeconds >= 60)
            {
                fLonSeconds -= 60;
            }
            if (fLonMinutes >= 60)
            {
                fLonMinutes -= 60;
            }

            char LatHemisphere;
            char positivelat;
            // Picks the hemisphere letter and sign for each axis; zero counts as N or E with a
            // plus sign.
            if (coordinate.Latitude < 0)
            {
                LatHemisphere = 'S';
                positivelat = '-';
            }
            else
            {
                LatHemisphere = 'N';
                positivelat = '+';
            }

            char LonHemisphere;
            char positivelon;
            if (coordinate.Longitude < 0)
            {
                LonHemisphere = 'W';
                positivelon = '-';
            }
            else
            {
                LonHemisphere = 'E';
                positivelon = '+';
            }

            // Calculate whole digit arguments if they appear in the string.

            // Use whole minutes if seconds appear.
            // seconds may be floats!!!
            if ( formatString.IndexOf('s') > 0 )
            {
                // The template letters are checked here, before they are replaced by digits below,
                // so this order matters. When seconds are shown, minutes must be whole. Otherwise
                // 30.75 minutes would print as 31 through a 00 format next to its 45 seconds.
                fLatMinutes = System.Math.Floor(fLatMinutes);
            }

            // Use whole degrees if minutes appear.
            if ( formatString.IndexOf('m') > 0 )
            {
                // When minutes are shown, degrees must be whole. Otherwise 51.5125 would print as
                // 52 through the 00 format.
                fLat = System.Math.Floor(fLat);
            }

            // Calculate longitude arguments.
            if ( formatString.IndexOf('S') > 0 )
            {
                // The same two rules for longitude, keyed on the upper-case letters.
                fLonMinutes = System.Math.Floor(fLonMinutes);
            }
            if ( formatString.IndexOf('M') > 0 )
            {
                fLon = System.Math.Floor(fLon);
            }

			// Maps template letters to string.Format argument indexes. Every occurrence is
			// replaced, including letters in literal text, which is why the Lat and Lon words are
			// written as ttt and TTT and expanded afterwards.
			formatString = formatString.Replace('d', '0');
			formatString = formatString.Replace('m', '1');
			formatString = formatString.Replace('s', '2');
			formatString = formatString.Replace('D', '3');
			formatString = formatString.Replace('M', '4');
			formatString = formatString.Replace('S', '5');
			formatString = formatString.Replace('p', '6');
			formatString = formatString.Replace('P', '7');
			formatString = formatString.Replace('z', '8');
			formatString = formatString.Replace('Z', '9');
            // if '{4}{0:##}° ' is replaced by a latitude 'LAT {4}{0}° ')
            // then inserteting tags like {0} does not work correctly.
            // It is inserted as {lat}, so we replace as well.
            formatString = formatString.Replace("tttt", "Latitude");
            // The four-letter tokens are expanded before the three-letter ones, so tttt is not
            // read as ttt plus a t. Both run after the letter mapping, so the d in Latitude and
            // Longitude stays a letter instead of becoming index 0.
            formatString = formatString.Replace("TTTT", "Longitude");
            formatString = formatString.Replace("ttt", "Lat");
            formatString = formatString.Replace("TTT", "Lon");

            // Arguments must stay in this order because the index mapping above depends on it.
            // Templates use only the slots they name, and with no format provider the decimal
            // separator follows the current culture.
            return string.Format(
                formatString,
                fLat,
                fLatMinutes,     // Index 1
                fLatSeconds,
                fLon,            // Index 3
                fLonMinutes,     // Index 4
                fLonSeconds,
                LatHemisphere,   // Index 6
                LonHemisphere,
                positivelat,     // Index 8
                positivelon);    // Index 9
        }

        /// <summary>
        /// Formats a single angle with a template. It mirrors FormatCoordinate(string, Location),
        /// but both the latitude and the longitude slots carry the same value.
        /// </summary>
        public static string FormatCoordinatePart(string formatString, double coordinatePart)
        {
            // Format data into floating point values.
            double fLat = System.Math.Abs( coordinatePart );
            // Both copies come from the one angle, so a template written with latitude letters or
            // longitude letters gives the same numbers.
            double fLon = System.Math.Abs( coordinatePart );

            // Same split as in FormatCoordinate: 51.5125 gives 30.75 minutes and 45 seconds.
            double fLatMinutes = ( fLat - (int)fLat ) * 60;
            double fLonMinutes = ( fLon - (int)fLon ) * 60;

            double fLatSeconds = ( fLatMinutes- (int)fLatMinutes ) * 60;
            double fLonSeconds = ( fLonMinutes - (int)fLonMinutes ) * 60;

            // Round off to nearest 1/1000 second
            fLatSeconds = System.Math.Round(fLatSeconds, 3);
            fLonSeconds = System.Math.Round(fLonSeconds, 3);
            fLatMinutes = System.Math.Round(fLatMinutes, 5);
            fLonMinutes = System.Math.Round(fLonMinutes, 5);
            fLat = System.Math.Round(fLat, 5);
            fLon = System.Math.Round(fLon, 5);

            // A value that rounding pushed to 60 or more is brought back below 60, as in
            // FormatCoordinate.
            if (fLatSeconds >= 60)
            {
                fLatSeconds -= 60;
            }
            if (fLatMinutes >= 60)
            {
                fLatMinutes -= 60;
            }
            if (fLonSeconds >= 60)
            {
                fLonSeconds -= 60;
            }
            if (fLonMinutes >= 60)
            {
                fLonMinutes -= 60;
            }

            char LatHemisphere;
            char positivelat;
            char LonHemisphere;
            char positivelon;
            // A negative angle sets S and W together and a non-negative one sets N and E, so each
            // template finds the right letter in its own slot.
            if ( coordinatePart < 0 )
            {
                LatHemisphere = 'S';
                positivelat = '-';
                LonHemisphere = 'W';
                positivelon = '-';
            }
            else
            {
                LatHemisphere = 'N';
                positivelat = '+';
                LonHemisphere = 'E';
                positivelon = '+';
            }

            // Calculate whole digit arguments if they appear in the string.

            // Use whole minutes if seconds appear.
            // seconds may be floats!!!
            if ( formatString.IndexOf('s') > 0 )
            {
                // Whole minutes when seconds are shown and whole degrees when minutes are shown,
                // checked on the letters before they become digits.
                fLatMinutes = System.Math.Floor(fLatMinutes);
            }

            // Use whole degrees if minutes appear.
            if ( formatString.IndexOf('m') > 0 )
            {
                fLat = System.Math.Floor(fLat);
            }

            // Calculate longitude arguments.
            if ( formatString.IndexOf('S') > 0 )
            {
                fLonMinutes = System.Math.Floor(fLonMinutes);
            }
            if ( formatString.IndexOf('M') > 0 )
            {
                fLon = System.Math.Floor(fLon);
            }

			// Same letter-to-index mapping as FormatCoordinate, so the same templates work for
			// both methods.
			formatString = formatString.Replace('d', '0');
			formatString = formatString.Replace('m', '1');
			formatString = formatString.Replace('s', '2');
			formatString = formatString.Replace('D', '3');
			formatString = formatString.Replace('M', '4');
			formatString = formatString.Replace('S', '5');
			formatString = formatString.Replace('p', '6');
			formatString = formatString.Replace('P', '7');
			formatString = formatString.Replace('z', '8');
			formatString = formatString.Replace('Z', '9');
            // if '{4}{0:##}° ' is replaced by a latitude 'LAT {4}{0}° ')
            // then inserteting tags like {0} does not work correctly.
            // It is inserted as {lat}, so we replace as well.
            formatString = formatString.Replace("tttt", "Latitude");
            // Word tokens are expanded after the letter mapping for the same reason as in
            // FormatCoordinate.
            formatString = formatString.Replace("TTTT", "Longitude");
            formatString = formatString.Replace("ttt", "Lat");
            formatString = formatString.Replace("TTT", "Lon");

            // All ten arguments are passed even though a part template reads only its own axis
            // slots.
            return string.Format(
                formatString,
                fLat,
                fLatMinutes,     // Index 1
                fLatSeconds,
                fLon,            // Index 3
                fLonMinutes,     // Index 4
                fLonSeconds,
                LatHemisphere,   // Index 6
                LonHemisphere,
                positivelat,     // Index 8
                positivelon);    // Index 9
        }

        /// <summary>
        /// Assumes nothing about the string, i.e. will parse 32° 22.34' S
        /// to a signed number of degrees.
        /// Throws exception if it cannot parse.
        /// </summary>
        /// <param name="coordinatePart"></param>
        /// <returns></returns>
        public static double ParseCoordinatePart(string coordinatePart)
        {
            // The sign is set by the last +, -, N, S, E or W seen, wherever it stands in the text.
            var direction = 1;
            double degrees = 0;
            // startNumberIndex is -1 while no number is being read. Otherwise it and
            // numNumberChars mark the digits collected so far.
            var startNumberIndex = -1;
            int numNumberChars = 0;
            // These flags record which units have received a number, so a number ended by a space
            // or by the end of the text goes to the next unit still unfilled.
            var isDegreeSymbolCaptured = false;
            bool isMinuteSymbolCaptured = false;
            bool isSecondSymbolCaptured = false;
            // An empty string skips the loop and returns 0.
            for (var i = 0; i < coordinatePart.Length; i++)
            {
                var c = coordinatePart[i];
                switch (c)
                {
                    case ' ':
                        {
                            // Leading and repeated spaces are skipped when no number is pending.
                            if (startNumberIndex < 0)
                            {
                                continue;
                            }
                            // A number ended by a space fills the next free unit. For example, "51
                            // 30 15" adds 51, then 30/60, then 15/3600 at the end of the text,
                            // giving about 51.50417.
                            if (!isDegreeSymbolCaptured)
                            {
                                degrees += double.Parse(coordinatePart.Substring(startNumberIndex, numNumberChars));
                                isDegreeSymbolCaptured = true;
                            }
                            else if (!isMinuteSymbolCaptured)
                            {
                                degrees += double.Parse(coordinatePart.Substring(startNumberIndex, numNumberChars)) / 60.0;
                                isMinuteSymbolCaptured = true;
                            }
                            else if (!isSecondSymbolCaptured)
                            {
                                degrees += double.Parse(coordinatePart.Substring(startNumberIndex, numNumberChars)) / 3600.0;
                                isSecondSymbolCaptured = true;
                            }
                            startNumberIndex = -1;
                            break;
                        }
                    // Sign and hemisphere letters do not end a pending number, so in "51 30N" the
                    // 30 is still read as minutes at the end.
                    case '+':
                    case 'E':
                    case 'N':
                        {
                            direction = 1;
                            break;
                        }
                    case '-':
                    case 'S':
                    case 'W':
                        {
                            direction = -1;
                            break;
                        }
                    // A quote with no number before it, such as the second quote of a '' pair, is
                    // skipped.
                    case '"':
                    case '\'':
                        {
                            if (startNumberIndex < 0)
                            {
                                continue;
                            }
                            // A double quote or two single quotes mark seconds and a single quote
                            // marks minutes. For example, "45''" adds 45/3600 and "22.34'" adds
                            // 22.34/60.
                            if (c == '"' || (i < coordinatePart.Length - 1 && coordinatePart[i + 1] == '\''))
                            {
                                degrees += double.Parse(coordinatePart.Substring(startNumberIndex, numNumberChars)) / 3600;
                                startNumberIndex = -1;
                                isSecondSymbolCaptured = true;
                            }
                            else
                            {
                                degrees += double.Parse(coordinatePart.Substring(startNumberIndex, numNumberChars)) / 60.0;
                                startNumberIndex = -1;
                                isMinuteSymbolCaptured = true;
                            }
                            break;
                        }
                    // The degree sign turns the pending number into whole degrees, e.g. "32°" adds
                    // 32.
                    case '°':
                        {
                            if (startNumberIndex < 0)
                            {
                                continue;
                            }
                            degrees += double.Parse(coordinatePart.Substring(startNumberIndex, numNumberChars));
                            startNumberIndex = -1;
                            isDegreeSymbolCaptured = true;
                            break;
                        }
                    // Digits and the point only extend the pending number. A text such as "1.2.3"
                    // is therefore collected whole, and double.Parse throws on it.
                    case '.':
                    case '0':
                    case '1':
                    case '2':
                    case '3':
                    case '4':
                    case '5':
                    case '6':
                    case '7':
                    case '8':
                    case '9':
                        {
                            // Watch out if this is - but not the negative symbol
                            if (startNumberIndex < 0)
                            {
                                startNumberIndex = i;
                                numNumberChars = 1;
                            }
                            else
                            {
                                numNumberChars++;
                            }
                            break;
                        }
                    // Any other character, such as the letters of Lat or Lon, drops the pending
                    // digits.
                    default:
                        {
                            startNumberIndex = -1;
                            break;
                        }
                }
            }
            // A number running to the end of the text goes into the first unfilled unit, as a
            // space would send it.
            if (startNumberIndex > -1)
            {
                if (!isDegreeSymbolCaptured)
                {
                    degrees += double.Parse(coordinatePart.Substring(startNumberIndex, numNumberChars));
                }
                else if (!isMinuteSymbolCaptured)
                {
                    degrees += double.Parse(coordinatePart.Substring(startNumberIndex, numNumberChars)) / 60.0;
                }
                else if (!isSecondSymbolCaptured)
                {
                    degrees += double.Parse(coordinatePart.Substring(startNumberIndex, numNumberChars)) / 3600.0;
                }
            }
            // Example: "32° 22.34' S" gives 32 + 22.34/60 = 32.37233, and the S makes it
            // -32.37233.
            degrees = direction * degrees;
            return degrees;
        }

        /// <summary>
        /// Builds a Location from two texts in the given format, with altitude always 0. Grid
        /// formats read the whole reference from the latitude argument alone.
        /// </summary>
        public static Location CoordinateFromCoordinateFormattedString(CoordinateFormat format, string latitude, string longitude)
        {

            switch (format)
            {
                case CoordinateFormat.DegreesDecimalMinutes:
                case CoordinateFormat.DegreesMinutes:
                case CoordinateFormat.DegreesMinutesSeconds:
                    // Each part goes through ParseCoordinatePart, so any mix of degree signs,
                    // quotes, spaces and hemisphere letters it accepts is allowed here.
                    return new Location(ParseCoordinatePart(latitude), ParseCoordinatePart(longitude), 0);
                // For example, "5130N" becomes "51 30N", which parses to 51.5. "00007W" becomes
                // "000 07W", which parses to about -0.11667. Texts shorter than three characters
                // make Insert throw.
                case CoordinateFormat.ICAO_FPL:
                    // ddmmN and dddmmE have nothing between degrees and minutes, so a space goes
                    // in before the two minute figures.
                    return new Location(ParseCoordinatePart(latitude.Insert(latitude.Length - 3, " ")), ParseCoordinatePart(longitude.Insert(longitude.Length - 3, " ")), 0);
                case CoordinateFormat.OSGB:
                    // Only the latitude argument is used, as the complete OSGB reference; the
                    // longitude text is ignored.
                    return OrdnanceSurveyGridConvertor.Wgs84LatLonFromOsGridRef(latitude);
                case CoordinateFormat.MGRS:
                    // The MGRS reference is also read from the latitude argument alone and then
                    // converted through the library's LatLng.
                    var latLng = new MGRSRef(latitude).ToLatLng();
                    return new Location(latLng.Latitude, latLng.Longitude, 0);
                case CoordinateFormat.UTM:
                    // UTM is recognised but throws; formats with no case at all fall through to
                    // the throw below.
                    throw new NotImplementedException("UTM not implmented");

            }
            // Reached by Northing_Easting, IrishGrid and any other format without a case above.
            throw new NotImplementedException("Unsupported coordinate format: " + format);
        }

        

        /// <summary>
        /// Returns a regular expression describing the text for one format and axis. Formats
        /// without a pattern throw ArgumentOutOfRangeException.
        /// </summary>
        public static string GetCoordinateFormatString(CoordinateFormat format, bool isLat)
        {
            if (isLat)
            {
                switch (format)
                {
                    case CoordinateFormat.DegreesMinutes:
                        // Latitude patterns use two degree digits and N or S. The longitude
                        // patterns below allow three degree digits starting with 0 or 1, and E or
                        // W.
                        return @"Lat [+-]\d\d\.\d\d\d\d";
                    case CoordinateFormat.DegreesDecimalMinutes:
                        return @"[NS] \d\d° [012345]\d\.\d\d'";
                    case CoordinateFormat.DegreesMinutesSeconds:
                        // In a verbatim string the doubled quote is one quote character, so the
                        // pattern ends in \" and matches a double-quote seconds mark.
                        return @"[NS] \d\d° [012345]\d' [012345]\d\""";
                    case CoordinateFormat.OSGB:
                        // The latitude pattern asks for eight digits after the two grid letters,
                        // while the longitude pattern asks for ten.
                        return @"[HNOST][TUVWXYZABCDEFGHJKLMNOPQRS]\d\d\d\d\d\d\d\d"; // h012345678 or tg345234
                    case CoordinateFormat.ICAO_FPL:
                        return @"\d\d\d\d[NS]";
                    case CoordinateFormat.MGRS:
                        // The same pattern serves both axes because an MGRS reference is one
                        // string: zone digits, a band letter, two square letters, then 2 to 10
                        // digits.
                        return @"(\d{1,2})([A-Z])([A-Z])([A-Z])(\d{2,10})"; // 50KNE2325521295
                    default:
                        // UTM, Northing_Easting and IrishGrid have no pattern and land here.
                        throw new ArgumentOutOfRangeException("format");
                }
            }
            else
            {
                switch (format)
                {
                    case CoordinateFormat.DegreesMinutes:
                        return @"Lon [+-][01]\d\d\.\d\d\d\d";
                    case CoordinateFormat.DegreesDecimalMinutes:
                        return @"[EW] [01]\d\d° [012345]\d\.\d\d'";
                    case CoordinateFormat.DegreesMinutesSeconds:
                        return @"[EW] [01]\d\d° [012345]\d' [012345]\d\""";
                    case CoordinateFormat.OSGB:
                        return @"[HNOST][TUVWXYZABCDEFGHJKLMNOPQRS]\d\d\d\d\d\d\d\d\d\d"; // h012345678 or tg345234
                    case CoordinateFormat.ICAO_FPL:
                        return @"\d\d\d\d\d[EW]";
                    case CoordinateFormat.MGRS:
                        return @"(\d{1,2})([A-Z])([A-Z])([A-Z])(\d{2,10})"; // 50KNE2325521295
                    default:
                        throw new ArgumentOutOfRangeException("format");
                }
            }
        }

    }

}
