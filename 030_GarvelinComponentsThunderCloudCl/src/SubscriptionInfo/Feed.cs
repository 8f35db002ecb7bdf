/*
 * Describes one downloadable data feed as read from XML attributes: identity, type, file, sizes,
 * checksum, a manifest and a bounding box of latitudes and longitudes. Dates travel as yyyy/MM/dd
 * strings and are parsed into DateTime properties by the string setters, while Type and Region are
 * computed from the raw numeric attributes on each read. Equality and hashing use only Id.
 */
using System;
using System.Globalization;
using System.Xml.Serialization;

namespace Garvelin.Components.ThunderCloud.Client.SubscriptionInfo
{
	[XmlRoot("feed")]
	public class Feed : IEquatable<Feed>
	{
		#region Constants

		private const string DATE_FORMAT = "yyyy/MM/dd";

		#endregion

		#region Constructor

		public Feed()
		{
		}

		#endregion

		#region XML Attribute Properties

		[XmlAttribute("id")]
		public int Id { get; set; }

		[XmlAttribute("uid")]
		public string Uid { get; set; }

		[XmlAttribute("name")]
		public string Name { get; set; }

		[XmlAttribute("description")]
		public string Description { get; set; }

		[XmlAttribute("type")]
		public int TypeId { get; set; }

		/// <summary>
		/// An int-to-enum cast never fails, so an unknown type number yields an undefined FeedType
		/// value rather than an error.
		/// </summary>
		[XmlIgnore]
		public FeedType Type => (FeedType)TypeId;

		[XmlAttribute("file")]
		public string File { get; set; }

		/// <summary>
		/// Only this string form is serialised; the setter parses it with the invariant culture and
		/// AssumeUniversal, treating the day as UTC, and wraps a malformed value in a plain
		/// Exception that includes the offending text.
		/// </summary>
		[XmlAttribute("updated")]
		public string UpdatedString
		{
			get => Updated.ToString(DATE_FORMAT, CultureInfo.InvariantCulture);
			set
			{
				try
				{
					Updated = DateTime.ParseExact(value, DATE_FORMAT, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal);
				}
				catch (FormatException e)
				{
					throw new Exception("Feed.UpdatedString setter: invalid date format " + value, e);
				}
			}
		}

		[XmlIgnore]
		public DateTime Updated { get; set; }

		/// <summary>
		/// Follows the same parse and format scheme as UpdatedString, applied to the expiry date.
		/// </summary>
		[XmlAttribute("expiry")]
		public string ExpiryString
		{
			get => Expiry.ToString(DATE_FORMAT, CultureInfo.InvariantCulture);
			set
			{
				try
				{
					Expiry = DateTime.ParseExact(value, DATE_FORMAT, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal);
				}
				catch (FormatException e)
				{
					throw new Exception("Feed.ExpiryString setter: invalid date format " + value, e);
				}
			}
		}

		[XmlIgnore]
		public DateTime Expiry { get; set; }

		[XmlAttribute("size")]
		public long Size { get; set; }

		[XmlAttribute("uncompressed")]
		public long UncompressedSize { get; set; }

		[XmlAttribute("md5")]
		public string Md5 { get; set; }

		[XmlElement("manifest")]
		public FeedManifest Manifest { get; set; }

		[XmlAttribute("leftlongitude")]
		public double LeftLongitude { get; set; }

		[XmlAttribute("rightlongitude")]
		public double RightLongitude { get; set; }

		[XmlAttribute("toplatitude")]
		public double TopLatitude { get; set; }

		[XmlAttribute("bottomlatitude")]
		public double BottomLatitude { get; set; }

		/// <summary>
		/// Builds a new FeedRegion from the four bounding attributes on every read, so later
		/// changes to them show up at once.
		/// </summary>
		[XmlIgnore]
		public FeedRegion Region
		{
			get
			{
				return new FeedRegion(LeftLongitude, RightLongitude, TopLatitude, BottomLatitude);
			}
		}

		#endregion

		#region Public Properties

		[XmlIgnore]
		public bool Installed { get; set; }

		#endregion

		#region Public Methods

		public override string ToString()
		{
			return $"[Feed: Id={Id}, Type={Type}, Name={Name}, File={File}, Updated={Updated}, Expiry={Expiry}]";
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Two feeds count as equal when their Id values match, whatever their other fields;
		/// GetHashCode returns Id so hashed collections agree with this.
		/// </summary>
		public bool Equals(Feed feed)
		{
			if (feed == null)
				return false;

			return (feed.Id == Id);
		}

		public override int GetHashCode()
		{
			return Id;
		}

		#endregion


		/// <summary>
		/// Ignored by the serialiser, so it is null after deserialisation until other code assigns
		/// the owning subscription.
		/// </summary>
		[XmlIgnore]
		public Subscription Subscription { get; set; }
	}
}
