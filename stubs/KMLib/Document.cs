// Stand-in for the KMLib library (not served by NuGet): the KML object model that part 026 reads.
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using KMLib.Abstract;

namespace KMLib
{
    /// <summary>A KML Document: its shared styles and style maps, and its features in order.</summary>
    public class Document
    {
        public string DocumentId { get; set; }
        public List<Style> Styles { get; set; } = new List<Style>();
        public List<StyleMap> StyleMaps { get; set; } = new List<StyleMap>();
        public List<AFeature> List { get; set; } = new List<AFeature>();
        public Region Region { get; set; }

        internal static Document FromXml(XElement element)
        {
            return new Document
            {
                DocumentId = KmlXml.Id(element),
                Styles = KmlXml.Children(element, "Style").Select(Style.FromXml).ToList(),
                StyleMaps = KmlXml.Children(element, "StyleMap").Select(StyleMap.FromXml).ToList(),
                List = AFeature.ListFromXml(element),
                Region = KmlXml.Child(element, "Region") != null ? new Region() : null
            };
        }
    }
}
