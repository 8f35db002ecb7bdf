// Stand-in for the DotNetCoords library (not served by NuGet): its WGS84 datum.
namespace DotNetCoords.Datum
{
    /// <summary>
    /// The WGS84 datum of GPS positions.
    /// </summary>
    public sealed class WGS84Datum : Datum<WGS84Datum>
    {
        private WGS84Datum()
            : base("WGS84", "GEOGCS[\"WGS 84\",DATUM[\"WGS_1984\",SPHEROID[\"WGS 84\",6378137,298.257223563],TOWGS84[0,0,0,0,0,0,0]]," +
                            "PRIMEM[\"Greenwich\",0],UNIT[\"degree\",0.0174532925199433]]")
        {
        }
    }
}
