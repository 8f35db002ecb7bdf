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
    }
}
