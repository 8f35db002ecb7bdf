// Stand-in for the KMLib library (not served by NuGet): the KML object model that part 026 reads.
namespace KMLib
{
    /// <summary>Which geometry a placemark holds.</summary>
    public enum GeometryType
    {
        None,
        Point,
        LineString,
        Polygon,
        MultiGeometry
    }
}
