// Stand-in for the KMLib library (not served by NuGet): the KML object model that part 026 reads.
using System.Xml.Linq;

namespace KMLib
{
    /// <summary>The viewpoint of a feature; only its altitude is read.</summary>
    public class LookAt
    {
        public double altitude { get; set; }

        internal static LookAt FromXml(XElement element)
        {
            return new LookAt { altitude = KmlXml.Double(element, "altitude") };
        }
    }
}
