/*
 * Keeps a record of demo chart feeds in an XML file named ddata.bin in the settings directory, and
 * removes their installed files once they expire. AddFeed and DeleteExpiredFeeds each load the
 * whole record through GetDemoData, change it and write it back with Save. The record is not held
 * in memory between calls. Removal resolves each manifest file against the local application data
 * folder and deletes only paths that stay inside it. The constructor also makes sure a Charts
 * folder exists there.
 */
using System;
using System.IO;
using Talnotix.Core;

namespace Garvelin.Components.ThunderCloud.Client
{
    public class ThunderCloudDemoDataManager : IThunderCloudDemoDataManager
    {
        private readonly string _demoDataPath;
        private readonly IXmlSerialisationService _xmlSerialiser;
        private readonly ITalnotixSettingsManager _settingsManager;

        public ThunderCloudDemoDataManager(ITalnotixSettingsManager settingsManager, IXmlSerialisationService xmlSerialiser)
        {
            _xmlSerialiser = xmlSerialiser;
            _settingsManager = settingsManager;
            // Despite the extension, this file is read and written by the XML serialiser.
            _demoDataPath = Path.Combine(settingsManager.SettingsDirectory, "ddata.bin");
            DemoChartsDirectoryPath = Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Charts");

            if (!Directory.Exists(DemoChartsDirectoryPath))
            {
                Directory.CreateDirectory(DemoChartsDirectoryPath);
            }
        }

        public string DemoChartsDirectoryPath { get; }

        /// <summary>
        /// True only for chart feeds whose subscription is marked demo. For a chart feed,
        /// Subscription must be set or this throws.
        /// </summary>
        public bool IsDemoChartFeed(SubscriptionInfo.Feed feed)
        {
            return feed.Type == SubscriptionInfo.FeedType.Chart && feed.Subscription.IsDemo;
        }

        /// <summary>
        /// Expiry is copied from the subscription and Created is stamped in UTC. Adding the same
        /// feed twice gives two records.
        /// </summary>
        public void AddFeed(SubscriptionInfo.Feed feed)
        {
            var demoData = GetDemoData();
            demoData.Items.Add(new DemoDataItem
            {
                Expiry = feed.Subscription.Expiry,
                Feed = feed,
                Created = DateTime.UtcNow
            });
            Save(demoData);
        }

        public void DeleteExpiredFeeds()
        {
            var demoData = GetDemoData();
            if (demoData.Items.Count == 0)
            {
                return;
            }

            var itemcCount = demoData.Items.Count;
            for (var index = 0; index < demoData.Items.Count; index++)
            {
                var demoDataItem = demoData.Items[index];
                // An item is removed when its expiry has passed or when its creation time lies
                // ahead of the current clock. Every item is removed when navigation is valid and
                // trial mode is off. For example, an item expiring at 10:00 UTC is removed by a
                // run at 10:01.
                if ((DateTime.UtcNow > demoDataItem.Expiry ||
                     DateTime.UtcNow < demoDataItem.Created) ||
                    (_settingsManager.NavigationValid && !_settingsManager.TrialMode))
                {
                    foreach (var manifestFile in demoDataItem.Feed.Manifest.Files)
                    {
                        var filePath = GetPathInsideFolder(
                            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                            manifestFile.File);

                        if (filePath != null && File.Exists(filePath))
                        {
                            File.Delete(filePath);
                        }
                    }
                    demoData.Items.Remove(demoDataItem);
                    // Stepping back keeps the loop on the element that slid into this index after
                    // the removal.
                    index--;
                }
            }

            // With no items left, the record file itself is deleted; otherwise it is rewritten
            // only if something was removed.
            if (demoData.Items.Count == 0)
            {
                File.Delete(_demoDataPath);
                demoData = null;
            }
            else
            {
                if (demoData.Items.Count < itemcCount)
                {
                    Save(demoData);
                }
            }
        }

        /// <summary>
        /// Returns null when relativePath resolves outside folder. The added trailing separator
        /// stops a sibling such as "ChartsX" from passing the prefix test for "Charts".
        /// </summary>
        private static string GetPathInsideFolder(string folder, string relativePath)
        {
            var basePath = Path.GetFullPath(folder);
            if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                basePath += Path.DirectorySeparatorChar;
            }
            var fullPath = Path.GetFullPath(Path.Combine(basePath, relativePath));
            return fullPath.StartsWith(basePath, StringComparison.Ordinal) ? fullPath : null;
        }

        private DemoData GetDemoData()
        {
            if (File.Exists(_demoDataPath))
            {
                // A null result from the serialiser is replaced by an empty record, just as a
                // missing file is.
                var result = _xmlSerialiser.DeserialiseFromFile<DemoData>(_demoDataPath, false) ?? new DemoData();

                return result;
            }
            return new DemoData();
        }

        private void Save(DemoData demoData)
        {
            _xmlSerialiser.SerialiseToFile(demoData, _demoDataPath, false);
        }
    }
}
