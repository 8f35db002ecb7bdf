// Stand-in for the KMLib library (not served by NuGet): the KML object model that part 026 reads.
using KMLib.Abstract;

namespace KMLib.Feature
{
    /// <summary>A KML ScreenOverlay: an image fixed to the screen.</summary>
    public class ScreenOverlay : AFeature
    {
    }
}
