using System.Xml.Serialization;

namespace Garvelin.Components.ThunderCloud.Client
{
    /// <summary>
    /// A folder of missions within a class; the class root folder has ParentId -1.
    /// </summary>
    public class MissionFolder
    {
        [XmlAttribute("id")]
        public int Id { get; set; }
        [XmlAttribute("name")]
        public string Name { get; set; }
        [XmlAttribute("classid")]
        public int ClassId { get; set; }
        [XmlAttribute("parentid")]
        public int ParentId { get; set; }
        [XmlAttribute("isarchive")]
        public bool IsArchive { get; set; }
    }
}
