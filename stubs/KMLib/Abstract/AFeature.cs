// Stand-in for the KMLib library (not served by NuGet): the KML object model that part 026 reads.
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using KMLib.Feature;

namespace KMLib.Abstract
{
    /// <summary>
    /// Base of the KML features: name, style reference, inline styles and region.
    /// </summary>
    public abstract class AFeature
    {
        public string Id { get; set; }
        public string name { get; set; }
        public string styleUrl { get; set; }
        public List<Style> Styles { get; set; } = new List<Style>();
        public Region Region { get; set; }

        /// <summary>
        /// The feature an element stands for, or null for an element that is no feature.
        /// </summary>
        internal static AFeature FromXml(XElement element)
        {
            AFeature feature;
            switch (element.Name.LocalName)
            {
                case "Placemark":
                    feature = Placemark.FromXml(element);
                    break;
                case "Folder":
                    feature = Folder.FromXml(element);
                    break;
                case "GroundOverlay":
                    feature = GroundOverlay.FromXml(element);
                    break;
                case "NetworkLink":
                    feature = NetworkLink.FromXml(element);
                    break;
                case "ScreenOverlay":
                    feature = new ScreenOverlay();
                    break;
                default:
                    return null;
            }

            feature.Id = KmlXml.Id(element);
            feature.name = KmlXml.Text(element, "name");
            feature.styleUrl = KmlXml.Text(element, "styleUrl");
            feature.Styles = KmlXml.Children(element, "Style").Select(Style.FromXml).ToList();
            if (KmlXml.Child(element, "Region") != null)
                feature.Region = new Region();
            return feature;
        }

        internal static List<AFeature> ListFromXml(XElement container)
        {
            return container.Elements().Select(FromXml).Where(f => f != null).ToList();
        }
    }
}
