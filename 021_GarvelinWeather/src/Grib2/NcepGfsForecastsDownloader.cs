/*
 * Requests a global GRIB2 file for a chosen set of variables and levels from a GFS filter service
 * and saves it to disk. Callers add variables and levels first. Download then checks reachability
 * and names the file from the UTC date, the next forecast hour, the sorted variables and the
 * levels. It builds the URL from BASE_URL and fetches it through the web client service. It
 * returns the saved path, or an empty string on failure, and after an attempt
 * SettingsManager.DownloadWeather records whether a file was obtained.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Garvelin.Common;
using Garvelin.Components.Network;
using Garvelin.Core;
using PRITEDEX.Freedom.Settings;

namespace Garvelin.Weather.Grib2
{
    // http://nomads.ncep.noaa.gov/
    // http://nomads.ncep.noaa.gov/cgi-bin/filter_gfs_1p00.pl?file=gfs.t00z.pgrb2.1p00.f000&leftlon=0&rightlon=360&toplat=90&bottomlat=-90&dir=%2Fgfs.2016051600%2F00%2Fatmos&var_HGT=on&var_UGRD=on&var_VGRD=on&lev_10_mb=on&lev_1000_mb=on&lev_700_mb=on&lev_800_mb=on&lev_900_mb=on&lev_925_mb=on
    // http://nomads.ncep.noaa.gov/cgi-bin/filter_gfs_1p00.pl?file=gfs.t00z.pgrb2.1p00.f001&leftlon=0&rightlon=360&toplat=90&bottomlat=-90&dir=%2Fgfs.2016051600%2F00%2Fatmos&lev_1000_mb=on&lev_700_mb=on&lev_800_mb=on&lev_900_mb=on&lev_925_mb=on&var_HGT=on&var_RH=on&var_TMP=on&var_UGRD=on&var_VGRD=on&var_VVEL=on&var_TCDC=on
    public class NcepGfsForecastsDownloader
    {
        /// <summary>
        /// {0} is the UTC date as yyyyMMdd, {1} the forecast hour padded to three digits (9 becomes
        /// f009), {2} the level filters, {3} the variable filters and {4} the filter service's
        /// address (SystemSettings.GfsForecastsUrl). Both filter strings start with '&amp;'. Both
        /// the file and dir parts always name the 00z run.
        /// </summary>
        private const string BASE_URL = "{4}?file=gfs.t00z.pgrb2.1p00.f{1:000}&leftlon=0&rightlon=360&toplat=90&bottomlat=-90&dir=%2Fgfs.{0}/00%2Fatmos{2}{3}";

        /// <summary>
        /// Forecast hours on offer, every 3 hours from 0 to 48; GetHour picks from this list.
        /// </summary>
        private readonly int[] _hours = {0, 3, 6, 9, 12, 15, 18, 21, 24, 27, 30, 33, 36, 39, 42, 45, 48};
        
        /// <summary>
        /// Variable names; each one is sent as a var_ filter and listed, sorted, in the file name.
        /// </summary>
        private readonly List<string> _gribParams;

        /// <summary>
        /// Level names such as "500_mb"; each one is sent as a lev_ filter and appended to the file
        /// name in the order added.
        /// </summary>
        private readonly List<string> _levels;

        private readonly IObbetixWebClient _webClient;

        public NcepGfsForecastsDownloader()
        {
            _gribParams = new List<string>();
            _levels = new List<string>();
            // The web client is resolved once, through the UIContext.Actx service lookup.
            _webClient = UIContext.Actx.GetService<IObbetixWebClient>();
        }


        public void AddParams(params string[] gribParams)
        {
            _gribParams.AddRange(gribParams);
        }

        public void AddLevels(params string[] levels)
        {
            _levels.AddRange(levels);
        }

        /// <summary>
        /// 9999 maps to the 1000 mb level; any other value becomes "&lt;millibars&gt;_mb".
        /// </summary>
        public void AddMillibarLevel(int millibars)
        {
            if (millibars == 9999)
            {
                _levels.Add("1000_mb");
                return;
            }
            _levels.Add(millibars + "_mb");
        }
        
        // https://nomads.ncep.noaa.gov/cgi-bin/filter_gfs_1p00.pl?file=gfs.t00z.pgrb2.1p00.f000&lev_1000_mb=on&lev_200_mb=on&lev_250_mb=on&lev_975_mb=on&var_HGT=on&var_LAND=on&var_PEVAP=on&var_PRATE=on&var_RH=on&var_SOILW=on&var_SPFH=on&var_TCDC=on&var_TMP=on&var_UGRD=on&var_VGRD=on&var_VVEL=on&subregion=&leftlon=0&rightlon=360&toplat=90&bottomlat=-90&dir=%2Fgfs.2017122200
        public async Task<String> Download(string downloadPath, bool pathHasFilename)
        {
            // Without connectivity it returns an empty string and leaves
            // SettingsManager.DownloadWeather unchanged.
            if (!Reachability2.Instance.IsReachable)
            {
                Logging.Instance.LogError("Failed to download NCEP GFS Forecasts: - No internet ");
                return String.Empty;
            }
            
            if (!pathHasFilename)
            {
                // When the path is a folder, the generated file name is appended to it.
                downloadPath = Path.Combine(downloadPath, GetFilename(_levels, _gribParams));
            }

            var url = BuildUrl();

            Logging.Instance.LogInformation("-- GRIB2 URL: " + url);
            try
            {
                // The token cancels the request after 6 seconds; the catch below has a branch for
                // TaskCanceledException.
                var tokenSource = new CancellationTokenSource(TimeSpan.FromMilliseconds(6000));
                var request = _webClient.CreateRequest(url);
                request.FilePath = downloadPath;
                request.Method = "GET";
                await _webClient.Send(request, tokenSource.Token).ConfigureAwait(false);
                // Blocks the current thread for a random 0 to 999 ms after a successful send.
                System.Threading.Thread.Sleep(_rnd.Next(1000));
            }
            catch (Exception ex)
            {
                // Every failure is logged and clears the path. IO, web and cancellation errors
                // also get a second, more specific log entry.
                Logging.Instance.LogError("Failed to download NCEP GFS Forecasts: " + url, ex);
                downloadPath = string.Empty;
                if (ex is IOException)
                {
                    Logging.Instance.LogError("Failed to write NCEP GFS Forecasts: " + url + ex.Message, ex);
                    downloadPath = string.Empty;
                }
                else if (ex is WebException webException)
                {
                    Logging.Instance.LogError(webException.Status.ToString(), webException.Message);
                    downloadPath = string.Empty;
                }
                else if (ex is TaskCanceledException)
                {
                    Logging.Instance.LogError("Failed to download NCEP GFS Forecasts: request timed out");
                    downloadPath = string.Empty;
                }
            }
            // This is true only when a path remains, so any failed attempt turns it off.
            SettingsManager.DownloadWeather = !string.IsNullOrEmpty(downloadPath);
            return downloadPath;
        }

        public String GetFilename()
        {
            return GetFilename(_levels, _gribParams);
        }

        private static readonly Random _rnd = new Random();

        /// <summary>
        /// The name is the UTC date and forecast hour, then '_', then the variables sorted and
        /// joined by '-', then '_', then the levels joined as added, then .grib2. Example: UGRD and
        /// VGRD at level 500_mb, requested at 14 UTC, give
        /// &lt;yyyyMMdd&gt;15_UGRD-VGRD_500_mb.grib2.
        /// </summary>
        private String GetFilename(IEnumerable<String> levels, IEnumerable<String> parameters)
        {
            var sortedParams = new List<String>(parameters);
            sortedParams.Sort();

            var builder = new System.Text.StringBuilder();
            builder.Append(DateTime.UtcNow.ToString("yyyyMMdd") + GetHour().ToString());
            builder.Append("_");

            for (var i = 0; i < sortedParams.Count; i++)
            {
                if (i > 0)
                {
                    builder.Append("-");
                }
                builder.Append(sortedParams[i]);
            }
            builder.Append("_");

            foreach (var lvl in levels)
            {
                builder.Append(lvl);
            }
            builder.Append(".grib2");

            return builder.ToString();
        }

        private int GetHour()
        {
            return GetHour(DateTime.UtcNow.Hour);
        }

        /// <summary>
        /// Returns the first listed hour strictly after requiredHour, or 48 when there is none.
        /// Example: 14 gives 15, 15 gives 18 and 23 gives 24. From the current UTC hour (0 to 23)
        /// the result is always between 3 and 24.
        /// </summary>
        private int GetHour(int requiredHour)
        {
            for (var i = 0; i < _hours.Length; i++)
            {
                if (requiredHour < _hours[i])
                {
                    return _hours[i];
                }
            }
            return _hours[_hours.Length-1];
        }

        /// <summary>
        /// Each variable becomes "&amp;var_NAME=on"; an empty list gives an empty string, and no
        /// filter is sent.
        /// </summary>
        private String BuildGribParams()
        {
            var builder = new System.Text.StringBuilder();

            foreach (var gribParam in _gribParams)
            {
                builder.Append("&var_");
                builder.Append(gribParam);
                builder.Append("=on");
            }

            return builder.ToString();
        }

        /// <summary>
        /// Each level becomes "&amp;lev_NAME=on", in the order the levels were added.
        /// </summary>
        private String BuildLevels()
        {
            var builder = new System.Text.StringBuilder();
            
            foreach (var level in _levels)
            {
                builder.Append("&lev_");
                builder.Append(level);
                builder.Append("=on");
            }
            
            return builder.ToString();
        }

        private String BuildUrl()
        {
            return String.Format(BASE_URL, DateTime.UtcNow.ToString("yyyyMMdd"), GetHour(), BuildLevels(), BuildGribParams(), SystemSettings.Current.GfsForecastsUrl);
        }

        /// <summary>
        /// Returns the same array that GetHour searches, not a copy.
        /// </summary>
        public int[] AvailableHoursUtc
        {
            get { return _hours; }
        }
    }
}
