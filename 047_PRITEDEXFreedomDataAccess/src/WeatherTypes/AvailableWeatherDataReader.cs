/*
 * Wraps a text reader over the list of wind forecasts, which comes either from a download or from
 * a local file. GetAvailableWeatherDataArchives reads that list line by line into
 * WeatherDataArchive items, and Dispose closes the reader. Reading uses up the reader, so a second
 * call returns an empty list.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using Garvelin.Common;

namespace PRITEDEX.Freedom.DataAccess.WeatherTypes
{
    /// <summary>
    /// Reads the list of wind forecasts on offer: one line per archive, "hours,filename", in
    /// forecast order.
    /// </summary>
    public class AvailableWeatherDataReader : IDisposable
    {
        private readonly TextReader _reader;

        private AvailableWeatherDataReader(TextReader reader)
        {
            _reader = reader;
        }

        /// <summary>
        /// Null when the list cannot be downloaded.
        /// </summary>
        public static AvailableWeatherDataReader FromUrl(string url)
        {
            try
            {
                // The whole list is downloaded into memory before the WebClient is disposed, so
                // the returned reader does not depend on the client.
                using (var client = new WebClient())
                {
                    return new AvailableWeatherDataReader(new StringReader(client.DownloadString(url)));
                }
            }
            catch (WebException ex)
            {
                // Only WebException is turned into null. Other exceptions from the download reach
                // the caller.
                Logging.Instance.LogError("Failed to read the available wind data from " + url, ex);
                return null;
            }
        }

        public static AvailableWeatherDataReader FromFile(string path)
        {
            // Unlike FromUrl, this never returns null: a missing file makes File.OpenText throw.
            return new AvailableWeatherDataReader(File.OpenText(path));
        }

        public IList<WeatherDataArchive> GetAvailableWeatherDataArchives()
        {
            var archives = new List<WeatherDataArchive>();
            string line;
            while ((line = _reader.ReadLine()) != null)
            {
                var fields = line.Split(',');
                int hours;
                // "6,gfs_006.arc" gives 6 hours and "gfs_006.arc", and " 12 , x" gives 12 and "x".
                // Blank lines, lines with any other number of commas and lines whose hours are not
                // an integer are skipped. The invariant culture keeps the parse the same on every
                // locale.
                if (fields.Length == 2 && int.TryParse(fields[0].Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out hours))
                {
                    archives.Add(new WeatherDataArchive(hours, fields[1].Trim()));
                }
            }
            return archives;
        }

        public void Dispose()
        {
            // For a reader from FromFile this also closes the file.
            _reader.Dispose();
        }
    }
}
