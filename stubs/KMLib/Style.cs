// Stand-in for the KMLib library (not served by NuGet): the KML object model that part 026 reads.
using System.Collections.Generic;
using System.Xml.Linq;

namespace KMLib
{
    /// <summary>
    /// A KML Style; the sub-styles it holds (IconStyle) are in Lists.
    /// </summary>
    public class Style
    {
        public string Id { get; set; }
        public List<Style> Lists { get; set; } = new List<Style>();

        internal static Style FromXml(XElement element)
        {
            var style = new Style { Id = KmlXml.Id(element) };
            var iconStyle = KmlXml.Child(element, "IconStyle");
            if (iconStyle != null)
                style.Lists.Add(IconStyle.FromXml(iconStyle));
            return style;
        }
    }
}
