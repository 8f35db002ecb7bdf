using System;
using System.Globalization;
using System.IO;
using System.Threading;
using Garvelin.Components.Common;
using PRITEDEX.Freedom.Settings;

namespace PRITEDEX.Freedom.Service
{
    /// <summary>
    /// Writes one flight log: the file yyyyMMddHHmmss.abfl (the start time) in the flight logs
    /// folder, one line per reading, "time,latitude,longitude,altitude,speed,track,horizontal
    /// accuracy,vertical accuracy" (UTC time in the file name format, invariant numbers), the
    /// form <see cref="FlightLogService"/> reads back.
    /// </summary>
    public class FlightLogWriter
    {
        private const int FILE_ACCESS_ATTEMPTS = 10;

        private readonly string _flightLogPath;

        public FlightLogWriter(DateTime startDate)
        {
            _flightLogPath = Path.Combine(SystemSettings.Current.FlightLogsDirectory,
                startDate.ToString(FlightLogService.FILENAME_DATE_FORMAT) + "." + FlightLogService.FILE_EXTENSION);
        }

        public string FlightLogPath
        {
            get { return _flightLogPath; }
        }

        public void WriteGpsData(GpsData gpsData)
        {
            var line = String.Format(CultureInfo.InvariantCulture, "{0},{1},{2},{3},{4},{5},{6},{7}\r\n",
                gpsData.Date.ToUniversalTime().ToString(FlightLogService.FILENAME_DATE_FORMAT, CultureInfo.InvariantCulture),
                gpsData.Latitude, gpsData.Longitude, gpsData.AltitudeMetres, gpsData.Speed.Knots, gpsData.Tracking,
                gpsData.HorizontalAccuracy, gpsData.VerticalAccuracy);
            lock (FlightLogService.FlightLogLockObject)
            {
                using (var stream = WaitForFileAccess(_flightLogPath))
                using (var writer = new StreamWriter(stream))
                {
                    writer.Write(line);
                }
            }
        }

        /// <summary>
        /// Adds this log's row to the flight logs summary.
        /// </summary>
        public void AddFlightLogToSummary()
        {
            FlightLogService.AddFlightLogToSummary(Path.GetFileName(_flightLogPath));
        }

        /// <summary>
        /// Opens the file for appending, waiting while another reader or writer holds it; the
        /// last attempt's failure is thrown.
        /// </summary>
        private static FileStream WaitForFileAccess(string path)
        {
            for (int attempt = 1; ; attempt++)
            {
                try
                {
                    return new FileStream(path, FileMode.Append, FileAccess.Write, FileShare.Read);
                }
                catch (IOException) when (attempt < FILE_ACCESS_ATTEMPTS)
                {
                    Thread.Sleep(100);
                }
            }
        }
    }
}
