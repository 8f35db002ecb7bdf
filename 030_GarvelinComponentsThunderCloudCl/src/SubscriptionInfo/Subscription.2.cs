/*
 * Describes a subscription read from XML with its feeds, expiry, type and display data, and adds
 * helpers that total feed sizes and collect feed bounding boxes. Status and StatusText are not
 * serialised and are filled by other code.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Serialization;

namespace Garvelin.Components.ThunderCloud.Client.SubscriptionInfo
{
	[XmlRoot("subscription")]
	public class Subscription
	{
		public Subscription()
		{
		}

		public override string ToString()
		{
			return $"[Subscription: Id={Id}, Name={Name}, Expiry={Expiry}, Valid={Valid}, Feeds={Feeds}]";
		}

		#region Public Methods

		/// <summary>
		/// Sums the signed feed sizes in a long and then casts to ulong; feeds of 100 and 250 bytes
		/// give 350, and an empty list gives 0.
		/// </summary>
		public ulong CalculateTotalSizeInBytes()
		{
			long total = 0;

			foreach (var feed in Feeds)
			{
				total += feed.Size;
			}

			return (ulong)total;
		}

		public IList<FeedRegion> GetRegions()
		{
			var list = new List<FeedRegion>();

			foreach (var feed in Feeds)
			{
				// A zero edge is treated as unset and the longitudes must lie strictly inside -180
				// to 180, so left -10, right 20, top 50, bottom 40 is kept while the same box with
				// bottom 0 is dropped.
				if (feed.LeftLongitude > -180 && feed.RightLongitude < 180 && feed.TopLatitude != 0 && feed.BottomLatitude != 0 && feed.LeftLongitude != 0 && feed.RightLongitude != 0)
				{
					list.Add(feed.Region);
				}
			}

			return list;
		}
		#endregion

		#region XML Attribute Properties

		[XmlAttribute("id")]
		public int Id { get; set; }

		[XmlAttribute("uid")]
		public string Uid { get; set; }

		[XmlAttribute("name")]
		public string Name { get; set; }

		[XmlAttribute("expiry")]
		public string ExpiryStr { get; set; }

		[XmlIgnore]
		const string dateFormat = "yyyy/MM/dd";
		/// <summary>
		/// Parsed on every read, so a missing or malformed expiry attribute throws here rather than
		/// during deserialisation.
		/// </summary>
		[XmlIgnore]
		public DateTime Expiry => DateTime.ParseExact(ExpiryStr, dateFormat, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal);

		[XmlAttribute("valid")]
		public bool Valid { get; set; }

		[XmlArray("feeds")]
		[XmlArrayItem("feed")]
		public List<Feed> Feeds { get; set; }

		[XmlAttribute("image")]
		public string Image { get; set; }

		private int _typeId;

		/// <summary>
		/// TypeStr and TypeId share _typeId: setting the string also parses it, and non-numeric
		/// text sets _typeId to 0 because TryParse zeroes its output on failure. Whichever
		/// attribute is applied last wins.
		/// </summary>
		[XmlAttribute("type")]
		public string TypeStr
		{
			get => _typeStr;
			set
			{
				_typeStr = value;
				int.TryParse(value, out _typeId);
			}
		}

		[XmlAttribute("typeid")]
		public int TypeId
		{
			get => _typeId;
			set => _typeId = value;
		}

		private string _typeStr;

		[XmlIgnore]
		public SubscriptionType Type => (SubscriptionType)_typeId;

		[XmlAttribute("country")]
		public string Country { get; set; }

		[XmlAttribute("countryimage")]
		public string CountryImageUrl { get; set; }

		[XmlAttribute("appstoreid")]
		public string AppStoreProductId { get; set; }

		[XmlAttribute("visibleonaware")]
		public bool VisibleOnAware { get; set; }
		#endregion

		[XmlAttribute("demo")]
		public bool IsDemo { get; set; }

		[XmlIgnore]
		public SubscriptionStatus Status { get; set; }

		[XmlIgnore]
		public string StatusText { get; set; }
	}
}
