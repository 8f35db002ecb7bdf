// Stand-in for the KMLib library (not served by NuGet): the KML object model that part 026 reads.
namespace KMLib
{
    /// <summary>The outer boundary of a polygon.</summary>
    public class OuterBoundaryIs
    {
        public LinearRing LinearRing { get; set; }
    }
}
