/*
 * Holds a titled list of integer ids, serialisable to XML with each list entry written as an Id
 * element.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Garvelin.iOS.UI
{
	[Serializable]
	public class PointOfInterestSection
	{
		public string Title { get; set; }

		[XmlArrayItem("Id")]
		public List<int> Ids { get; set; }

		public PointOfInterestSection()
		{
		}

		public PointOfInterestSection(string title, List<int> ids)
		{
			this.Title = title;
			this.Ids = ids;
		}
	}
}
