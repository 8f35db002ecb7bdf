// Stand-in for the KMLib library (not served by NuGet): the KML object model that part 026 reads.
using System.Xml.Linq;

namespace KMLib
{
    /// <summary>
    /// A KML link (the Icon of a style or overlay, the Link of a network link): the address and
    /// when it is fetched again.
    /// </summary>
    public class Icon
    {
        public string href { get; set; }
        public RefreshMode refreshMode { get; set; }
        public bool refreshModeSpecified { get; set; }
        public float refreshInterval { get; set; }
        public float viewRefreshTime { get; set; }

        internal static Icon FromXml(XElement element)
        {
            var icon = new Icon
            {
                href = KmlXml.Text(element, "href"),
                refreshInterval = (float)KmlXml.Double(element, "refreshInterval"),
                viewRefreshTime = (float)KmlXml.Double(element, "viewRefreshTime")
            };
            RefreshMode mode;
            var text = KmlXml.Text(element, "refreshMode");
            if (text != null && System.Enum.TryParse(text, out mode))
            {
                icon.refreshMode = mode;
                icon.refreshModeSpecified = true;
            }
            return icon;
        }
    }
}
