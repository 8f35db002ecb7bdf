using System.Xml.Serialization;

namespace Garvelin.Components.ThunderCloud.Client
{
    /// <summary>
    /// A user of a class shared from another supergroup; named like the attributes of SharedClass.
    /// </summary>
    public class SharedUser
    {
        [XmlAttribute("Id")]
        public int Id { get; set; }
        [XmlAttribute("UserName")]
        public string UserName { get; set; }
        [XmlAttribute("Alias")]
        public string Alias { get; set; }
    }
}
