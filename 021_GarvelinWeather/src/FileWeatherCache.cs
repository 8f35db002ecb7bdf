/*
 * Keeps METAR and TAF text as files on disk, one folder per ICAO code under the configured
 * airfield weather directory. Each file is named by the UTC timestamp on its first line plus a
 * .metar or .taf extension. Saves derive that name from the content. Reads list the folder, take
 * the newest timestamp, have FreshenCache delete every older file of that kind, and return the
 * newest text only while it is under an hour old. GetCachedMetars and GetCachedTafs repeat the
 * single reads over a list, and DeleteCache wipes every airfield folder.
 */
using Garvelin.Common;
using PRITEDEX.Freedom.Settings;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace Garvelin.Weather
{
    public class FileWeatherCache : IWeatherCache
    {
        private const string METAR_FILE_EXTENSION = ".metar";
        private const string TAF_FILE_EXTENSION = ".taf";
        /// <summary>
        /// File names hold the timestamp to the second, so two saves for one code and kind with the
        /// same first-line time write the same file, and the later one replaces the earlier.
        /// </summary>
        private const string FILENAME_DATE_FORMAT = "yyyyMMddHHmmss";
        private const string WEATHER_FILEPATH_CONFIG = "weatherfilepath";

        /// <summary>
        /// Age limit for reads: an entry 45 minutes old is returned, while one 60 or more minutes
        /// old gives null but stays on disk until a newer save for that code and kind exists.
        /// </summary>
        private const int EXPIRY_TIME_MINUTES = 60;

        public string GetMetar(string icaoCode)
        {
            return GetWeather(icaoCode, METAR_FILE_EXTENSION);
        }

        public string GetTaf(string icaoCode)
        {
            return GetWeather(icaoCode, TAF_FILE_EXTENSION);
        }

        public void SaveMetar(string icaoCode, string contentText)
        {
            SaveWeather(icaoCode, contentText, METAR_FILE_EXTENSION);
        }

        public void SaveTaf(string icaoCode, string contentText)
        {
            SaveWeather(icaoCode, contentText, TAF_FILE_EXTENSION);
        }

        /// <summary>
        /// Only codes with an unexpired entry get a key, so the result can be smaller than the
        /// input, and each lookup also prunes that code's older files. A code listed twice with
        /// fresh data makes Dictionary.Add throw ArgumentException, which is not caught here.
        /// </summary>
        public IDictionary<string, string> GetCachedMetars(IList<string> icaoCodes)
        {
            Dictionary<string, string> metars = new Dictionary<string, string>();
            foreach (string icao in icaoCodes)
            {
                string metar = GetMetar(icao);
                if (metar != null)
                {
                    metars.Add(icao, metar);
                }
            }
            return metars;
        }

        /// <summary>
        /// Works like GetCachedMetars, using the .taf files.
        /// </summary>
        public IDictionary<string, string> GetCachedTafs(IList<string> icaoCodes)
        {
            Dictionary<string, string> tafs = new Dictionary<string, string>();
            foreach (string icao in icaoCodes)
            {
                string taf = GetTaf(icao);
                if (taf != null)
                {
                    tafs.Add(icao, taf);
                }
            }
            return tafs;
        }

        /// <summary>
        /// Removes each subfolder of the weather directory recursively, so both kinds for every
        /// code go, while files lying directly in that directory are kept. A folder that can't be
        /// deleted is logged and the loop moves on to the next.
        /// </summary>
        public void DeleteCache()
        {
            if (!Directory.Exists(SystemSettings.Current.AirfieldWeatherDirectory))
            {
                return;
            }

            foreach (string airfieldFolder in Directory.GetDirectories(SystemSettings.Current.AirfieldWeatherDirectory))
            {
                if (Directory.Exists(airfieldFolder))
                {
                    try
                    {
                        Directory.Delete(airfieldFolder, true);
                    }
                    catch (Exception e)
                    {
                        Logging.Instance.LogError("FileWeatherCache.DeleteCache - Failed to folder '" + airfieldFolder + "'");
                        Logging.Instance.LogError("Error is " + e.Message);
                    }
                }
            }
        }

        /// <summary>
        /// The whole save sits in one try block, so an unparsable first line, a bad path or an I/O
        /// error is logged and dropped rather than thrown to the caller.
        /// </summary>
        private void SaveWeather(string icaoCode, string contentText, string fileExtension)
        {
            try
            {
                string directoryPath = GetPathForIcaoCode(icaoCode);

                if (!Directory.Exists(directoryPath))
                {
                    Directory.CreateDirectory(directoryPath);
                }

                if (string.IsNullOrEmpty(contentText))
                {
                    // this is to store a dummy cached entry if a particular code doesn't have any current data
                    contentText = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ssZ") + "\n";
                }

                var splitArr = contentText.Split('\n');
                // Content with no newline splits into one part and is logged without writing
                // anything; only the first line is checked, and the rest is stored as given.
                if (splitArr.Length < 2)
                {
                    Logging.Instance.LogError($"FileWeatherCache.SaveWeather - body text has {splitArr.Length} parts");
                    return;
                }

                // DateTime.Parse uses the current culture; the value is kept in UTC, and a date with
                // no zone is taken as UTC, so the file name matches the UtcNow expiry check.
                DateTime dateTime = DateTime.Parse(splitArr[0], CultureInfo.CurrentCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal); 

                // The whole content, first line included, is written; a first line read as
                // 14:05:09 UTC gives a name ending 140509 before the extension, preceded by year,
                // month and day digits.
                File.WriteAllText(Path.Combine(directoryPath, dateTime.ToString(FILENAME_DATE_FORMAT, CultureInfo.InvariantCulture) + fileExtension), contentText);
            }
            catch (Exception e)
            {
                Logging.Instance.LogError("FileWeatherCache.SaveWeather error for " + icaoCode + ", " + contentText);
                Logging.Instance.LogError("Error is " + e.Message);
            }
        }

        /// <summary>
        /// Returns null when no file exists, when the newest entry is an hour old or more, or when
        /// reading fails. FreshenCache runs before the expiry check, so even an expired read
        /// deletes the older files.
        /// </summary>
        private string GetWeather(string icaoCode, string fileExtension)
        {
            List<DateTime> weatherDates = GetWeatherDates(icaoCode, fileExtension);

            DateTime latestDate = DateTime.MinValue;

            if (weatherDates.Count > 0)
            {
                latestDate = weatherDates.Max();
            }

            FreshenCache(icaoCode, weatherDates, latestDate, fileExtension);

            // MinValue marks the no-files case; FreshenCache has then been given an empty list.
            if (latestDate == DateTime.MinValue)
            {
                return null;
            }

            // Names are parsed with no zone and get kind Unspecified, and the subtraction ignores
            // kind; this lines up because SaveWeather writes UTC times into the names.
            if ((DateTime.UtcNow - latestDate).TotalMinutes >= EXPIRY_TIME_MINUTES)
            {
                return null;
            }

            string weatherFilePath = GetWeatherFilePath(icaoCode, latestDate, fileExtension);

            try
            {
                string weatherText = File.ReadAllText(weatherFilePath);

                return weatherText;
            }
            catch (Exception e)
            {
                Logging.Instance.LogError("FileWeatherCache.GetWeather - failed to read " + weatherFilePath);
                Logging.Instance.LogError("Error is " + e.Message);
                return null;
            }
        }

        /// <summary>
        /// Deletes every file of this kind except the one named by latestDate, then removes the
        /// airfield folder if no files of either kind remain in it.
        /// </summary>
        private void FreshenCache(string icaoCode, List<DateTime> weatherDates, DateTime latestDate, string fileExtension)
        {
            // Path.Combine with an empty code yields the weather root itself, so returning here
            // keeps the folder cleanup from acting on the root.
            if (string.IsNullOrEmpty(icaoCode))
            {
                return;
            }

            foreach (DateTime date in weatherDates)
            {
                if (date == latestDate)
                {
                    continue;
                }

                string weatherFilePath = GetWeatherFilePath(icaoCode, date, fileExtension);

                try
                {
                    File.Delete(weatherFilePath);
                }
                catch (Exception e)
                {
                    Logging.Instance.LogError("FileWeatherCache.FreshenCache - Failed to delete weather file " + weatherFilePath);
                    Logging.Instance.LogError("Error is " + e.Message);
                }
            }

            // Delete any empty directories left behind
            var directoryPath = GetPathForIcaoCode(icaoCode);
            try
            {
                // The non-recursive Delete only succeeds on an empty folder; the GetFiles check
                // counts files only, so a leftover subfolder makes the delete throw and the catch
                // logs it.
                if (Directory.Exists(directoryPath) && Directory.GetFiles(directoryPath).Length == 0)
                {
                    Logging.Instance.LogInformation("FileWeatherCache.FreshenCache - Deleting ICAO folder " + directoryPath);
                    Directory.Delete(directoryPath);
                }
            }
            catch (Exception e)
            {
                Logging.Instance.LogError("FileWeatherCache.FreshenCache - Failed to delete ICAO folder " + directoryPath);
                Logging.Instance.LogError("Error is " + e.Message);
            }
        }

        private string GetWeatherFilePath(string icaoCode, DateTime weatherDateTime, string fileExtension)
        {
            return Path.Combine(GetPathForIcaoCode(icaoCode), weatherDateTime.ToString(FILENAME_DATE_FORMAT, CultureInfo.InvariantCulture) + fileExtension);
        }

        /// <summary>
        /// Dates come from file names, not contents. A file with this extension whose name doesn't
        /// match the format makes ParseExact throw, and that exception is not caught here or in
        /// GetWeather.
        /// </summary>
        private List<DateTime> GetWeatherDates(string icaoCode, string fileExtension)
        {
            List<DateTime> dates = new List<DateTime>();

            string directoryPath = GetPathForIcaoCode(icaoCode);

            if (Directory.Exists(directoryPath))
            {
                string[] filePaths = Directory.GetFiles(directoryPath, "*" + fileExtension);
                for (int i = 0; i < filePaths.Length; i++)
                {
                    dates.Add(DateTime.ParseExact(Path.GetFileNameWithoutExtension(filePaths[i]), FILENAME_DATE_FORMAT, CultureInfo.InvariantCulture));
                }
            }

            return dates;
        }

        private static string GetPathForIcaoCode(string icaoCode)
        {
            return Path.Combine(SystemSettings.Current.AirfieldWeatherDirectory, icaoCode);
        }
    }
}
