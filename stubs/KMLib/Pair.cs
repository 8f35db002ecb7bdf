// Stand-in for the KMLib library (not served by NuGet): the KML object model that part 026 reads.
using System.Xml.Linq;

namespace KMLib
{
    /// <summary>One entry of a style map: a key (normal, highlight) and the style it points to.</summary>
    public class Pair
    {
        public string Key { get; set; }
        public string StyleUrl { get; set; }

        internal static Pair FromXml(XElement element)
        {
            return new Pair { Key = KmlXml.Text(element, "key"), StyleUrl = KmlXml.Text(element, "styleUrl") };
        }
    }
}
