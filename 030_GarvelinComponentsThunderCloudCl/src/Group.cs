using System.Collections.Generic;
using System.Xml.Serialization;

namespace Garvelin.Components.ThunderCloud.Client
{
    /// <summary>
    /// A group of a given type (for example "Location") with its members.
    /// </summary>
    public class Group
    {
        [XmlAttribute("id")]
        public int Id { get; set; }
        [XmlAttribute("type")]
        public string Type { get; set; }
        [XmlArray("users"), XmlArrayItem("user")]
        public List<GroupMember> GroupMembers { get; set; }
    }
}
