// Stand-in for the DotNetCoords library (not served by NuGet): its Ordnance Survey National Grid
// reference as a plain easting and northing.
using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace DotNetCoords
{
    /// <summary>
    /// An easting and northing in metres on the National Grid of Great Britain (OSGB36, Airy 1830
    /// ellipsoid, Helmert shift from WGS84).
    /// </summary>
    public class OSRef
    {
        internal const string ProjectedWkt =
            "PROJCS[\"OSGB 1936 / British National Grid\"," + global::DotNetCoords.Datum.OSGB36Datum.Wkt + "," +
            "PROJECTION[\"Transverse_Mercator\"],PARAMETER[\"latitude_of_origin\",49],PARAMETER[\"central_meridian\",-2]," +
            "PARAMETER[\"scale_factor\",0.9996012717],PARAMETER[\"false_easting\",400000],PARAMETER[\"false_northing\",-100000],UNIT[\"metre\",1]]";

        internal OSRef(LatLng latLng)
        {
            double[] grid = Projection.ToGrid(latLng.Datum.GeographicWkt, ProjectedWkt, latLng.Latitude, latLng.Longitude);
            Easting = grid[0];
            Northing = grid[1];
        }

        internal OSRef(double easting, double northing)
        {
            Easting = easting;
            Northing = northing;
        }

        private static readonly Regex s_eastingNorthing = new Regex(@"^\s*(\d{1,7}(?:\.\d+)?)\s*E?\s*[,\s]\s*(\d{1,7}(?:\.\d+)?)\s*N?\s*$", RegexOptions.IgnoreCase);

        /// <summary>
        /// Reads a plain easting and northing in metres, e.g. "651409 313177", "651409,313177" or
        /// "651409E 313177N"; false for other text or figures off the grid (0-700 km east,
        /// 0-1,300 km north).
        /// </summary>
        public static bool TryParseEastingNorthing(string text, out OSRef osRef)
        {
            osRef = null;
            Match match = s_eastingNorthing.Match(text ?? string.Empty);
            if (!match.Success)
            {
                return false;
            }
            double easting = double.Parse(match.Groups[1].Value, CultureInfo.InvariantCulture);
            double northing = double.Parse(match.Groups[2].Value, CultureInfo.InvariantCulture);
            if (easting > 700000 || northing > 1300000)
            {
                return false;
            }
            osRef = new OSRef(easting, northing);
            return true;
        }

        /// <summary>The latitude and longitude of this reference on the OSGB36 datum.</summary>
        public LatLng ToLatLng()
        {
            var datum = global::DotNetCoords.Datum.OSGB36Datum.Instance;
            double[] latLon = Projection.FromGrid(datum.GeographicWkt, ProjectedWkt, Easting, Northing);
            return new LatLng(latLon[0], latLon[1], 0, datum);
        }

        public double Easting { get; }

        public double Northing { get; }

        /// <summary>Whole metres, easting first, e.g. "651409E 313177N".</summary>
        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0:0}E {1:0}N", Math.Floor(Easting), Math.Floor(Northing));
        }
    }
}
