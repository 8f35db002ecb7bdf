// Stand-in for the KMLib library (not served by NuGet): the KML object model that part 026 reads.
namespace KMLib.Abstract
{
    /// <summary>Base of the geometries a placemark can hold.</summary>
    public abstract class AGeometry
    {
    }
}
