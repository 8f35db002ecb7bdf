/*
 * Downloads, verifies and installs airspace data from an anonymous cloud feed. UpdateAirspace
 * downloads the archive to the temp folder, checks its MD5 against the feed and extracts it to a
 * fresh temp folder. It then optionally closes the data readers, moves the files into the vector
 * data directory and records the feed's update date. A failure is logged and the whole sequence
 * retried, up to three attempts in all, and the archive is deleted after each attempt that
 * downloaded it. Services are looked up from the application context on each use.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Reflection;
using PRITEDEX.Freedom.DataAccess.Airfields;
using PRITEDEX.Freedom.DataAccess.Airspace;
using PRITEDEX.Freedom.DataAccess.Navaids;
using PRITEDEX.Freedom.DataAccess.Runways;
using PRITEDEX.Freedom.Settings;
using Garvelin.Common;
using Garvelin.Components.Common.Extensions;
using Garvelin.Components.Network;
using Garvelin.Components.ThunderCloud.Client;
using Garvelin.Core;
using Garvelin.IO;
using System.Threading.Tasks;
using SubscriptionInfo = Garvelin.Components.ThunderCloud.Client.SubscriptionInfo;

namespace Garvelin.iOS.UpdateService
{
  public class DataUpdateDownloader
  {
    private const string AIRSPACE_ARCHIVE_FILENAME = @"airspace_1.5.0.zip";

    private static IThunderCloudService s_thunderCloudService =>
            Garvelin.Common.UIContext.Actx.GetService<IThunderCloudService>(false);

    private static IThunderCloudDownloadManager s_thunderCloudDownloadManager =>
            Garvelin.Common.UIContext.Actx.GetService<IThunderCloudDownloadManager>(false);

    private static IObbetixWebClient s_webClient => Garvelin.Common.UIContext.Actx.GetService<IObbetixWebClient>(false);

    public static bool IsConnectedToInternetWifi
    {
      get
      {
        try
        {
          // Any exception from the status check is logged and reported as no Wi-Fi.
          return InternetConnectionStatus.HasWiFiConnection;
        }
        catch (Exception ex)
        {
          Logging.Instance.LogError("DataUpdateDownloader.IsConnectedToInternetWifi", ex);
        }

        return false;
      }
    }

    public static bool IsConnectedToInternet => InternetConnectionStatus.HasInternetConnection;

    public static SubscriptionInfo.Feed GetLatestAirspaceFeed()
    {
      // The entry assembly's name and file version are sent with the archive name in the feed
      // request.
      var name = Assembly.GetEntryAssembly().GetName().Name;
      var version = System.Diagnostics.FileVersionInfo.GetVersionInfo(Assembly.GetEntryAssembly().Location).FileVersion;

      return s_thunderCloudService.GetAnonymousFeed(AIRSPACE_ARCHIVE_FILENAME, name, version);
    }

    public static async Task<bool> UpdateAirspace(SubscriptionInfo.Feed airspaceFeed,
        DownloadProgressDelegate.DownloadProgressEventHandler progress, bool stopReaders,
        int recursions = 0)
    {
      // Attempts with recursions 0, 1 and 2 run; a call with 3 returns false without trying.
      const int MAX_RECURSIONS = 3;
      if (recursions < MAX_RECURSIONS)
      {
        string zipPath = null;

        try
        {
          zipPath = await DownloadAirspaceUpdate(progress);
          // An empty MD5 in the feed skips verification; a mismatch throws and so triggers a
          // retry.
          if (airspaceFeed.Md5 != "")
          {
            var downloadedMd5 = s_thunderCloudDownloadManager.GetMd5HashFromFile(zipPath);
            if (downloadedMd5 != airspaceFeed.Md5)
            {
              throw new Exception("Airspace update MD5 does not match for " + zipPath);
            }
          }

          string tempPath = Path.Combine(Path.GetTempPath(), "Airspace");
          // Leftovers from an earlier run are removed so that only this archive's contents get
          // moved.
          if (Directory.Exists(tempPath))
          {
            Directory.Delete(tempPath, recursive: true);
          }
          Directory.CreateDirectory(tempPath);
          CompressedFileHandler.ExtractZipToPath(zipPath, tempPath);

          if (stopReaders)
          {
            // shut down the service readers BEFORE moving the files so that upgrading
            // files doesn't corrupt data files because they are being accessed
            AirspaceReader.Default.CloseStreams();
            NavaidReader.Default.CloseStreams();
            RunwayReader.Default.CloseStreams();
            AirfieldReader.Default.CloseStreams();
          }
          // The tree is moved and the temp folder removed before the installed date is recorded,
          // so the date changes only after a complete install.
          DirectoryHelper.MoveDirectoriesAndFilesInDirectory(tempPath, SystemSettings.Current.VectorDataDirectory, true,
              true);
          Directory.Delete(tempPath, true);

          SettingsManager.InstalledAirspaceDate = airspaceFeed.Updated;

          return true;
        }
        catch (Exception ex)
        {
          Logging.Instance.LogError("DataUpdateDownloader.UpdateAirspace() - error, retrying", ex);
          // The retry reuses the same feed, so the MD5 and date still come from the original feed.
          return await UpdateAirspace(airspaceFeed, progress, stopReaders, recursions + 1);
        }
        finally
        {
          // Runs after any retry has finished; zipPath is null when the download itself failed.
          if (zipPath != null)
          {
            File.Delete(zipPath);
          }
        }
      }

      return false;
    }

    /// <summary>
    /// Returns the text after the last '/', e.g. "a/b/c.zip" gives "c.zip"; a trailing slash gives
    /// an empty string.
    /// </summary>
    static string GetFileNameFromUrl(string url)
    {
      var tokens = url.Split('/');
      return tokens[tokens.Length - 1];
    }

    private static async Task<string> DownloadAirspaceUpdate(DownloadProgressDelegate.DownloadProgressEventHandler progress)
    {
      // The archive always goes to the same temp path, so a stale copy is deleted first; a failed
      // delete is only logged.
      string documentsDir = Path.GetTempPath();
      var filePath = Path.Combine(documentsDir, AIRSPACE_ARCHIVE_FILENAME);
      try
      {
        if (File.Exists(filePath))
        {
          File.Delete(filePath);
        }
      }
      catch (Exception ex)
      {
        Logging.Instance.LogError("DataUpdateDownloader.DownloadAirspaceUpdate()", ex);
      }

      NameValueCollection nameValueCollection;
      // The download manager supplies the URL and the request headers as a name-value collection.
      var url = s_thunderCloudDownloadManager.GetAnonymousFeedDownloadUrl(AIRSPACE_ARCHIVE_FILENAME, out nameValueCollection);
      var request = s_webClient.CreateRequest(url, nameValueCollection.ToDictionary());
      request.FilePath = filePath;

      await s_webClient.Send(request, default(System.Threading.CancellationToken), (total, current) =>
      {
        // Progress reports byte counts narrowed to int, current before total, with the web client
        // as sender; a null handler is skipped.
        progress?.Invoke(s_webClient, new DownloadProgressEventArgs((int)current, (int)total));
      });

      return filePath;
    }
  }
}
