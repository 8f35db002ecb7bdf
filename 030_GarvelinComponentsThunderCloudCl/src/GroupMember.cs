using System.Xml.Serialization;

namespace Garvelin.Components.ThunderCloud.Client
{
    /// <summary>
    /// A user listed as a member of a group, supergroup or mission.
    /// </summary>
    public class GroupMember
    {
        [XmlAttribute("id")]
        public int Id { get; set; }
        [XmlAttribute("name")]
        public string Name { get; set; }
        [XmlAttribute("alias")]
        public string Alias { get; set; }
        [XmlAttribute("icon")]
        public string Icon { get; set; }
        [XmlAttribute("userpiactive")]
        public bool UserPiActive { get; set; }
        [XmlAttribute("classid")]
        public int ClassId { get; set; }
        [XmlAttribute("superuser")]
        public bool Superuser { get; set; }
    }
}
