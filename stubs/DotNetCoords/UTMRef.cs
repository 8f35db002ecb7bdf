// Stand-in for the DotNetCoords library (not served by NuGet): its UTM reference.
using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace DotNetCoords
{
    /// <summary>
    /// A Universal Transverse Mercator reference on WGS84: longitude zone (1-60), latitude band
    /// letter (C-X), easting and northing in metres (northing from 10,000 km at the equator in the
    /// south).
    /// </summary>
    public class UTMRef
    {
        internal const string LatitudeBands = "CDEFGHJKLMNPQRSTUVWXX";

        internal UTMRef(LatLng latLng)
        {
            if (!latLng.isValidUTMRef())
            {
                throw new ArgumentException("Latitude " + latLng.Latitude + " is outside the UTM grid");
            }
            LngZone = ZoneOf(latLng.Latitude, latLng.Longitude);
            LatZone = LatitudeBands[(int)Math.Floor((latLng.Latitude + 80) / 8)];
            double[] grid = Projection.ToGrid(latLng.Datum.GeographicWkt, ProjectedWkt(LngZone, LatZone), latLng.Latitude, latLng.Longitude);
            Easting = grid[0];
            Northing = grid[1];
        }

        internal UTMRef(int lngZone, char latZone, double easting, double northing)
        {
            LngZone = lngZone;
            LatZone = latZone;
            Easting = easting;
            Northing = northing;
        }

        private static readonly Regex s_pattern = new Regex(
            @"^\s*(\d{1,2})\s*([C-HJ-NP-X])\s+(\d{1,6}(?:\.\d+)?)\s*E?\s*[,\s]\s*(\d{1,8}(?:\.\d+)?)\s*N?\s*$", RegexOptions.IgnoreCase);

        /// <summary>
        /// Reads a reference such as "30U 699316 5710164" (zone and band, easting, northing in
        /// metres); false for other text, a zone outside 1-60 or figures off the grid.
        /// </summary>
        public static bool TryParse(string text, out UTMRef utmRef)
        {
            utmRef = null;
            Match match = s_pattern.Match(text ?? string.Empty);
            if (!match.Success)
            {
                return false;
            }
            int zone = int.Parse(match.Groups[1].Value, CultureInfo.InvariantCulture);
            double easting = double.Parse(match.Groups[3].Value, CultureInfo.InvariantCulture);
            double northing = double.Parse(match.Groups[4].Value, CultureInfo.InvariantCulture);
            if (zone < 1 || zone > 60 || easting >= 1000000 || northing > 10000000)
            {
                return false;
            }
            utmRef = new UTMRef(zone, char.ToUpperInvariant(match.Groups[2].Value[0]), easting, northing);
            return true;
        }

        public int LngZone { get; }

        public char LatZone { get; }

        public double Easting { get; }

        public double Northing { get; }

        /// <summary>The WGS84 latitude and longitude of this reference.</summary>
        public LatLng ToLatLng()
        {
            double[] latLon = Projection.FromGrid(Datum.WGS84Datum.Instance.GeographicWkt, ProjectedWkt(LngZone, LatZone), Easting, Northing);
            return new LatLng(latLon[0], latLon[1]);
        }

        /// <summary>Zone, band, easting and northing in whole metres, e.g. "30U 699316 5710164".</summary>
        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0}{1} {2:0} {3:0}", LngZone, LatZone, Math.Floor(Easting), Math.Floor(Northing));
        }

        /// <summary>
        /// Six-degree zones from 180°W, with the wider zones 32V (south-west Norway) and 31X, 33X,
        /// 35X, 37X (Svalbard).
        /// </summary>
        internal static int ZoneOf(double latitude, double longitude)
        {
            int zone = (int)Math.Floor((longitude + 180) / 6) + 1;
            if (zone > 60) zone = 60;
            if (latitude >= 56 && latitude < 64 && longitude >= 3 && longitude < 12) zone = 32;
            if (latitude >= 72 && latitude < 84)
            {
                if (longitude >= 0 && longitude < 9) zone = 31;
                else if (longitude >= 9 && longitude < 21) zone = 33;
                else if (longitude >= 21 && longitude < 33) zone = 35;
                else if (longitude >= 33 && longitude < 42) zone = 37;
            }
            return zone;
        }

        /// <summary>
        /// The zone's transverse Mercator on WGS84: central meridian in the middle of the zone,
        /// scale 0.9996, false easting 500 km, false northing 10,000 km in the south.
        /// </summary>
        internal static string ProjectedWkt(int zone, char band)
        {
            return string.Format(CultureInfo.InvariantCulture,
                "PROJCS[\"WGS 84 / UTM zone {0}{1}\",{2},PROJECTION[\"Transverse_Mercator\"],PARAMETER[\"latitude_of_origin\",0]," +
                "PARAMETER[\"central_meridian\",{3}],PARAMETER[\"scale_factor\",0.9996],PARAMETER[\"false_easting\",500000]," +
                "PARAMETER[\"false_northing\",{4}],UNIT[\"metre\",1]]",
                zone, band >= 'N' ? "N" : "S", Datum.WGS84Datum.Instance.GeographicWkt, -183 + 6 * zone, band >= 'N' ? 0 : 10000000);
        }
    }
}
