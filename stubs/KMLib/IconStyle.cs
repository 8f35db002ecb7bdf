// Stand-in for the KMLib library (not served by NuGet): the KML object model that part 026 reads.
using System.Xml.Linq;

namespace KMLib
{
    /// <summary>The icon of a style and its scale (1 when not given).</summary>
    public class IconStyle : Style
    {
        public Icon Icon { get; set; }
        public float scale { get; set; } = 1;

        internal new static IconStyle FromXml(XElement element)
        {
            var icon = KmlXml.Child(element, "Icon");
            var iconStyle = new IconStyle { Id = KmlXml.Id(element), Icon = icon != null ? Icon.FromXml(icon) : null };
            if (KmlXml.Child(element, "scale") != null)
                iconStyle.scale = (float)KmlXml.Double(element, "scale");
            return iconStyle;
        }
    }
}
