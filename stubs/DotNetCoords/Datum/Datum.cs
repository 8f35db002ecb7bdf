// Stand-in for the DotNetCoords library (not served by NuGet): the base of its datums.
namespace DotNetCoords.Datum
{
    /// <summary>
    /// A geodetic datum: its ellipsoid and its shift to WGS84, as an OGC WKT geographic
    /// coordinate system that the projection engine reads.
    /// </summary>
    public abstract class Datum
    {
        protected Datum(string name, string geographicWkt)
        {
            Name = name;
            GeographicWkt = geographicWkt;
        }

        public string Name { get; }

        internal string GeographicWkt { get; }
    }
}
