using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using Garvelin.Components.Common;

namespace Garvelin.Components.ThunderCloud.Client.SubscriptionInfo
{
	/// <summary>
	/// Represents a user's subscription information and permissions.
	/// </summary>
	[XmlRoot("root")]
	public class UserSubscriptions
	{
		/// <summary>
		/// Backing field for Subscriptions, so the setter can link every feed back to the
		/// subscription that holds it.
		/// </summary>
		private SubscriptionList _subscriptions;

		/// <summary>
		///Default constructor.
		/// </summary>
		public UserSubscriptions()
		{

		}

		/// <summary>
		/// Gets or sets the message if an error occurs (do not expect without error code of 0)
		/// </summary>
		[XmlElement("error")]
		public string Error { get; set; }

		/// <summary>
		/// Gets or sets the status of the user subscription. 0 for success.
		/// </summary>
		[XmlElement("status")]
		public int ErrorCode { get; set; }

		/// <summary>
		/// Gets or sets the unique identifier of the user.
		/// </summary>
		[XmlAttribute("userid")]
		public int UserId { get; set; }

		/// <summary>
		/// Gets or sets the unique identifier of the user.
		/// </summary>
		[XmlAttribute("useruid")]
		public string UserUid { get; set; }

		/// <summary>
		/// Gets or sets the user alias sent in place of their job title.
		/// </summary>
		[XmlAttribute("alias")]
		public string UserAlias { get; set; }

		/// <summary>
		/// Gets or sets the unique identifier of the group the member belongs to.
		/// </summary>
		[XmlAttribute("groupid")]
		public int GroupId { get; set; }

		/// <summary>
		/// Gets or sets the unique identifier of the group the member belongs to.
		/// </summary>
		[XmlAttribute("groupuid")]
		public string GroupUid { get; set; }

		/// <summary>
		/// Gets or sets the name of the group the member belongs to.
		/// </summary>
		[XmlAttribute("groupname")]
		public string GroupName { get; set; }

		/// <summary>
		/// Gets or sets the unique identifier of the supergroup the member belongs to.
		/// </summary>
		[XmlAttribute("supergroupid")]
		public int SupergroupId { get; set; }

		/// <summary>
		/// Gets or sets the unique identifier of the supergroup the member belongs to.
		/// </summary>
		[XmlAttribute("supergroupuid")]
		public string SupergroupUid { get; set; }

		/// <summary>
		/// Gets or sets the unique identifier of the member's organisation.
		/// </summary>
		[XmlAttribute("organisationid")]
		public string OrganisationId { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether the User is a super user (leader, captain, etc...)
		/// </summary>
		[XmlAttribute("superuser")]
		public bool Superuser { get; set; }

		/// <summary>
		/// Gets or sets the unique identifier of the operation the user is assigned to.
		/// </summary>
		[XmlAttribute("operationid")]
		public string OperationId { get; set; }

		/// <summary>
		/// Gets or sets the unique identifier of the operation the user is assigned to.
		/// </summary>
		[XmlAttribute("operationuid")]
		public string OperationUid { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether the organisation hides its users' personal information.
		/// </summary>
		[XmlAttribute("orgpiactive")]
		public bool OrgPiActive { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether the user hides their personal information.
		/// </summary>
		[XmlAttribute("userpiactive")]
		public bool UserPiActive { get; set; }

		/// <summary>
		/// Gets or sets the subscriptions the user has. Use this to examine the user's permission of each feed.
		/// </summary>
		[XmlElement("subscriptions")]
		public SubscriptionList Subscriptions
		{
			// Returns the list as assigned; callers that read Items without checking for null
			// depend on a list having been set.
			get { return _subscriptions; }
			// The setter is where back-references are made, so replacing Items contents afterwards
			// leaves new feeds without their Subscription link.
			set
			{
				_subscriptions = value;
				// Assumes the value and its Items are non-null, since it walks every feed at once
				// to set Feed.Subscription.
				foreach (var sub in _subscriptions.Items)
					foreach (Feed feed in sub.Feeds)
						feed.Subscription = sub;
			}
		}

		/// <summary>
		/// Gets all the feeds of a given type that the user is authorised to download.
		/// </summary>
		/// <param name="feedType">The type of feed to filter the results by.</param>
		/// <returns>A list of feeds of the given type that the user is authorised to download.</returns>
		public List<Feed> GetFeeds(FeedType feedType)
		{
			// Feeds are unique by Id. When two subscriptions hold the same feed, the copy from the
			// earlier subscription is kept, along with its Subscription link.
			List<Feed> feeds = new List<Feed>();
			// Assumes Subscriptions has been set; unlike GetAllFeeds, there is no null check here.
			foreach (Subscription sub in Subscriptions.Items)
				foreach (Feed feed in sub.Feeds)
					if (feed.Type == feedType && !feeds.ContainsMatch(checkFeed => checkFeed.Id == feed.Id))
						feeds.Add(feed);
			return feeds;
		}

		/// <summary>
		/// Gets all the files that feeds, grouped by feed type, will deliver to disk.
		/// </summary>
		/// <returns>A dictionary with a feed type as its key, mapping to all files that feeds of this type will deliver to disk.</returns>
		public IDictionary<FeedType, List<string>> GetFilesByFeedType()
		{
			// Every feed type that occurs gets a key, even when none of its feeds has a manifest,
			// so a present key may map to an empty list.
			var files = new Dictionary<FeedType, List<string>>();
			foreach (Subscription ct in Subscriptions.Items)
				foreach (Feed feed in ct.Feeds)
				{
					// The list is created on the first feed of a type and shared by all later
					// feeds of that type.
					if (!files.ContainsKey(feed.Type))
						files.Add(feed.Type, new List<string>());
					List<string> feedTypeFiles = files[feed.Type];
					// A feed without a manifest adds nothing but still registers its type.
					if (feed.Manifest != null)
						foreach (var feedFile in feed.Manifest.Files)
						{
							// Paths are compared exactly, so the same file spelled with different
							// case or separators is listed twice.
							if (!feedTypeFiles.Contains(feedFile.File))
								feedTypeFiles.Add(feedFile.File);
						}
				}
			return files;
		}

		/// <summary>
		/// Gets the feeds that the user is authorised to download and groups them by family name for charts.
		/// </summary>
		/// <returns>A dictionary mapping chart family name (i.e. Australian VTC, etc...) to a list of feeds for the chart for the selected Airservice cycle.</returns>
		public IDictionary<string, IList<Feed>> GetChartFeedsByFamily()
		{
			// Only chart feeds are grouped, and they are already deduplicated by Id.
			var feeds = GetFeeds(FeedType.Chart);
			// Group the feeds by family name
			// Charts follow naming convention <ChartType>-<Family>-<Jeppesen Filename>
			// Group by all but the Jeppesen Filename
			return feeds.Group(chart =>
				{
					// Captures up to the first hyphen after the family. For example "VTC-Sydney
					// East-abc123" groups under "VTC-Sydney East".
					var findFamilyName = Regex.Match(chart.Name, @"(\w+\-[\w\s]+)\-");
					// A name with fewer than two hyphen-separated parts forms a group of its own
					// under its full name.
					if (!findFamilyName.Success)
						return chart.Name;
					return findFamilyName.Groups[1].Value;
				});
		}

		/// <summary>
		/// Gets the latest expiry date of the subscriptions that contain navigation feeds.
		/// </summary>
		/// <returns>The latest expiry date, or <see cref="DateTime.MinValue"/> if there is none.</returns>
		public DateTime GetLastNavigationExpiryDate()
		{
			// MinValue is the "none found" result when there are no subscriptions or no navigation
			// feeds.
			DateTime lastExpireDate = DateTime.MinValue;
			// Guards against both a missing list and missing items, so this is callable before any
			// subscription data is loaded.
			if (Subscriptions != null && Subscriptions.Items != null)
			{
				foreach (var subscription in Subscriptions.Items)
				{
					foreach (var feed in subscription.Feeds)
					{
						// Expiry belongs to the subscription, not the feed, so one navigation feed
						// is enough to count the whole subscription.
						if (feed.Type == FeedType.Navigation && subscription.Expiry > lastExpireDate)
						{
							lastExpireDate = subscription.Expiry;
							// Skips the rest of this subscription's feeds once its expiry is
							// taken; further feeds could not change the result.
							break;
						}
					}
				}

			}
			// For example, navigation subscriptions expiring in March and June give June.
			return lastExpireDate;
		}

		/// <summary>
		/// Each subscription goes on its own line inside the bracketed summary, which is meant for
		/// logging.
		/// </summary>
		public override string ToString()
		{
			StringBuilder subscriptions = new StringBuilder();
			if (Subscriptions != null)
				foreach (Subscription subscription in Subscriptions.Items)
					subscriptions.AppendLine(subscription.ToString());
			return string.Format("[UserSubscriptions: UserId={0}, Subscriptions={1}, Error={2}]", UserId, subscriptions, Error);
		}

		/// <summary>
		/// Like GetFeeds without the type filter. Returns an empty list, not null, when
		/// Subscriptions is unset.
		/// </summary>
		public IList<Feed> GetAllFeeds()
		{
			var list = new List<Feed>();

			if (Subscriptions == null)
				return list;

			foreach (var subscription in Subscriptions.Items)
				foreach (var feed in subscription.Feeds)
					if (list.FindIndex(f => f.Id == feed.Id) == -1) 
						list.Add(feed);

			return list;
		}

		public void Save(IXmlSerialisationService service, string path)
		{
			// Whether failures throw is decided by the service's default rethrow setting.
			service.SerialiseToFile(this, path);
		}

		/// <summary>
		/// May return null or a default instance, depending on how the service handles a missing or
		/// unreadable file.
		/// </summary>
		public static UserSubscriptions FromFile(IXmlSerialisationService service, string path)
		{
			return service.DeserialiseFromFile<UserSubscriptions>(path);
		}

		/// <summary>
		/// Feeds present in cmp but absent here, for example newly granted feeds after a refresh.
		/// Feed equality decides what counts as absent.
		/// </summary>
		public IList<Feed> GetFeedsDifference(UserSubscriptions cmp)
		{
			var feeds = GetAllFeeds();

			// Except also removes duplicates from the result.
			return cmp.GetAllFeeds().Except(feeds).ToList();
		}

		/// <summary>
		/// Returns subscriptions matching the specified type.
		/// </summary>
		/// <param name="subType">The type of subscription to return.</param>
		/// <returns>The subscriptions of the given type.</returns>
		public IList<Subscription> GetSubscriptions(SubscriptionType subType)
		{
			// Assumes Subscriptions is set. The result is a new list, so removing from it does not
			// affect the user's subscriptions.
			return Subscriptions.Items.FindAll(sub => sub.Type == subType);
		}

		/// <summary>
		/// Removes in place from Items. A subscription expiring exactly now is kept, and Expiry is
		/// compared against UTC.
		/// </summary>
		public void RemoveExpiredSubscriptions()
		{
			if (Subscriptions == null)
				return;
			var subs = Subscriptions.Items;
			for(int index = 0; index < subs.Count; ++index)
			{
				var sub = subs[index];
				if (DateTime.UtcNow <= sub.Expiry) 
					continue;
				// Stepping the index back makes the element shifted into the removed slot get
				// checked too.
				subs.Remove(sub); --index;
			}
		}

		/// <summary>
		/// Unlike RemoveExpiredSubscriptions, this assumes Subscriptions is set.
		/// </summary>
		public void RemoveDemoSubscriptions()
		{
			var subs = Subscriptions.Items;
			for(int index = 0; index < subs.Count; ++index)
			{
				var sub = subs[index];
				if (!sub.IsDemo) 
					continue;
				// The same index step-back as above, so consecutive demo subscriptions are all
				// removed.
				subs.Remove(sub); --index;
			}
		}
	}
}
