// Stand-in for the KMLib library (not served by NuGet): the KML object model that part 026 reads.
using System.Xml.Linq;
using KMLib.Abstract;

namespace KMLib.Feature
{
    /// <summary>A KML NetworkLink: KML fetched from elsewhere, through Link or the older Url.</summary>
    public class NetworkLink : AFeature
    {
        public Url Url { get; set; }
        public Icon Link { get; set; }

        internal new static NetworkLink FromXml(XElement element)
        {
            var url = KmlXml.Child(element, "Url");
            var link = KmlXml.Child(element, "Link");
            return new NetworkLink
            {
                Url = url != null ? Url.FromXml(url) : null,
                Link = link != null ? Icon.FromXml(link) : null
            };
        }
    }
}
