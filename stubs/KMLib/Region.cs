// Stand-in for the KMLib library (not served by NuGet): the KML object model that part 026 reads.
namespace KMLib
{
    /// <summary>
    /// A KML Region; a feature without one takes its container's.
    /// </summary>
    public class Region
    {
    }
}
