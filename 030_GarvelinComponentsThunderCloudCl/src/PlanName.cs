/*
 * Maps a numeric plan id to its display name for XML.
 */
using System.Xml.Serialization;

namespace Garvelin.Components.ThunderCloud.Client
{
    public class PlanName
    {
        [XmlAttribute("id")]
        public int Id { get; set; }
        [XmlAttribute("name")]
        public string Name { get; set; }

        public PlanName()
        {

        }
    }
}
