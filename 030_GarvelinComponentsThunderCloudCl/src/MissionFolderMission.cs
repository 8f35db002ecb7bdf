using System.Xml.Serialization;

namespace Garvelin.Components.ThunderCloud.Client
{
    /// <summary>
    /// Places a mission in a mission folder.
    /// </summary>
    public class MissionFolderMission
    {
        [XmlAttribute("missionid")]
        public int MissionId { get; set; }
        [XmlAttribute("folderid")]
        public int MissionFolderId { get; set; }
    }
}
