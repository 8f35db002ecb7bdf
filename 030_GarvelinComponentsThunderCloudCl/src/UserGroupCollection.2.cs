using System.Collections.Generic;
using System.Xml.Serialization;

namespace Garvelin.Components.ThunderCloud.Client
{
    public class ParentGroup
    {
        [XmlAttribute("id")]
        public int Id { get; set; }

        [XmlAttribute("name")]
        public string Name { get; set; }

        /// <summary>
        /// The parent group, mapped as a child element since a complex type cannot be an attribute.
        /// </summary>
        [XmlElement("parent")]
        public ParentGroup Parent { get; set; }
    }

    [XmlRoot("root")]
    public class RemoteConfigSettingsDTO
    {
        [XmlElement("config")]
        public RemoteConfigDTO Config { get; set; }
    }

    public class User
    {
        /// <summary>
        /// Gets / sets the user id
        /// </summary>
        [XmlAttribute("id")]
        public int Id { get; set; }

        /// <summary>
        /// Gets / sets the user uid
        /// </summary>
        [XmlAttribute("uid")]
        public string Uid { get; set; }

        /// <summary>
        /// Gets / sets the user name
        /// </summary>
        [XmlAttribute("username")]
        public string UserName { get; set; }
    }

    public class UserGroup
    {
        [XmlArray("users")]
        [XmlArrayItem("user")]
        public List<User> Users { get; set; }

        [XmlArray("groups")]
        [XmlArrayItem("group")]
        public List<UserGroup> ChildGroups { get; set; }

        [XmlAttribute("id")]
        public int Id { get; set; }

        [XmlAttribute("name")]
        public string Name { get; set; }

        [XmlAttribute("colour")]
        public string ColourData { get; set; }

        [XmlElement("parent")]
        public ParentGroup Parent { get; set; }
    }

    [XmlRoot("root")]
    public class UserGroupCollection
    {
        [XmlElement("group")]
        public UserGroup RootGroup { get; set; }
    }
}
