// Stand-in for the KMLib library (not served by NuGet): the KML object model that part 026 reads.
using System.Linq;
using System.Xml.Linq;
using KMLib.Abstract;

namespace KMLib
{
    /// <summary>
    /// A parsed kml document: either a Document (UsesDocument) or a single top-level feature.
    /// </summary>
    public class KMLRoot
    {
        public bool UsesDocument { get; private set; }
        public Document Document { get; private set; }
        public AFeature Feature { get; private set; }

        /// <summary>
        /// Parses KML text; malformed XML throws.
        /// </summary>
        public static KMLRoot FromXml(string xml)
        {
            var kml = XDocument.Parse(xml).Root;
            var root = new KMLRoot();
            var document = KmlXml.Child(kml, "Document");
            if (document != null)
            {
                root.UsesDocument = true;
                root.Document = Document.FromXml(document);
            }
            else
            {
                root.Feature = kml.Elements().Select(AFeature.FromXml).FirstOrDefault(f => f != null);
            }
            return root;
        }
    }
}
