// Stand-in for the KMLib library (not served by NuGet): the KML object model that part 026 reads.
using System.Xml.Linq;

namespace KMLib
{
    /// <summary>The older Url element of a network link: only its address.</summary>
    public class Url
    {
        public string Href { get; set; }

        internal static Url FromXml(XElement element)
        {
            return new Url { Href = KmlXml.Text(element, "href") };
        }
    }
}
