// Stand-in for the KMLib library (not served by NuGet): the KML object model that part 026 reads.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace KMLib
{
    /// <summary>
    /// Element look-ups by local name, so KML with or without the OGC namespace reads the same.
    /// </summary>
    internal static class KmlXml
    {
        public static XElement Child(XElement element, string name)
        {
            return element?.Elements().FirstOrDefault(e => e.Name.LocalName == name);
        }

        public static IEnumerable<XElement> Children(XElement element, string name)
        {
            return element.Elements().Where(e => e.Name.LocalName == name);
        }

        public static string Text(XElement element, string name)
        {
            return Child(element, name)?.Value.Trim();
        }

        public static double Double(XElement element, string name)
        {
            double value;
            return double.TryParse(Text(element, name), NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : 0;
        }

        public static string Id(XElement element)
        {
            return (string)element.Attribute("id");
        }
    }
}
