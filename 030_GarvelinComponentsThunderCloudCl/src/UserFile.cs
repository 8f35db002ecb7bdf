/*
 * XML model of one stored file, with every field an attribute of "userfile": identifiers, name,
 * path, size, hash, sharing and deletion flags, originator and timestamps.
 */
using System;
using System.Xml.Serialization;

namespace Garvelin.Components.ThunderCloud.Client {
	[XmlRoot ("userfile")]
	public class UserFile {
		[XmlAttribute ("uid")]
		public Guid Uid { get; set; }

		[XmlAttribute ("refuid")]
		public Guid RefUid { get; set; }

		[XmlAttribute ("name")]
		public string Name { get; set; }

		[XmlAttribute ("path")]
		public string Path { get; set; }

		[XmlAttribute ("updated")]
		public DateTime Updated { get; set; }

		[XmlAttribute ("size")]
		public long Size { get; set; }

		[XmlAttribute ("md5")]
		public string Md5 { get; set; }

		[XmlAttribute ("shared")]
		public bool Shared { get; set; }

		[XmlAttribute ("originator")]
		public int Originator { get; set; }

		[XmlAttribute ("originatorname")]
		public string OriginatorName { get; set; }

		/// <summary>
		/// Gives a short summary such as "[UserFile: Name=a.gpx, Updated=..., Size=120, Md5=...]",
		/// leaving out ids, path and sharing fields.
		/// </summary>
		public override string ToString ()
		{
			return string.Format ("[UserFile: Name={0}, Updated={1}, Size={2}, Md5={3}]", Name, Updated, Size, Md5);
		}

		[XmlAttribute ("deleted")]
		public bool Deleted { get; set; }

		[XmlAttribute ("exists")]
		public bool Exists { get; set; }

		[XmlAttribute ("shareddate")]
		public DateTime SharedDate { get; set; }
	}
}
