/*
 * Finds and fetches GRIB2 forecast files in the user's internet cache folder. GetFiles lists the
 * cached files, deletes any whose name-encoded forecast hour has passed, and returns the rest with
 * their times. The GetGrib2 overloads build a download request for pressure levels or named levels
 * plus parameters. They reuse a non-empty cached file with the request's file name and otherwise
 * download into that folder. DatedGrib2File pairs a file's time with its path.
 */
using Garvelin.Weather.Grib2;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using static System.Environment;

namespace Garvelin.Weather
{
    internal static class Grib2Manager
    {
        public static IList<DatedGrib2File> GetFiles()
        {
            string[] paths = Directory.GetFiles(Environment.GetFolderPath(SpecialFolder.InternetCache), "*.grib2");
            List<DatedGrib2File> results = new List<DatedGrib2File>();
            for (int i = 0; i < paths.Length; i++)
            {
                var path = paths[i];
                var fileName = System.IO.Path.GetFileName(path);
                // Names shorter than 15 characters are skipped; longer ones must start with
                // yyyyMMddHH, or ParseExact throws and ends the whole scan.
                if (fileName.Length >= 15)
                {
                    DateTime time = DateTime.ParseExact(fileName.Substring(0, 10), "yyyyMMddHH", CultureInfo.InvariantCulture);
                    // The prefix is compared with UtcNow, so a file for the current hour is
                    // deleted once that hour has begun, and only later hours are returned.
                    if (time < DateTime.UtcNow)
                    {
                        File.Delete(path);
                    }
                    else
                    {
                        results.Add(new DatedGrib2File(time, path));
                    }
                }
            }

            return results;
        }

        public static async Task<string> GetGrib2(int millibars, params string[] parameters)
        {
            NcepGfsForecastsDownloader downloader = new NcepGfsForecastsDownloader();

            downloader.AddMillibarLevel(millibars);
            downloader.AddParams(parameters);

            string filename = downloader.GetFilename();
            // A zero-length file counts as missing, so an empty leftover is downloaded again
            // instead of being returned.
            if (File.Exists(Path.Combine(Environment.GetFolderPath(SpecialFolder.InternetCache), filename)) && new FileInfo(Path.Combine(Environment.GetFolderPath(SpecialFolder.InternetCache), filename)).Length != 0L)
            {
                return Path.Combine(Environment.GetFolderPath(SpecialFolder.InternetCache), filename);
            }

            // ConfigureAwait(false) lets the rest run without the caller's context, which matters
            // because Grib2Service can block on this task through Result.
            return await downloader.Download(Environment.GetFolderPath(SpecialFolder.InternetCache), false).ConfigureAwait(false);
        }

        /// <summary>
        /// Same flow as the millibar overload, with the levels given as strings.
        /// </summary>
        public static async Task<string> GetGrib2(string[] levels, params string[] parameters)
        {
            NcepGfsForecastsDownloader downloader = new NcepGfsForecastsDownloader();

            downloader.AddLevels(levels);
            downloader.AddParams(parameters);

            string filename = downloader.GetFilename();
            if (File.Exists(Path.Combine(Environment.GetFolderPath(SpecialFolder.InternetCache), filename)) && new FileInfo(Path.Combine(Environment.GetFolderPath(SpecialFolder.InternetCache), filename)).Length != 0L)
            {
                return Path.Combine(Environment.GetFolderPath(SpecialFolder.InternetCache), filename);
            }

            return await downloader.Download(Environment.GetFolderPath(SpecialFolder.InternetCache), false).ConfigureAwait(false);
        }
    }

    public struct DatedGrib2File
    {
        public readonly DateTime Date;
        public readonly string Path;

        public DatedGrib2File(DateTime date, string path)
        {
            Date = date;
            Path = path;
        }
    }
}
