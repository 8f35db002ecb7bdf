/*
 * Base for every shape primitive. Each subclass appends its own locations to a list shared with
 * the primitives before it, and sets IsValid when its input parsed. Static regular expressions
 * find coordinates in text, and ParseLocation turns one coordinate string into a signed decimal
 * Location.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Globalization;
using Garvelin.Components.Common;

namespace Garvelin.Components.Notams.NotamParserV2
{
    public abstract class NotamShapePrimative
    {
        #region Properties

        public bool IsValid { get; set; }

        /// <summary>
        /// Groups are degrees, minutes, and seconds with an optional fraction, then the hemisphere,
        /// first for latitude and then for longitude. Leading zeros before the degrees are skipped.
        /// </summary>
        protected static Regex _locationRegex = new Regex(
            @"(?:0)*(\d{1,2})(\d{2})(\d{2}(?:[\.,]\d*)?)\s?([NS])\s*(?:0)*(\d{1,3})(\d{2})(\d{2}(?:[\.,]\d*)?)\s*([EW])",
            RegexOptions.Compiled);

        public static Regex MultiLocationMatchRegex = new Regex(@"(\d{6,}[\.,]?\d*)\s?([NS])\s*(\d{5,}[\.,]?\d*)\s?([EW])",
            RegexOptions.Compiled);

        /// <summary>
        /// Matches coordinates with the hemisphere letter before the digits, the reverse of
        /// MultiLocationMatchRegex.
        /// </summary>
        public static Regex MultiLocationMatchRegex2 = new Regex(@"([NS])\s*(\d{6,}[\.,]?\d*)\s?\s?([EW])(\d{5,}[\.,]?\d*)",
       RegexOptions.Compiled);

        protected static Regex _directionRegex = new Regex(@"(ANTI|COUNTER)?-?\s*(?:CLOCKWISE)",
            RegexOptions.Compiled);


        #endregion

        #region Methods

        public abstract void AddLocations(List<Location> currentLocations);

        #endregion

        #region static

        /// <summary>
        /// Returns null when the text holds no coordinate, a value is out of range or parsing
        /// throws. For 512030N 0011545W, latitude is 51 + 20/60 + 30/3600 = 51.3417. Longitude is 1
        /// + 15/60 + 45/3600 = 1.2625, negated for W to -1.2625.
        /// </summary>
        public static Location ParseLocation(string locationString)
        {
            // Decimal commas are turned into points before parsing. Double.Parse uses the
            // invariant culture.
            locationString = locationString.Replace(",", ".");
            var lat = _locationRegex.Match(locationString);
            if (lat.Success)
            {
                try
                {
                    double latNum = Double.Parse(lat.Groups[1].Value, CultureInfo.InvariantCulture) + (Double.Parse(lat.Groups[2].Value, CultureInfo.InvariantCulture) / 60);
                    if (lat.Groups[3].Value.Length > 0)
                        latNum += Double.Parse(lat.Groups[3].Value, CultureInfo.InvariantCulture) / 3600;
                    if (lat.Groups[4].Value == "S")
                        latNum *= -1;

                    double lonNum = Double.Parse(lat.Groups[5].Value, CultureInfo.InvariantCulture) + (Double.Parse(lat.Groups[6].Value, CultureInfo.InvariantCulture) / 60);
                    if(lat.Groups[7].Value.Length>0)
                        lonNum+=Double.Parse(lat.Groups[7].Value, CultureInfo.InvariantCulture) / 3600;
                    if (lat.Groups[8].Value == "W")
                        lonNum *= -1;
                    // A latitude beyond 90 degrees or a longitude beyond 180 degrees, such as 95N,
                    // gives null instead of a Location.
                    if (Math.Abs(latNum) > 90 || Math.Abs(lonNum) > 180)
                        return null;
                    return new Location(latNum, lonNum);
                }
                catch(Exception ex)
                {
                    Console.WriteLine("Failed to parse " + locationString + " - Error: " + ex.Message);
                    return null;
                }
            }
            return null;
        }

        #endregion
    }
}
