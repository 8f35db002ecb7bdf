/*
 * Reads flights and their recorded GPS readings from a flight-log database file, by default
 * FlightLog in the user directory. The path is passed to DatabaseConnector on each call rather
 * than kept as an open connection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using PRITEDEX.Freedom.Connection;
using PRITEDEX.Freedom.Domain;
using PRITEDEX.Freedom.Settings;
using Garvelin.Components.Common;

namespace PRITEDEX.Freedom.DataAccess.Mappers
{
    /// <summary>
    /// Reads the flight-log database of earlier versions (FlightLog in the user directory), which
    /// the flight log service moves to log files: FLIGHT_LOG holds one row per flight,
    /// FLIGHT_LOG_ENTRY its GPS readings.
    /// </summary>
    public class FlightLogMapper
    {
        /// <summary>
        /// Only rows with FLG_DELETED = 0 are returned, earliest start first; the column order
        /// fixes the reader indices in GetVisibleFlightLogs.
        /// </summary>
        private const string SELECT_VISIBLE_LOGS =
            "SELECT FLG_RTE_ID, FLG_CREATION_DATE, FLG_START_DATE, FLG_END_DATE, FLG_ACT_ID, FLG_DISTANCE_M, FLG_TAKEOFF_LANDING, " +
            "FLG_FROM, FLG_TO, FLG_ID, FLG_DELETED FROM FLIGHT_LOG WHERE FLG_DELETED = 0 ORDER BY FLG_START_DATE";

        // Newest reading first
        private const string SELECT_ENTRIES =
            "SELECT FLE_DATE, FLE_LATITUDE, FLE_LONGITUDE, FLE_ALTITUDE_M, FLE_SPEED_KN, FLE_TRACKING FROM FLIGHT_LOG_ENTRY " +
            "WHERE FLE_FLG_ID = @id ORDER BY FLE_DATE DESC";

        private readonly string _databasePath;

        public FlightLogMapper()
            : this(Path.Combine(SystemSettings.Current.UserDirectory, "FlightLog"))
        {
        }

        /// <summary>
        /// Any database path can be given, so a file other than the default can be read.
        /// </summary>
        public FlightLogMapper(string databasePath)
        {
            _databasePath = databasePath;
        }

        public IList<FlightLog> GetVisibleFlightLogs()
        {
            // Maps each row: the distance is in metres as a single, the take-off/landing, from and
            // to columns are strings, and the deleted flag comes last.
            return DatabaseConnector.ExecuteReader(_databasePath, SELECT_VISIBLE_LOGS, false, false,
                reader => new FlightLog(Convert.ToInt32(reader[0]), Convert.ToDateTime(reader[1]), Convert.ToDateTime(reader[2]),
                    Convert.ToDateTime(reader[3]), Convert.ToInt32(reader[4]), new Distance(Convert.ToSingle(reader[5]), DistanceUnit.Metres),
                    Convert.ToString(reader[6]), Convert.ToString(reader[7]), Convert.ToString(reader[8]), Convert.ToInt32(reader[9]),
                    Convert.ToBoolean(reader[10])));
        }

        public IList<GpsData> GetLogEntries(int flightLogId)
        {
            // The command is disposed only after ReadFromReader has produced the list, so every
            // reading is read inside the using block.
            using (var command = DatabaseConnector.CreateCommand(_databasePath, SELECT_ENTRIES, false, false))
            {
                command.AddParameter("@id", flightLogId);
                // Altitude, speed and tracking are read as singles, and latitude and longitude as
                // doubles.
                return command.ReadFromReader(reader => new GpsData(Convert.ToDateTime(reader[0]), Convert.ToDouble(reader[1]),
                    Convert.ToDouble(reader[2]), Convert.ToSingle(reader[3]), Convert.ToSingle(reader[4]), Convert.ToSingle(reader[5])));
            }
        }
    }
}
