/*
 * Finds the navigation aids whose position lies inside a latitude/longitude box and builds one
 * NAVAID per row of the NAVAID table. Both public overloads create the same area query, one
 * against the Airspace_Data source and one against a database at a given path, then pass the
 * command to ReadNavaids. ReadNavaids binds the four bounds and maps each row. Each command is
 * disposed only after all rows have been read, because the overload returns from inside its using
 * block.
 */
using System;
using System.Collections.Generic;
using System.Data;
using PRITEDEX.Freedom.Connection;
using PRITEDEX.Freedom.Domain;
using Garvelin.Components.Common;

namespace PRITEDEX.Freedom.DataAccess.Mappers
{
    /// <summary>
    /// The radio navigation aids of the aviation database (NAVAID table), by area.
    /// </summary>
    public class NavaidMapper : MapperBase
    {
        /// <summary>
        /// All four bounds are inclusive, so a navaid exactly on an edge is returned. Each min must
        /// not exceed its max: with minLat 52 and maxLat 51 no row can pass. The box does not wrap
        /// at 180 degrees, so minLon 179 with maxLon -179 returns nothing.
        /// </summary>
        private const string SELECT_IN_AREA =
            "SELECT NAV_ID, NAV_NAME, NAV_IDENT, NAV_FREQUENCY, NAV_LATITUDE, NAV_LONGITUDE, NAV_FREQ_UNIT, NAV_ICAO_CODE, NAV_TYPE " +
            "FROM NAVAID WHERE NAV_LATITUDE <= @maxLat AND NAV_LATITUDE >= @minLat AND NAV_LONGITUDE <= @maxLon AND NAV_LONGITUDE >= @minLon";

        [NotNull]
        public IList<NAVAID> GetNavaids(double maxLatitude, double minLatitude, double maxLongitude, double minLongitude)
        {
            using (var command = DatabaseConnector.CreateCommand(DataType.Airspace_Data, SELECT_IN_AREA, false))
            {
                return ReadNavaids(command, maxLatitude, minLatitude, maxLongitude, minLongitude);
            }
        }

        [NotNull]
        public IList<NAVAID> GetNavaids(string databasePath, bool isProtected, double maxLatitude, double minLatitude, double maxLongitude, double minLongitude)
        {
            // Same query as the other overload, but it runs on the database file at databasePath,
            // with isProtected passed on to the connector.
            using (var command = DatabaseConnector.CreateCommand(databasePath, SELECT_IN_AREA, false, isProtected))
            {
                return ReadNavaids(command, maxLatitude, minLatitude, maxLongitude, minLongitude);
            }
        }

        private static IList<NAVAID> ReadNavaids(GarvelinDataCommand command, double maxLatitude, double minLatitude, double maxLongitude, double minLongitude)
        {
            // The parameter names must match the @ names in SELECT_IN_AREA.
            command.AddParameter("@maxLat", maxLatitude);
            command.AddParameter("@minLat", minLatitude);
            command.AddParameter("@maxLon", maxLongitude);
            command.AddParameter("@minLon", minLongitude);

            // Columns are read by position, so these indexes must follow the SELECT list: 3 is the
            // frequency as a decimal, 6 and 8 are integers cast to FrequencyUnit and NAVAIDType.
            // Every result is given WaypointType.NavigationAid. A NULL in a numeric column makes
            // the Convert call throw.
            return command.ReadFromReader<NAVAID>(reader => new NAVAID(
                Convert.ToInt32(reader[0]), Convert.ToString(reader[1]), Convert.ToString(reader[2]), Convert.ToDecimal(reader[3]),
                Convert.ToDouble(reader[4]), Convert.ToDouble(reader[5]), WaypointType.NavigationAid,
                (FrequencyUnit)Convert.ToInt32(reader[6]), Convert.ToString(reader[7]), (NAVAIDType)Convert.ToInt32(reader[8])));
        }
    }
}
