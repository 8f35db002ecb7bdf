// Stand-in for the DotNetCoords library (not served by NuGet): the datum of the Ordnance Survey
// National Grid.
namespace DotNetCoords.Datum
{
    /// <summary>
    /// OSGB36: the Airy 1830 ellipsoid, with the Helmert shift to WGS84.
    /// </summary>
    public sealed class OSGB36Datum : Datum<OSGB36Datum>
    {
        internal const string Wkt =
            "GEOGCS[\"OSGB 1936\",DATUM[\"OSGB_1936\",SPHEROID[\"Airy 1830\",6377563.396,299.3249646]," +
            "TOWGS84[446.448,-125.157,542.06,0.15,0.247,0.842,-20.489]],PRIMEM[\"Greenwich\",0],UNIT[\"degree\",0.0174532925199433]]";

        private OSGB36Datum()
            : base("OSGB36", Wkt)
        {
        }
    }
}
