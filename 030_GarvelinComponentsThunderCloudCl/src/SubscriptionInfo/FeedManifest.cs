/*
 * Holds a feed's manifest, a list of files plus an optional error attribute, and defines
 * FeedRegion, a bounding box whose properties can be set only through its internal constructor.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Garvelin.Components.ThunderCloud.Client.SubscriptionInfo
{
	[XmlRoot("manifest")]
	public class FeedManifest
	{
		#region Public Properties
		[XmlArray("files")]
		[XmlArrayItem("file")]
		public List<ManifestFile> Files { get; set; }

		[XmlAttribute("error")]
		public string Error { get; set; }

		#endregion

		#region Constructor

		public FeedManifest()
		{
		}

		#endregion
	}

	public struct FeedRegion
	{
		/// <summary>
		/// Internal, so code outside this assembly obtains regions from Feed.Region instead of
		/// building them.
		/// </summary>
		internal FeedRegion(double leftLongitude, double rightLongitude, double topLatitude, double bottomLatitude)
		{
			LeftLongitude = leftLongitude;
			RightLongitude = rightLongitude;
			TopLatitude = topLatitude;
			BottomLatitude = bottomLatitude;
		}

		public double LeftLongitude { get; private set; }
		public double RightLongitude { get; private set; }
		public double TopLatitude { get; private set; }
		public double BottomLatitude { get; private set; }
	};
}
