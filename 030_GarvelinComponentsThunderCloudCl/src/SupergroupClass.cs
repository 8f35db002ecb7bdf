/*
 * Names one class in a supergroup. It is matched against MissionFolder.ClassId and
 * SupergroupMission.DefaultClassId.
 */
using System.Xml.Serialization;

namespace Garvelin.Components.ThunderCloud.Client
{
    public class SupergroupClass
    {
        [XmlAttribute("name")]
        public string Name { get; set; }
        [XmlAttribute("id")]
        public int Id { get; set; }
        [XmlAttribute("uid")]
        public string Uid { get; set; }
    }
}
