/*
 * Reads runways from the RUNWAY table of Airspace_Data, either for one airfield or for all
 * airfields. It also reads the end records of one runway from RUNWAY_DETAIL and can delete all
 * runways of an airfield. Both runway queries share SELECT_ALL and ReadRunways, which maps each
 * row by column position into a Runway with its centre as a Location. Every method disposes its
 * command before it returns.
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
    /// The runways of airfields (RUNWAY table of the aviation database). A runway is stored with
    /// its centre, true bearing and length in metres.
    /// </summary>
    public class RunwayMapper : MapperBase
    {
        /// <summary>
        /// ReadRunways reads these columns by index, so any change to this list or its order must
        /// be matched there.
        /// </summary>
        private const string SELECT_ALL =
            "SELECT RWY_ID, RWY_WIDTH, RWY_LENGTH, RWY_DIMENSION, RWY_SURFACE, RWY_ARF_ID, RWY_BEARING, RWY_END_A, RWY_END_B, " +
            "RWY_LATITUDE, RWY_LONGITUDE FROM RUNWAY";

        public RunwayCollection GetRunwaysForAirportID(int airfieldId)
        {
            using (var command = DatabaseConnector.CreateCommand(DataType.Airspace_Data, SELECT_ALL + " WHERE RWY_ARF_ID = @arfId", false))
            {
                command.AddParameter("@arfId", airfieldId);
                // ReadRunways reads every row before the using block disposes the command.
                return ReadRunways(command);
            }
        }

        public RunwayCollection GetAllRunways()
        {
            using (var command = DatabaseConnector.CreateCommand(DataType.Airspace_Data, SELECT_ALL, false))
            {
                return ReadRunways(command);
            }
        }

        /// <summary>
        /// The ends of a runway (RUNWAY_DETAIL table): each with its position and bearing.
        /// </summary>
        public IList<RunwayDetail> GetRunwayDetails(string runwayId)
        {
            using (var command = DatabaseConnector.CreateCommand(DataType.Airspace_Data,
                       "SELECT RWD_ID, RWD_RWY_ID, RWD_LATITUDE, RWD_LONGITUDE, RWD_BEARING FROM RUNWAY_DETAIL WHERE RWD_RWY_ID = @rwyId", false))
            {
                command.AddParameter("@rwyId", runwayId);
                // Columns are read by position. The altitude of each end is 0, and column 4 is the
                // bearing of that end as a float.
                return command.ReadFromReader(reader => new RunwayDetail(Convert.ToString(reader[0]), Convert.ToInt32(reader[1]),
                    new Location(Convert.ToDouble(reader[2]), Convert.ToDouble(reader[3]), 0f), Convert.ToSingle(reader[4])));
            }
        }

        public bool DeleteAirfieldRunways(int airfieldId)
        {
            using (var command = DatabaseConnector.CreateCommand(DataType.Airspace_Data, "DELETE FROM RUNWAY WHERE RWY_ARF_ID = @arfId", true))
            {
                command.AddParameter("@arfId", airfieldId);
                // ExecuteNonQuery gives the number of rows removed. The result is true when at
                // least one runway was deleted, and false when the airfield had none.
                return command.ExecuteNonQuery() > 0;
            }
        }

        private static RunwayCollection ReadRunways(GarvelinDataCommand command)
        {
            var runways = new RunwayCollection();
            // The reader is disposed before the collection is returned.
            using (IDataReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    // Width and length go through Convert.ToInt16, so a stored value above 32767
                    // throws OverflowException. The centre is built from columns 9 and 10 with
                    // altitude 0.
                    runways.Add(new Runway(Convert.ToString(reader[0]), Convert.ToInt16(reader[1]), Convert.ToInt16(reader[2]),
                                           Convert.ToString(reader[3]), Convert.ToString(reader[4]), Convert.ToInt32(reader[5]),
                                           Convert.ToSingle(reader[6]), Convert.ToString(reader[7]), Convert.ToString(reader[8]),
                                           new Location(Convert.ToDouble(reader[9]), Convert.ToDouble(reader[10]), 0f)));
                }
            }
            // A query with no rows gives an empty collection, not null.
            return runways;
        }
    }
}
