/*
 * Tests that drive ThunderCloudResFileManager through a mocked download manager. Each test writes
 * a small zip, raises DownloadCompleted for it with a Feed, and waits for the manager's extraction
 * events. Handlers push event args into BlockingCollections, so TryTake with a timeout can wait
 * for work finished off the test thread. The three cases cover a chart feed unpacked into the
 * charts folder, a charts path that is a file so the move fails, and a truncated archive that is
 * reported failed and left on disk. Every test uses a fresh folder under the temp path and deletes
 * it in finally.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Garvelin.Components.Common;
using Garvelin.Components.ThunderCloud.Client;
using Garvelin.Components.ThunderCloud.Client.SubscriptionInfo;
using ICSharpCode.SharpZipLib.Zip;
using Moq;
using Xunit;

namespace Garvelin.MissionControl.Tests.ThunderCloud
{
    /// <summary>
    /// ThunderCloudResFileManager with the program's ResFileHandlerWrapper: a completed chart feed
    /// download is unpacked, with progress, into the charts folder.
    /// </summary>
    public class FeedExtractionTests
    {
        // A chart feed archive as the server sends it: a Charts folder with one folder per chart.
        private static void WriteChartFeed(string zipPath)
        {
            // The archive holds one entry, Charts/North/north.map, containing the text "chart
            // tiles". Disposing the stream finishes the zip.
            using (var zip = new ZipOutputStream(File.Create(zipPath)))
            {
                zip.PutNextEntry(new ZipEntry("Charts/North/north.map"));
                var data = Encoding.ASCII.GetBytes("chart tiles");
                zip.Write(data, 0, data.Length);
                zip.CloseEntry();
            }
        }

        // The program's resfile manager, on a download manager the test drives.
        private static ThunderCloudResFileManager NewManager(Mock<IThunderCloudDownloadManager> downloads, ITalnotixSettingsManager settings)
        {
            // Only the download manager mock is driven; the demo data and log managers are empty
            // mocks.
            return new ThunderCloudResFileManager(downloads.Object, Mock.Of<IThunderCloudDemoDataManager>(),
                new ResFileHandlerWrapper(), settings, Mock.Of<ITalnotixLogManager>());
        }

        // The download manager reports the feed's archive at zipPath downloaded.
        private static void CompleteDownload(Mock<IThunderCloudDownloadManager> downloads, string zipPath, Feed feed)
        {
            var download = new Download("http://127.0.0.1/FeedHandler.ashx", null)
            {
                FileName = Path.GetFileName(zipPath), FilePath = zipPath, Feed = feed
            };
            // Raising the event with a null subscription is how Moq fires it on the mock that the
            // manager subscribed to.
            downloads.Raise(d => d.DownloadCompleted += null, new DownloadEventArgs(download));
        }

        // The test's folder, and the temp folder an extraction left behind.
        private static void DeleteFolders(string root, string zipPath)
        {
            Directory.Delete(root, true);
            // This also removes the folder named after the archive with _tmp, in the temp path,
            // which a failed extraction can leave behind.
            var extractTo = Path.Combine(Path.GetTempPath(), Path.GetFileNameWithoutExtension(zipPath)) + "_tmp";
            if (Directory.Exists(extractTo))
                Directory.Delete(extractTo, true);
        }

        [Fact]
        public void CompletedChartDownloadIsUnpackedIntoTheChartsFolder()
        {
            // A GUID in each name gives every run its own folder and archive.
            var root = Path.Combine(Path.GetTempPath(), "feeds-" + Guid.NewGuid().ToString("N"));
            var charts = Path.Combine(root, "Charts");
            Directory.CreateDirectory(charts);
            var zipPath = Path.Combine(root, "chartfeed-" + Guid.NewGuid().ToString("N") + ".zip");
            WriteChartFeed(zipPath);
            try
            {
                var downloads = new Mock<IThunderCloudDownloadManager>();
                // Mock.Of with a predicate makes ChartsDirectory return the test's folder.
                var settings = Mock.Of<ITalnotixSettingsManager>(s => s.ChartsDirectory == charts);
                var manager = NewManager(downloads, settings);

                var progress = new ConcurrentQueue<int>();
                var completed = new BlockingCollection<DownloadProgressEventArgs>();
                // Progress values go into a concurrent queue because the events may be raised on
                // another thread.
                manager.ExtractionProgressed += (s, e) => progress.Enqueue(e.CurrentProgress);
                manager.ExtractionCompleted += (s, e) => completed.Add(e);

                var feed = new Feed { TypeId = (int)FeedType.Chart, Manifest = new FeedManifest { Files = new List<ManifestFile>() } };
                CompleteDownload(downloads, zipPath, feed);

                DownloadProgressEventArgs done;
                // This waits up to ten seconds for completion; TryTake returns false on timeout.
                Assert.True(completed.TryTake(out done, 10000));
                Assert.Same(feed, done.Feed);
                // For this single-entry archive, progress is reported as exactly 0 and then 100.
                Assert.Equal(new[] { 0, 100 }, progress.ToArray());
                // The entry's Charts prefix is dropped, so the file lands in charts/North.
                Assert.Equal("chart tiles", File.ReadAllText(Path.Combine(charts, "North", "north.map")));
                // A successful extraction deletes the downloaded archive and leaves no extraction
                // counted.
                Assert.False(File.Exists(zipPath));
                Assert.Equal(0, manager.NumberOfFilesExtracting);
            }
            finally
            {
                Directory.Delete(root, true);
            }
        }

        [Fact]
        public void ChartThatCannotBeMovedIntoPlaceIsReportedFailed()
        {
            var root = Path.Combine(Path.GetTempPath(), "feeds-" + Guid.NewGuid().ToString("N"));
            var charts = Path.Combine(root, "Charts");
            Directory.CreateDirectory(root);
            // A file at the charts path keeps the extracted folder from being moved into place.
            File.WriteAllText(charts, "a file where the charts folder should be");
            var zipPath = Path.Combine(root, "chartfeed-" + Guid.NewGuid().ToString("N") + ".zip");
            WriteChartFeed(zipPath);
            try
            {
                var downloads = new Mock<IThunderCloudDownloadManager>();
                var settings = Mock.Of<ITalnotixSettingsManager>(s => s.ChartsDirectory == charts);
                var manager = NewManager(downloads, settings);
                var failed = new BlockingCollection<DownloadProgressEventArgs>();
                manager.ExtractionFailed += (s, e) => failed.Add(e);

                var feed = new Feed { TypeId = (int)FeedType.Chart, Manifest = new FeedManifest { Files = new List<ManifestFile>() } };
                CompleteDownload(downloads, zipPath, feed);

                DownloadProgressEventArgs failure;
                Assert.True(failed.TryTake(out failure, 10000));
                // The failure event carries the same Feed instance that was downloaded.
                Assert.Same(feed, failure.Feed);
            }
            finally
            {
                DeleteFolders(root, zipPath);
            }
        }

        [Fact]
        public void CorruptArchiveIsKeptAndNotReportedInstalled()
        {
            var root = Path.Combine(Path.GetTempPath(), "feeds-" + Guid.NewGuid().ToString("N"));
            var vectors = Path.Combine(root, "Vectors");
            Directory.CreateDirectory(vectors);
            var zipPath = Path.Combine(root, "vectorfeed-" + Guid.NewGuid().ToString("N") + ".zip");
            WriteChartFeed(zipPath);
            // a download cut short: the archive loses its end
            using (var file = File.OpenWrite(zipPath))
                file.SetLength(file.Length / 2);
            try
            {
                var downloads = new Mock<IThunderCloudDownloadManager>();
                // The feed is a vector feed, so the vector data directory is the target.
                var settings = Mock.Of<ITalnotixSettingsManager>(s => s.VectorDataDirectory == vectors);
                var manager = NewManager(downloads, settings);

                var failed = new BlockingCollection<DownloadProgressEventArgs>();
                var completed = new BlockingCollection<DownloadProgressEventArgs>();
                manager.ExtractionFailed += (s, e) => failed.Add(e);
                manager.ExtractionCompleted += (s, e) => completed.Add(e);

                var feed = new Feed { TypeId = (int)FeedType.VectorFiles };
                CompleteDownload(downloads, zipPath, feed);

                DownloadProgressEventArgs failure;
                Assert.True(failed.TryTake(out failure, 10000));
                // This polls up to 100 times at 100 ms, about ten seconds, for the count to reach
                // zero after the failure event.
                for (var i = 0; i < 100 && manager.NumberOfFilesExtracting != 0; i++)
                    System.Threading.Thread.Sleep(100);

                Assert.Equal(0, manager.NumberOfFilesExtracting);
                // The truncated archive stays on disk.
                Assert.True(File.Exists(zipPath));
                // No completion may arrive within half a second.
                Assert.False(completed.TryTake(out failure, 500));
            }
            finally
            {
                DeleteFolders(root, zipPath);
            }
        }
    }
}
