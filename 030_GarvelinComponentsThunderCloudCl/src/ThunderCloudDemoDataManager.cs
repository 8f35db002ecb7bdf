/*
 * Records demo chart feeds in an XML-serialised file in the settings directory and later removes
 * them together with their downloaded files. AddFeed and DeleteExpiredFeeds each reload the whole
 * record, change it and write it back, so nothing is cached between calls. Manifest files are
 * deleted only when their resolved path stays inside the local application data folder.
 */
using System.IO;
using Garvelin.Components.Common;

namespace Garvelin.Components.ThunderCloud.Client
{

    public class ThunderCloudDemoDataManager : IThunderCloudDemoDataManager
    {
        private readonly string _demoDataPath;
        private readonly IXmlSerialisationService _xmlSerialiser;
        private readonly ITalnotixSettingsManager _settingsManager;

        public string DemoChartsDirectoryPath { get; }

        public ThunderCloudDemoDataManager(ITalnotixSettingsManager settingsManager, IXmlSerialisationService xmlSerialiser)
        {
            _xmlSerialiser = xmlSerialiser;
            _settingsManager = settingsManager;
            _demoDataPath = Path.Combine(settingsManager.SettingsDirectory, "ddata.bin");
            DemoChartsDirectoryPath = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "Charts");

            if (!Directory.Exists(DemoChartsDirectoryPath))
            {
                Directory.CreateDirectory(DemoChartsDirectoryPath);
            }
        }

        public bool IsDemoChartFeed(SubscriptionInfo.Feed feed)
        {
            return feed.Type == SubscriptionInfo.FeedType.Chart && feed.Subscription.IsDemo;
        }
        
        public void AddFeed(SubscriptionInfo.Feed feed)
        {
            var demoData = GetDemoData();
            // The subscription expiry and current UTC time saved here are the values
            // DeleteExpiredFeeds compares against.
            demoData.Items.Add(new DemoDataItem()
            {
                Expiry = feed.Subscription.Expiry,
                Feed = feed,
                Created = System.DateTime.UtcNow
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

            var oldCount = demoData.Items.Count;

            for (var i = 0; i < demoData.Items.Count; i++)
            {
                var item = demoData.Items[i];

                // An item goes when its expiry has passed or its creation time lies in the future;
                // when navigation is valid and trial mode is off, every item goes.
                if ((System.DateTime.UtcNow > item.Expiry ||
                    System.DateTime.UtcNow < item.Created ||
                    (_settingsManager.NavigationValid && !_settingsManager.TrialMode)))
                {
                    foreach (var file in item.Feed.Manifest.Files)
                    {
                        var path = GetPathInDirectory(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), file.File);
                        if (path != null && File.Exists(path))
                            File.Delete(path);
                    }

                    demoData.Items.Remove(item);
                    // Stepping i back keeps the loop on the item that slid into this index, which
                    // would otherwise be skipped.
                    i--;
                }
            }

            // An emptied record deletes the file rather than saving an empty list, and an
            // unchanged record is not rewritten.
            if (demoData.Items.Count == 0)
            {
                File.Delete(_demoDataPath);
                demoData = null;
            }
            else if (demoData.Items.Count < oldCount)
            {
                Save(demoData);
            }
        }

        private static string GetPathInDirectory(string baseDirectory, string fileName)
        {
            var basePath = Path.GetFullPath(baseDirectory);
            // The added separator stops a sibling such as "Local2" from passing the prefix test
            // for "Local"; "Charts/a.ddf" resolves inside and is returned, while "../a.ddf" yields
            // null.
            if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
                basePath += Path.DirectorySeparatorChar;

            var fullPath = Path.GetFullPath(Path.Combine(basePath, fileName));
            return fullPath.StartsWith(basePath, System.StringComparison.OrdinalIgnoreCase) ? fullPath : null;
        }

        private DemoData GetDemoData()
        {
            // A missing file or a null deserialisation result both give a fresh empty record.
            return File.Exists(_demoDataPath) ? (_xmlSerialiser.DeserialiseFromFile<DemoData>(_demoDataPath) ?? new DemoData()) : new DemoData();
        }

        private void Save(DemoData demoData)
        {
            _xmlSerialiser.SerialiseToFile(demoData, _demoDataPath);
        }
    }
}
