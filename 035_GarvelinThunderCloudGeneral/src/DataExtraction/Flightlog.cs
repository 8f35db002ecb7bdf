/*
 * Turns a text track file into Flightlog records, one record per line of six comma-separated
 * fields. ReadFile picks the source: with no storage handler it reads a local path, and otherwise
 * it checks with the handler that the file exists and then streams it. Both readers pass each line
 * to Parse and keep only the lines that parse, so malformed lines are skipped without error and a
 * missing file gives an empty array.
 */
using Garvelin.ThunderCloud.Storage.StorageResolver.StorageHandlers;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;

namespace Garvelin.ThunderCloud.General.DataExtraction
{
    public class Flightlog
    {
        public DateTime Date { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public double Speed { get; set; }
        public double Altitude { get; set; }
        public double Bearing { get; set; }

        /// <summary>
        /// Field order is timestamp, latitude, longitude, altitude, speed, bearing, so altitude
        /// comes before speed. The timestamp must be exactly 14 digits in the form yyyyMMddHHmmss.
        /// Numbers use the invariant culture, so '.' is the decimal separator whatever the server
        /// locale.
        /// </summary>
        public static Flightlog Parse(string data)
        {
            try
            {
                // Fields after the sixth are ignored. Fewer fields, a bad number, a bad timestamp
                // or null data all throw, and the catch turns that into a null result.
                string[] words = data.Split(',');
                Flightlog log = new Flightlog()
                {
                    Date = DateTime.ParseExact(words[0], "yyyyMMddHHmmss", CultureInfo.InvariantCulture),
                    Latitude = double.Parse(words[1], CultureInfo.InvariantCulture),
                    Longitude = double.Parse(words[2], CultureInfo.InvariantCulture),
                    Altitude = double.Parse(words[3], CultureInfo.InvariantCulture),
                    Speed = double.Parse(words[4], CultureInfo.InvariantCulture),
                    Bearing = double.Parse(words[5], CultureInfo.InvariantCulture)
                };
                return log;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Reads the file through the supplied storage handler.
        /// If no storage handler is supplied as a parameter, this assumes that the storage handler is the
        /// legacy local storage.
        /// </summary>
        /// <param name="filename"></param>
        /// <param name="storageHandler"></param>
        /// <returns></returns>
        public static Flightlog[] ReadFile(string filename, IStorageHandler storageHandler = null)
        {
            if (storageHandler == null)
            {
                return ReadFileLegacy(filename);
            }

            // Runs the read on the thread pool so no request synchronization context is captured.
            // Failures are rethrown as their original exception.
            return Task.Run(() => ReadFileFromStorageHandler(filename, storageHandler)).GetAwaiter().GetResult();
        }

        private static Flightlog[] ReadFileLegacy(string filename)
        {
            var logs = new List<Flightlog>();
            // A path that does not exist gives an empty array instead of an exception.
            if (File.Exists(filename))
            {
                using (var stream = new StreamReader(filename))
                {
                    string line = null;
                    while ((line = stream.ReadLine()) != null)
                    {
                        // Each line is parsed twice when it is valid: once for this check and
                        // again to produce the record that is added.
                        if (Parse(line) != null)
                        {
                            logs.Add(Parse(line));
                        }
                    }
                }
            }
            return logs.ToArray();
        }

        private static async Task<Flightlog[]> ReadFileFromStorageHandler(string filename, IStorageHandler storageHandler)
        {
            // The existence check comes first, so a missing file gives an empty array here too,
            // the same as on the legacy path.
            if (!await storageHandler.UserFileExists(filename))
            {
                return Array.Empty<Flightlog>();
            }

            var logs = new List<Flightlog>();

            // Both readers are disposed when the block ends, which releases the handler's stream
            // even if a line read throws.
            using (var fileStream = await storageHandler.ReadUserFileStream(filename))
            using (var textStream = new StreamReader(fileStream))
            {
                string line;
                while ((line = await textStream.ReadLineAsync()) != null)
                {
                    Flightlog potentialLog = Parse(line);
                    if (potentialLog != null)
                    {
                        logs.Add(potentialLog);
                    }
                }
            }

            return logs.ToArray();
        }
    }
}
