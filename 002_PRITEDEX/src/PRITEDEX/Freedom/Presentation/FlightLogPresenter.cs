using System.Collections.Generic;
using System.IO;
using Garvelin.Components.Common;
using PRITEDEX.Freedom.Domain;
using PRITEDEX.Freedom.Service;

namespace PRITEDEX.Freedom.Presentation
{
    /// <summary>
    /// The flight logs the screens list, import and export, kept by the flight log service in the
    /// flight logs folder.
    /// </summary>
    public class FlightLogPresenter
    {
        private readonly Dictionary<string, FlightLog> _shownFlightLogs = new Dictionary<string, FlightLog>();

        public FlightLogCollection AllFlightLogs
        {
            get { return FlightLogService.GetAllFlightLogs(); }
        }

        /// <summary>
        /// Writes the readings as the log's file (named by its start) and adds it to the summary;
        /// a log already kept under that start is left as it is.
        /// </summary>
        public void SaveFlightLog(GpsData[] gpsData, FlightLog flightLog)
        {
            var writer = new FlightLogWriter(flightLog.StartDate);
            if (File.Exists(writer.FlightLogPath))
            {
                return;
            }

            foreach (GpsData data in gpsData)
            {
                writer.WriteGpsData(data);
            }
            writer.AddFlightLogToSummary();
        }

        /// <summary>
        /// The logs ticked to be shown on the map, by file.
        /// </summary>
        public IList<FlightLog> ShownFlightLogs
        {
            get { return new List<FlightLog>(_shownFlightLogs.Values); }
        }

        public void ShowFlightLog(FlightLog flightLog)
        {
            _shownFlightLogs[flightLog.LogFileName] = flightLog;
        }

        public void HideFlightLog(FlightLog flightLog)
        {
            _shownFlightLogs.Remove(flightLog.LogFileName);
        }

        /// <summary>
        /// Sets the log's file aside (it stays on disk) and drops it from the summary the lists
        /// are read from.
        /// </summary>
        public void SoftDelete(FlightLog flightLog)
        {
            FlightLogService.Instance.SoftDeleteFlightLog(Path.GetFileName(flightLog.LogFileName));
            FlightLogService.GenerateFlightLogsSummary();
        }
    }
}
