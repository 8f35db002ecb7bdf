using System.Xml.Serialization;

namespace Garvelin.Components.ThunderCloud.Client
{
    /// <summary>
    /// The set (mission) a group invite is for.
    /// </summary>
    public class GroupSet
    {
        [XmlAttribute("name")]
        public string Name { get; set; }
    }
}
