/*
 * XML-mapped classes for a user file listing. UserFilesets is the root holding filesets, and each
 * fileset groups UserFile entries that share a category, destination and shared flag. Every scalar
 * is an attribute, and the lists are wrapped element arrays.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace Garvelin.Components.ThunderCloud.Client
{
    [XmlRoot("userfile")]
    public class UserFile
    {
        [XmlAttribute("name")]
        public string Name { get; set; }

        [XmlAttribute("path")]
        public string Path { get; set; }

        [XmlAttribute("updated")]
        public DateTime Updated { get; set; }

        [XmlAttribute("size")]
        public long Size { get; set; }

        [XmlAttribute("md5")]
        public string Md5 { get; set; }

        [XmlAttribute("shared")]
        public bool Shared { get; set; }

        [XmlAttribute("originator")]
        public int Originator { get; set; }

        [XmlAttribute("originatorname")]
        public string OriginatorName { get; set; }

        /// <summary>
        /// Shows only the name, update time, size and hash; the other attributes are left out.
        /// </summary>
        public override string ToString()
        {
            return string.Format("[UserFile: Name={0}, Updated={1}, Size={2}, Md5={3}]", Name, Updated, Size, Md5);
        }

        [XmlAttribute("deleted")]
        public bool Deleted { get; set; }

        [XmlAttribute("exists")]
        public bool Exists { get; set; }

        [XmlAttribute("shareddate")]
        public DateTime SharedDate { get; set; }
    }

    [XmlRoot("userfileset")]
    public class UserFileset
    {
        [XmlAttribute("category")]
        public string Category { get; set; }

        /// <summary>
        /// Holds the destination exactly as received; Destination adds the shared-group prefix.
        /// </summary>
        [XmlAttribute("destination")]
        public string RawDestination { get; set; }

        [XmlAttribute("shared")]
        public bool Shared { get; set; }

        [XmlArray("files")]
        [XmlArrayItem("userfile")]
        public List<UserFile> Files { get; set; }

        [XmlAttribute("groupid")]
        public int GroupId { get; set; }

        [XmlAttribute("groupname")]
        public string GroupName { get; set; }

        /// <summary>
        /// For a shared fileset, the raw destination is nested under SharedData and the group id.
        /// For example, GroupId 7 with "Maps" gives "SharedData/7/Maps" using the platform
        /// separator. A rooted RawDestination drops the prefix, because Path.Combine keeps the last
        /// rooted part. With no setter, this property is not written by XmlSerializer.
        /// </summary>
        public string Destination
        {
            get
            {
                var fileDestination = Shared
                    ? Path.Combine("SharedData", GroupId.ToString(), RawDestination)
                    : RawDestination;
                return fileDestination;
            }
        }
    }

    [XmlRoot("root")]
    public class UserFilesets
    {
        [XmlAttribute("groupid")]
        public int GroupId { get; set; }

        [XmlAttribute("groupname")]
        public string GroupName { get; set; }

        [XmlArray("filesets")]
        [XmlArrayItem("userfileset")]
        public List<UserFileset> Filesets { get; set; }
    }
}
