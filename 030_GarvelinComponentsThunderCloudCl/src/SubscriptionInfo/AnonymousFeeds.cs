/*
 * Maps an XML root element whose feeds element holds feed items onto a list of Feed objects.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Garvelin.Components.ThunderCloud.Client.SubscriptionInfo;

namespace Garvelin.Components.ThunderCloud.Client.SubscriptionInfo
{
	[XmlRoot("root")]
	public class AnonymousFeeds
	{
		public AnonymousFeeds()
		{
		}

		[XmlArray("feeds")]
		[XmlArrayItem("feed")]
		public List<Feed> Feeds { get; set; }
	}
}
