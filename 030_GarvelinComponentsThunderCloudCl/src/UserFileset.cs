/*
 * XML model of a group of user files under one category and destination, with a computed
 * Destination that depends on sharing.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Garvelin.Components.ThunderCloud.Client {
	[XmlRoot ("userfileset")]
	public class UserFileset {
		[XmlAttribute ("category")]
		public string Category { get; set; }

		[XmlAttribute ("destination")]
		public string RawDestination { get; set; }

		[XmlAttribute ("shared")]
		public bool Shared { get; set; }

		[XmlArray ("files")]
		[XmlArrayItem ("userfile")]
		public List<UserFile> Files { get; set; }

		[XmlAttribute ("groupid")]
		public int GroupId { get; set; }

		[XmlAttribute ("groupname")]
		public string GroupName { get; set; }

		/// <summary>
		/// Shared sets go under SharedData and the group id, so GroupId 7 and "Routes" give
		/// "SharedData/7/Routes" with the platform separator; unshared sets return RawDestination
		/// unchanged.
		/// </summary>
		public string Destination {
			get {
				if (Shared) {
					return System.IO.Path.Combine ("SharedData", this.GroupId.ToString (), RawDestination);
				}
				return RawDestination;
			}
		}
	}
}
