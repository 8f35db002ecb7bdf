// Stand-in for the KMLib library (not served by NuGet): the KML object model that part 026 reads.
using System.Xml.Linq;
using KMLib.Abstract;

namespace KMLib.Feature
{
    /// <summary>A KML GroundOverlay: an image laid over a latitude/longitude box.</summary>
    public class GroundOverlay : AFeature
    {
        public Icon Icon { get; set; }
        public LatLonBox LatLonBox { get; set; }

        internal new static GroundOverlay FromXml(XElement element)
        {
            var icon = KmlXml.Child(element, "Icon");
            var box = KmlXml.Child(element, "LatLonBox");
            return new GroundOverlay
            {
                Icon = icon != null ? Icon.FromXml(icon) : null,
                LatLonBox = box != null ? LatLonBox.FromXml(box) : new LatLonBox()
            };
        }
    }
}
