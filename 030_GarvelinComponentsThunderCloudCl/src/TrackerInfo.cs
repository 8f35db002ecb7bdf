/*
 * XML mapping of one tracker element, holding its error text, IMEI, name and phone as attributes.
 */
using System.Xml.Serialization;

namespace Garvelin.Components.ThunderCloud.Client
{
    [XmlRoot("tracker")]
    public class TrackerInfo
    {
        [XmlAttribute("error")]
        public string Error { get; set; }

        [XmlAttribute("imei")]
        public string Imei { get; set; }

        [XmlAttribute("name")]
        public string Name { get; set; }

        [XmlAttribute("phone")]
        public string Phone { get; set; }
    }
}
