// Stand-in for the DotNetCoords library (not served by NuGet): its Irish grid reference.
using System;
using System.Globalization;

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
            "PROJCS[\"TM65 / Irish Grid\",GEOGCS[\"TM65\",DATUM[\"TM65\",SPHEROID[\"Airy Modified 1849\",6377340.189,299.3249646]," +
            "TOWGS84[482.5,-130.6,564.6,-1.042,-0.214,-0.631,8.15]],PRIMEM[\"Greenwich\",0],UNIT[\"degree\",0.0174532925199433]]," +
            "PROJECTION[\"Transverse_Mercator\"],PARAMETER[\"latitude_of_origin\",53.5],PARAMETER[\"central_meridian\",-8]," +
            "PARAMETER[\"scale_factor\",1.000035],PARAMETER[\"false_easting\",200000],PARAMETER[\"false_northing\",250000],UNIT[\"metre\",1]]";

        /// <summary>The Irish grid reference of a point, shifted from its datum to Ireland 1965.</summary>
        public IrishRef(LatLng latLng)
        {
            double[] grid = Projection.ToGrid(latLng.Datum.GeographicWkt, ProjectedWkt, latLng.Latitude, latLng.Longitude);
            Easting = grid[0];
            Northing = grid[1];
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
