/*
 * One pending copy of unpacked files, stored as a DelayedInstall element with name, source and
 * destination attributes.
 */
using System.Xml.Serialization;

namespace Garvelin.ThunderCloud
{
    [XmlRoot("DelayedInstall")]
    public class DelayedInstall
    {
        [XmlAttribute("name")]
        public string Name { get; set; }

        [XmlAttribute("source")]
        public string Source { get; set; }

        [XmlAttribute("destination")]
        public string Destination { get; set; }
    }
}
