// Stand-in for the DotNetCoords library (not served by NuGet): its Ordnance Survey National Grid
// reference as a plain easting and northing.
using System;
using System.Globalization;

namespace DotNetCoords
{
    /// <summary>
    /// An easting and northing in metres on the National Grid of Great Britain (OSGB36, Airy 1830
    /// ellipsoid, Helmert shift from WGS84).
    /// </summary>
    public class OSRef
    {
        internal const string ProjectedWkt =
            "PROJCS[\"OSGB 1936 / British National Grid\",GEOGCS[\"OSGB 1936\",DATUM[\"OSGB_1936\",SPHEROID[\"Airy 1830\",6377563.396,299.3249646]," +
            "TOWGS84[446.448,-125.157,542.06,0.15,0.247,0.842,-20.489]],PRIMEM[\"Greenwich\",0],UNIT[\"degree\",0.0174532925199433]]," +
            "PROJECTION[\"Transverse_Mercator\"],PARAMETER[\"latitude_of_origin\",49],PARAMETER[\"central_meridian\",-2]," +
            "PARAMETER[\"scale_factor\",0.9996012717],PARAMETER[\"false_easting\",400000],PARAMETER[\"false_northing\",-100000],UNIT[\"metre\",1]]";

        internal OSRef(LatLng latLng)
        {
            double[] grid = Projection.ToGrid(latLng.Datum.GeographicWkt, ProjectedWkt, latLng.Latitude, latLng.Longitude);
            Easting = grid[0];
            Northing = grid[1];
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
