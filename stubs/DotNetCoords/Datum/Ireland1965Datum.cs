// Stand-in for the DotNetCoords library (not served by NuGet): the datum of the Irish Grid.
namespace DotNetCoords.Datum
{
    /// <summary>
    /// Ireland 1965 (TM65): the Airy Modified 1849 ellipsoid, with the Helmert shift to WGS84.
    /// </summary>
    public sealed class Ireland1965Datum : Datum<Ireland1965Datum>
    {
        internal const string Wkt =
            "GEOGCS[\"TM65\",DATUM[\"TM65\",SPHEROID[\"Airy Modified 1849\",6377340.189,299.3249646]," +
            "TOWGS84[482.5,-130.6,564.6,-1.042,-0.214,-0.631,8.15]],PRIMEM[\"Greenwich\",0],UNIT[\"degree\",0.0174532925199433]]";

        private Ireland1965Datum()
            : base("Ireland 1965", Wkt)
        {
        }
    }
}
