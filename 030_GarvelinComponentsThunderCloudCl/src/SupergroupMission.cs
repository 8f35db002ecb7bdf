/*
 * Describes one mission in a supergroup for XML. It holds its member list, its default class, and
 * the group ids as strings.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Garvelin.Components.ThunderCloud.Client
{
    public class SupergroupMission
    {
        /// <summary>
        /// Serialized as "missionid" even though the property is named Id.
        /// </summary>
        [XmlAttribute("missionid")]
        public int Id { get; set; }
        [XmlAttribute("uid")]
        public string Uid { get; set; }
        [XmlAttribute("locationid")]
        public string  LocationGroupId { get; set; }
        [XmlAttribute("drawingid")]
        public string DrawingGroupId { get; set; }
        [XmlAttribute("annotationid")]
        public string AnnotationGroupId { get; set; }
        [XmlAttribute("name")]
        public string Name { get; set; }
        [XmlArray("users"), XmlArrayItem("user")]
        public List<GroupMember> GroupMembers { get; set; }
        [XmlAttribute("defaultclass")]
        public string DefaultClass { get; set; }
        [XmlAttribute("defaultclassid")]
        public int DefaultClassId { get; set; }
    }
}
