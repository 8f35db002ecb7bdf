/*
 * Extension methods on subscription feeds that decide whether the running product handles a feed
 * type, where the feed's files live on disk, and whether they are all present and current.
 * CheckInstallation builds each file path from the base folder that GetFeedBaseFolder gives, and
 * stores its answer on the feed.
 */
using PRITEDEX.Freedom.Settings;
using System.IO;
using Garvelin.Components.ThunderCloud.Client;
using Garvelin.Core;

namespace Garvelin.ThunderCloud
{
    // Subscription helper function that are automatically included to all feed object using the class name.extension syntax.
    static class FeedExtensions
    {

        /// <summary>
        /// Types not named in either group, and the Edge-only types under any other product, fall
        /// through and give false.
        /// </summary>
        public static bool IsFeedSupported(this SubscriptionInfo.Feed feed)
        {
            var isSupported = false;
            switch (feed.Type)
            {
                case SubscriptionInfo.FeedType.Borders:
                case SubscriptionInfo.FeedType.Terrain:
                case SubscriptionInfo.FeedType.PostcodeData:
                case SubscriptionInfo.FeedType.ThunderCache:
                case SubscriptionInfo.FeedType.Maps:
                case SubscriptionInfo.FeedType.Layers:
                    // Irrespective of product, all of these are valid.
                    isSupported = true;
                    break;

                case SubscriptionInfo.FeedType.Vector:
                case SubscriptionInfo.FeedType.Overlay:
                case SubscriptionInfo.FeedType.Document:
					// These feed types are for the Edge product only.
					if (SettingsManager.Product == Product.GarvelinEdge)
                        isSupported = true;
                    break;
            }
            return isSupported;
        }

        /// <summary>
        /// Gives a folder relative to the data root that ends with a separator or is empty. Maps,
        /// Borders, ThunderCache, Layers and any other unlisted type give the empty string, so
        /// their files sit in the root itself.
        /// </summary>
        public static string GetFeedBaseFolder(this SubscriptionInfo.Feed feed)
        {
            string path;
            switch (feed.Type)
            {
                case SubscriptionInfo.FeedType.Terrain:
                    path = "Terrain" + Path.DirectorySeparatorChar;
                    break;
                case SubscriptionInfo.FeedType.Maps:
                    path = "";
                    break;
                case SubscriptionInfo.FeedType.PostcodeData:
                    path = "Data" + Path.DirectorySeparatorChar + "Postcode" + Path.DirectorySeparatorChar;
                    break;
                case SubscriptionInfo.FeedType.Vector:
                    path = "Vector" + Path.DirectorySeparatorChar;
                    break;
                case SubscriptionInfo.FeedType.Overlay:
                    path = "Subscription Overlays" + Path.DirectorySeparatorChar;
                    break;
                case SubscriptionInfo.FeedType.Document:
                    path = "Subscription Documents" + Path.DirectorySeparatorChar;
                    break;
                default:
                    path = "";
                    break;
            }
            return path;
        }

        /// <summary>
        /// A feed with no file counts as installed. Otherwise the feed needs a manifest without an
        /// error, and every listed file must exist and have been created no earlier than its
        /// manifest time. A missing manifest, or one with an error, gives false; an empty file list
        /// gives true.
        /// </summary>
        public static bool CheckInstallation(this SubscriptionInfo.Feed feed)
        {
            var retVal = false;
                if (string.IsNullOrEmpty(feed.File))
                {
                    retVal = true;
                }
                else if (feed.Manifest != null && feed.Manifest.Error == null)
                {
                    var installed = true;
                    foreach (SubscriptionInfo.ManifestFile fileInfo in feed.Manifest.Files)
                    {
                        string basePath = SystemSettings.Current.DataDirectory;
					    // Layers, overlays and documents go under the user data directory instead
					    // of the shared one.
					    if(feed.Type == SubscriptionInfo.FeedType.Layers || 
                            feed.Type == SubscriptionInfo.FeedType.Overlay ||
                            feed.Type == SubscriptionInfo.FeedType.Document)
					    {
						    basePath = SystemSettings.Current.UserDataDirectory;
					    }
                        // For a Terrain feed listing a.dat this is DataDirectory/Terrain/a.dat.
                        var installFilepath = Path.Combine(Path.Combine(basePath, feed.GetFeedBaseFolder()), fileInfo.File);
                        if (!File.Exists(installFilepath))
                        {
                            installed = false;
                            break;
                        }
                        if (!string.IsNullOrEmpty(fileInfo.TimestampString))
                        {
                            var fi = new FileInfo(installFilepath);
                            // A manifest time with a zone marker is parsed as local time, so it is
                            // taken back to UTC before the compare.
                            var timestamp = fileInfo.Timestamp.Kind == System.DateTimeKind.Local ? fileInfo.Timestamp.ToUniversalTime() : fileInfo.Timestamp;
                            // A file created before the manifest time is older than the published
                            // one, so the feed counts as not installed.
                            if (timestamp > fi.CreationTimeUtc)
                            {
                                installed = false;
                                break;
                            }
                        }
                    }
                    retVal = installed;
                }
            // The result is kept on the feed as well as returned.
            feed.Installed = retVal;
            return retVal;
        }
    }
}
