// Stand-in for the DotNetCoords library (not served by NuGet): its Irish grid reference.
using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace DotNetCoords
{
    /// <summary>
    /// A reference on the Irish Grid (Ireland 1965 datum, Airy Modified 1849 ellipsoid): one
    /// letter for the 100 km square and figures within it, e.g. "O155345".
    /// </summary>
    public class IrishRef
    {
        private const string Letters = "ABCDEFGHJKLMNOPQRSTUVWXYZ";
        private const string ProjectedWkt =
            "PROJCS[\"TM65 / Irish Grid\"," + global::DotNetCoords.Datum.Ireland1965Datum.Wkt + "," +
            "PROJECTION[\"Transverse_Mercator\"],PARAMETER[\"latitude_of_origin\",53.5],PARAMETER[\"central_meridian\",-8]," +
            "PARAMETER[\"scale_factor\",1.000035],PARAMETER[\"false_easting\",200000],PARAMETER[\"false_northing\",250000],UNIT[\"metre\",1]]";

        /// <summary>The Irish grid reference of a point, shifted from its datum to Ireland 1965.</summary>
        public IrishRef(LatLng latLng)
        {
            double[] grid = Projection.ToGrid(latLng.Datum.GeographicWkt, ProjectedWkt, latLng.Latitude, latLng.Longitude);
            Easting = grid[0];
            Northing = grid[1];
            IsValid = true;
        }

        /// <summary>
        /// Reads a reference such as "O155345" or "O 15542 34567" (a letter and 0 to 10 figures,
        /// spaces allowed); text that is not one leaves the reference not valid.
        /// </summary>
        public IrishRef(string reference)
        {
            Match match = s_pattern.Match(Regex.Replace(reference ?? string.Empty, @"\s", string.Empty).ToUpperInvariant());
            if (!match.Success || match.Groups[2].Length % 2 != 0)
            {
                return;
            }
            int square = Letters.IndexOf(match.Groups[1].Value[0]);
            string figures = match.Groups[2].Value;
            int count = figures.Length / 2;
            double unit = Math.Pow(10, 5 - count);
            Easting = (square % 5) * 100000 + (count == 0 ? 0 : int.Parse(figures.Substring(0, count), CultureInfo.InvariantCulture) * unit);
            Northing = (4 - square / 5) * 100000 + (count == 0 ? 0 : int.Parse(figures.Substring(count), CultureInfo.InvariantCulture) * unit);
            IsValid = true;
        }

        private static readonly Regex s_pattern = new Regex(@"^([A-HJ-Z])(\d{0,10})$");

        /// <summary>True for a point made from a position, or for text read as a reference.</summary>
        public bool IsValid { get; }

        /// <summary>The latitude and longitude of this reference on the Ireland 1965 datum.</summary>
        public LatLng ToLatLng()
        {
            var datum = global::DotNetCoords.Datum.Ireland1965Datum.Instance;
            double[] latLon = Projection.FromGrid(datum.GeographicWkt, ProjectedWkt, Easting, Northing);
            return new LatLng(latLon[0], latLon[1], 0, datum);
        }

        public double Easting { get; }

        public double Northing { get; }

        /// <summary>Letter and 100 m figures, e.g. "O155345".</summary>
        public string ToSixFigureString()
        {
            return Format(3, false);
        }

        /// <summary>
        /// Letter and 1 m figures (eleven characters), with spaces between letter, easting and
        /// northing when asked, e.g. "O 15542 34567".
        /// </summary>
        public string ToElevenFigureString(bool withSpaces)
        {
            return Format(5, withSpaces);
        }

        private string Format(int figures, bool withSpaces)
        {
            int e100k = (int)Math.Floor(Easting / 100000);
            int n100k = (int)Math.Floor(Northing / 100000);
            if (e100k < 0 || e100k > 4 || n100k < 0 || n100k > 4)
            {
                return string.Empty;
            }
            string separator = withSpaces ? " " : string.Empty;
            double unit = Math.Pow(10, 5 - figures);
            string format = new string('0', figures);
            return Letters[(4 - n100k) * 5 + e100k] + separator
                   + Math.Floor((Easting % 100000) / unit).ToString(format, CultureInfo.InvariantCulture) + separator
                   + Math.Floor((Northing % 100000) / unit).ToString(format, CultureInfo.InvariantCulture);
        }
    }
}
