/*
 * XML model of a "root" listing a group's file sets, with the group's id and name as attributes on
 * the root.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Garvelin.Components.ThunderCloud.Client {
	[XmlRoot ("root")]
	public class UserFilesets {
		[XmlAttribute ("groupid")]
		public int GroupId { get; set; }

		[XmlAttribute ("groupname")]
		public string GroupName { get; set; }

		[XmlArray ("filesets")]
		[XmlArrayItem ("userfileset")]
		public List<UserFileset> Filesets { get; set; }
	}
}
