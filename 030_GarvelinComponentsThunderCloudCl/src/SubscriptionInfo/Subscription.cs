/*
 * Models subscription and feed XML for XmlSerializer. A SubscriptionList holds Subscription
 * elements, each Subscription holds Feed elements, and a Feed may carry a FeedManifest of
 * ManifestFile entries. Dates and numeric type codes travel as strings and are converted by paired
 * properties. XmlIgnore members hold derived views or runtime state, such as Installed, Status and
 * the Feed-to-Subscription back-reference. Subscription also combines its feeds into a total size
 * and a list of bounding regions.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Serialization;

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

    [XmlRoot("feed")]
    public class Feed : IEquatable<Feed>
    {
        /// <summary>
        /// Shared by UpdatedString and ExpiryString. The invariant culture keeps the slash
        /// separators literal whatever the current culture is.
        /// </summary>
        private const string DATE_FORMAT = "yyyy/MM/dd";

        public Feed()
        {
        }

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
        /// Casts the raw number with no range check, so an unknown code yields an enum value with
        /// no named member.
        /// </summary>
        [XmlIgnore]
        public FeedType Type { get { return (FeedType)TypeId; } }

        [XmlAttribute("file")]
        public string File { get; set; }

        [XmlAttribute("updated")]
        public string UpdatedString
        {
            get
            {
                // Only the date is written, so any time of day held in Updated is dropped.
                return Updated.ToString(DATE_FORMAT, CultureInfo.InvariantCulture);
            }

            set
            {
                try
                {
                    // Text with no offset is read as midnight UTC. Because AssumeUniversal is used
                    // without AdjustToUniversal, the result comes back converted to local time.
                    Updated = DateTime.ParseExact(value, DATE_FORMAT, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal);
                }
                catch (FormatException ex)
                {
                    // Only a FormatException is wrapped, with the bad text appended. A null value
                    // raises ArgumentNullException unwrapped.
                    throw new Exception("Feed.UpdatedString setter: invalid date format " + value, ex);
                }
            }
        }

        [XmlIgnore]
        public DateTime Updated { get; set; }

        [XmlAttribute("expiry")]
        public string ExpiryString
        {
            get
            {
                return Expiry.ToString(DATE_FORMAT, CultureInfo.InvariantCulture);
            }

            set
            {
                try
                {
                    // Same parsing and error rules as UpdatedString.
                    Expiry = DateTime.ParseExact(value, DATE_FORMAT, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal);
                }
                catch (FormatException ex)
                {
                    throw new Exception("Feed.ExpiryString setter: invalid date format " + value, ex);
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
        /// Built fresh on every read from the four edge attributes, so it reflects their current
        /// values.
        /// </summary>
        [XmlIgnore]
        public FeedRegion Region { get { return new FeedRegion(LeftLongitude, RightLongitude, TopLatitude, BottomLatitude); } }

        public override string ToString()
        {
            return string.Format(
                "[Feed: Id={0}, Type={5}, Name={1}, File={2}, Updated={3}, Expiry={4}]",
                Id,
                Name,
                File,
                Updated,
                Expiry,
                Type);
        }

        /// <summary>
        /// Identity is the Id alone, matching GetHashCode. Two feeds with the same Id but different
        /// names or dates compare equal.
        /// </summary>
        public bool Equals(Feed feed)
        {
            if (feed == null)
            {
                return false;
            }

            return feed.Id == Id;
        }

        public override int GetHashCode()
        {
            // This is not ideal, as it assumes IDs will
            // remain unique for different Feed instances
            return Id;
        }

        /// <summary>
        /// Installed and Subscription are runtime state kept out of the XML. Ignoring the
        /// back-reference also stops serialisation of a Subscription from following each feed back
        /// to it.
        /// </summary>
        [XmlIgnore]
        public bool Installed { get; set; }

        [XmlIgnore]
        public Subscription Subscription { get; set; }
    }

    [XmlRoot("manifest")]
    public class FeedManifest
    {
        public FeedManifest()
        {
            // Pre-created so that a manifest without a files element deserialises to an empty list
            // rather than null.
            Files = new List<ManifestFile>();
        }

        [XmlArray("files")]
        [XmlArrayItem("file")]
        public List<ManifestFile> Files { get; set; }

        [XmlAttribute("error")]
        public string Error { get; set; }
    }

    public struct FeedRegion
    {
        /// <summary>
        /// The constructor is internal and the setters are private, so regions are made only from
        /// feed edges inside this assembly. Chaining to this() initialises every backing field
        /// before the property setters run, as older C# requires in struct constructors.
        /// </summary>
        internal FeedRegion(double leftLongitude, double rightLongitude, double topLatitude, double bottomLatitude)
            : this()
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
    }

    [XmlRoot("file")]
    public class ManifestFile
    {
        [XmlAttribute("md5")]
        public string Md5 { get; set; }

        [XmlIgnore]
        public DateTime Timestamp { get; set; }

        [XmlAttribute("Timestamp")]
        public string TimestampString
        {
            get
            {
                // Both directions use the current culture, so text written under one culture may
                // not parse back under another.
                return Timestamp.ToString();
            }

            set
            {
                try
                {
                    Timestamp = DateTime.Parse(value);
                }
                catch (FormatException ex)
                {
                    throw new Exception("ManifestFile.TimestampString setter: invalid date format " + value, ex);
                }
            }
        }

        /// <summary>
        /// The file name is the element's text content rather than an attribute.
        /// </summary>
        [XmlText]
        public string File { get; set; }
    }

    [XmlRoot("subscription")]
    public class Subscription
    {
        private int _typeId;
        private string _typeStr;

        /// <summary>
        /// XmlSerializer uses this empty public constructor to create instances.
        /// </summary>
        public Subscription()
        {
        }

        [XmlAttribute("id")]
        public int Id { get; set; }

        [XmlAttribute("uid")]
        public string Uid { get; set; }

        [XmlAttribute("name")]
        public string Name { get; set; }

        [XmlAttribute("expiry")]
        public string ExpiryStr { get; set; }

        [XmlIgnore]
        public DateTime Expiry
        {
            get
            {
                // Parsed on every read rather than stored. A missing or malformed expiry attribute
                // makes this throw, and ToString, which reads it, throws too.
                return DateTime.ParseExact(ExpiryStr, "yyyy/MM/dd", CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal);
            }
        }

        [XmlAttribute("valid")]
        public bool Valid { get; set; }

        [XmlArray("feeds")]
        [XmlArrayItem("feed")]
        public List<Feed> Feeds { get; set; }

        [XmlAttribute("image")]
        public string Image { get; set; }

        // If TypeId is not set, then parse TypeStr, which is
        // for backwards compatability.
        [XmlAttribute("type")]
        public string TypeStr
        {
            get
            {
                return _typeStr;
            }

            set
            {
                _typeStr = value;
                // TryParse writes 0 on failure, so text like abc resets the type id to 0. A later
                // TypeId assignment overrides whatever was parsed here.
                Int32.TryParse(value, out _typeId);
            }
        }

        [XmlAttribute("typeid")]
        public int TypeId
        {
            get
            {
                return _typeId;
            }

            set
            {
                _typeId = value;
            }
        }

        /// <summary>
        /// Both type attributes write the one _typeId field, so this reflects whichever was set
        /// last.
        /// </summary>
        [XmlIgnore]
        public SubscriptionType Type { get { return (SubscriptionType)_typeId; } }

        [XmlAttribute("country")]
        public string Country { get; set; }

        [XmlAttribute("countryimage")]
        public string CountryImageUrl { get; set; }

        [XmlAttribute("appstoreid")]
        public string AppStoreProductId { get; set; }

        [XmlAttribute("visibleonaware")]
        public bool VisibleOnAware { get; set; }

        public override string ToString()
        {
            return $"[Subscription: Id={Id}, Name={Name}, Expiry={Expiry}, Valid={Valid}, Feeds={Feeds}]";
        }

        /// <summary>
        /// Sums Size over every feed and returns the sum as unsigned. For example, sizes 100 and
        /// 250 give 350.
        /// </summary>
        public ulong CalculateTotalSizeInBytes()
        {
            long totalSize = 0;

            foreach (Feed feed in Feeds)
            {
                totalSize += feed.Size;
            }
            return (ulong)totalSize;
        }

        public IList<FeedRegion> GetRegions()
        {
            var list = new List<FeedRegion>();
            foreach (Feed feed in Feeds)
            {
                double left = feed.LeftLongitude;
                double right = feed.RightLongitude;
                double top = feed.TopLatitude;
                double bottom = feed.BottomLatitude;
                // A feed counts only if left is above -180, right is below 180 and no edge is
                // exactly 0. For example, left -10, right 5, top 60, bottom 50 is kept, while any
                // feed with left 0 or top 0 is skipped.
                if (left > -180 && right < 180 && top != 0 && bottom != 0 && left != 0 && right != 0)
                {
                    list.Add(feed.Region);
                }
            }

            return list;
        }

        [XmlAttribute("demo")]
        public bool IsDemo { get; set; }

        /// <summary>
        /// Status and StatusText are set at runtime and are never read from or written to the XML.
        /// </summary>
        [XmlIgnore]
        public SubscriptionStatus Status { get; set; }

        [XmlIgnore]
        public string StatusText { get; set; }
    }

    /// <summary>
    /// With no XmlRoot, XmlSerializer uses the class name as the root element name.
    /// </summary>
    public class SubscriptionList
    {
        public SubscriptionList()
        {
            Items = new List<Subscription>();
        }


        /// <summary>
        /// Accepts only the text 0, 1 or 2. Anything else, such as null or 5, clears
        /// IsNavigationStatusSet but leaves NavigationStatus at its previous value, which the
        /// getter keeps reporting.
        /// </summary>
        [XmlAttribute("navigationstatus")]
        // navigation status = 0 navigation is off
        // navigation status = 1 navigation is on
        // navigation status = 2 navigation is update (obsolete because update no longer has navigation).
        public string NavigationStatusId
        {
            // Before any valid value arrives, this returns 0, the number of the default enum
            // value.
            get => ((int)NavigationStatus).ToString();
            set
            {
                if (int.TryParse(value, out int retVal) && (retVal == 0 || retVal == 1 || retVal == 2))
                {
                    NavigationStatus = (NavigationStatus)retVal;
                    IsNavigationStatusSet = true;
                }
                else
                {
                    IsNavigationStatusSet = false;
                }
            }
        }

        [XmlIgnore]
        public NavigationStatus NavigationStatus { get; private set; }

        [XmlIgnore]
        public bool IsNavigationStatusSet { get; private set; }

        /// <summary>
        /// With XmlElement and no wrapper, each subscription is a repeated direct child of the
        /// root.
        /// </summary>
        [XmlElement("subscription")]
        public List<Subscription> Items { get; set; }
    }
}
