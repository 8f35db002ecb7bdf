/*
 * XML models for groups and users: a collection root holds one group, each group lists its users
 * and nests child groups recursively, and ParentGroup forms a chain upward through nested "parent"
 * elements. RemoteConfigSettingsDTO separately wraps a single "config" element under its own root.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Garvelin.Components.ThunderCloud.Client {
	public class ParentGroup {
		[XmlAttribute ("id")]
		public int Id { get; set; }

		[XmlAttribute ("name")]
		public string Name { get; set; }

		[XmlElement ("parent")]
		public ParentGroup Parent { get; set; }
	}

	[XmlRoot ("root")]
	public class RemoteConfigSettingsDTO {
		[XmlElement ("config")]
		public RemoteConfigDTO Config { get; set; }
	}

	public class User {
		[XmlAttribute ("id")]
		public int Id { get; set; }

		[XmlAttribute ("uid")]
		public string Uid { get; set; }

		[XmlAttribute ("username")]
		public string UserName { get; set; }
	}

	public class UserGroup {
		[XmlArray ("users")]
		[XmlArrayItem ("user")]
		public List<User> Users { get; set; }

		//list of child groups
		[XmlArray ("groups")]
		[XmlArrayItem ("group")]
		public List<UserGroup> ChildGroups { get; set; }

		[XmlAttribute ("id")]
		public int Id { get; set; }

		[XmlAttribute ("name")]
		public string Name { get; set; }

		/// <summary>
		/// The colour is kept as the raw attribute string, and nothing here parses it.
		/// </summary>
		[XmlAttribute ("colour")]
		public string ColourData { get; set; }

		[XmlElement ("parent")]
		public ParentGroup Parent { get; set; }
	}

	[XmlRoot ("root")]
	public class UserGroupCollection {
		[XmlElement ("group")]
		public UserGroup RootGroup { get; set; }
	}
}
