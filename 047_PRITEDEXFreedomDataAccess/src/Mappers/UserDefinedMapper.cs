/*
 * Reads and writes user-defined waypoints in the UserWaypoint table of the Desktop data source,
 * using SQL strings assembled once from column and parameter-name constants. Single-row methods
 * add named parameters to a GarvelinDataCommand. Multi-row reads go through LoadUserWaypoints or a
 * per-row loop that skips rows that fail to convert. Sync opens a transaction with a second
 * database addressed as DeviceRoute at a given path. It matches rows on both sides by an MD5 hash
 * of their content, copies device-only rows into the local table, and then replaces the device
 * table with the full local table. Most methods log errors and return a default value; Sync logs
 * and rethrows.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading;
using PRITEDEX.Freedom.Connection;
using PRITEDEX.Freedom.Domain;
using Garvelin.Components.Common;

namespace PRITEDEX.Freedom.DataAccess.Mappers
{
    /// <summary>
    /// Provides access to the userdefined waypoints section of the garvelin database
    /// </summary>
    public class UserDefinedMapper : MapperBase
    {
        /// <summary>
        /// The name of the t a b l e_ userwaypoint
        /// </summary>
        private static readonly string TABLE_USERWAYPOINT = "UserWaypoint";

        /// <summary>
        /// The u w p_ userwaypointid
        /// </summary>
        private static readonly string UWP_USERWAYPOINTID = "userWayPointId";

        /// <summary>
        /// The u w p_ name
        /// </summary>
        private static readonly string UWP_NAME = "name";

        /// <summary>
        /// The u w p_ ident
        /// </summary>
        private static readonly string UWP_IDENT = "ident";

        /// <summary>
        /// The u w p_ frequency.
        /// </summary>
        private static readonly string UWP_FREQUENCY = "frequency";

        /// <summary>
        /// The u w p_ latitude
        /// </summary>
        private static readonly string UWP_LATITUDE = "latitude";

        /// <summary>
        /// The u w p_ longitude
        /// </summary>
        private static readonly string UWP_LONGITUDE = "longitude";

        /// <summary>
        /// The u w p_ altitude
        /// </summary>
        private static readonly string UWP_ALTITUDE = "altitude";

        #region Parameters

        /// <summary>
        /// The param_ userwaypointid.
        /// </summary>
        private static readonly string PARAM_USERWAYPOINTID = "@userWayPointId";

        /// <summary>
        /// The param_ name like
        /// </summary>
        private static readonly string PARAM_NAME_LIKE = "@namelike";

        /// <summary>
        /// The param_ name.
        /// </summary>
        private static readonly string PARAM_NAME = "@name";

        /// <summary>
        /// The param_ ident.
        /// </summary>
        private static readonly string PARAM_IDENT = "@ident";

        /// <summary>
        /// The param_ frequency.
        /// </summary>
        private static readonly string PARAM_FREQUENCY = "@frequency";

        /// <summary>
        /// The param_ latitude.
        /// </summary>
        private static readonly string PARAM_LATITUDE = "@latitude";

        /// <summary>
        /// The param_ longitude.
        /// </summary>
        private static readonly string PARAM_LONGITUDE = "@longitude";

        /// <summary>
        /// The param_ altitude.
        /// </summary>
        private static readonly string PARAM_ALTITUDE = "@altitude";

        /// <summary>
        /// The param_ latitude min.
        /// </summary>
        private static readonly string PARAM_LATITUDE_MIN = "@latitudeMin";

        /// <summary>
        /// The param_ latitude max.
        /// </summary>
        private static readonly string PARAM_LATITUDE_MAX = "@latitudeMax";

        /// <summary>
        /// The param_ longitude min.
        /// </summary>
        private static readonly string PARAM_LONGITUDE_MIN = "@longitudeMin";

        /// <summary>
        /// The param_ longitude max.
        /// </summary>
        private static readonly string PARAM_LONGITUDE_MAX = "@longitudeMax";

        #endregion

        #region SQL Queries

        /// <summary>
        /// The create index on the userwaypoint table.
        /// </summary>
        private static readonly string CREATE_INDEX =
            string.Format("CREATE INDEX IF NOT EXISTS idx_{0} ON {0}({1},{2});", TABLE_USERWAYPOINT, UWP_LATITUDE, UWP_LONGITUDE);

        /// <summary>
        /// The SELEC t_ all.
        /// </summary>
        private static readonly string SELECT_ALL =
            string.Format(
              @"SELECT
                 {0},{1},{2},{3},{4},{5},{6}
              FROM
                 {7} ",
              UWP_USERWAYPOINTID, UWP_NAME, UWP_IDENT, UWP_FREQUENCY, UWP_LATITUDE, UWP_LONGITUDE, UWP_ALTITUDE, TABLE_USERWAYPOINT);

        /// <summary>
        /// The SELEC t_ search
        /// </summary>
        private static readonly string SELECT_SEARCH =
            string.Format(
              SELECT_ALL +
              @"WHERE 
               {0} like {1} ORDER BY {0} ASC", 
              UWP_NAME, PARAM_NAME_LIKE);
        
        /// <summary>
        /// The SELEC t_ MA x_ I d.
        /// </summary>
        private static readonly string SELECT_MAX_ID =
            string.Format(
              @"SELECT 
                 MAX({0}) 
              FROM
                 {1}",
              UWP_USERWAYPOINTID, TABLE_USERWAYPOINT);

        /// <summary>
        /// The SELEC t_ userwaypoint
        /// </summary>
        private static readonly string SELECT_USERWAYPOINT =
            string.Format(
              SELECT_ALL +
              @"WHERE {0} = {1}",
              UWP_USERWAYPOINTID, PARAM_USERWAYPOINTID);


        /// <summary>
        /// The SELEC t_ searc h_ area
        /// </summary>
        private static readonly string SELECT_SEARCH_AREA =
            string.Format(
              SELECT_ALL +   
              @"WHERE 
               {0} >= {2} AND
               {0} <= {3} AND
               {1} >= {4} AND
               {1} <= {5} ",
              UWP_LATITUDE, UWP_LONGITUDE, PARAM_LATITUDE_MIN, PARAM_LATITUDE_MAX, PARAM_LONGITUDE_MIN, PARAM_LONGITUDE_MAX);

        /// <summary>
        /// The INSER t_ userwaypoint
        /// </summary>
        private static readonly string INSERT_USERWAYPOINT =
            string.Format(
              @"INSERT INTO {0}
                 ( {1}, {2}, {3}, {4}, {5}, {6} )
              VALUES
                 ( {7}, {8}, {9}, {10}, {11}, {12} )",
              TABLE_USERWAYPOINT, UWP_NAME, UWP_IDENT, UWP_FREQUENCY, UWP_LATITUDE, UWP_LONGITUDE, UWP_ALTITUDE,
              PARAM_NAME, PARAM_IDENT, PARAM_FREQUENCY, PARAM_LATITUDE, PARAM_LONGITUDE, PARAM_ALTITUDE);

        /// <summary>
        /// The UPDAT e_ userwaypoint
        /// </summary>
        private static readonly string UPDATE_USERWAYPOINT =
            string.Format(
              @"UPDATE {0} SET 
                  {1} = {2}, 
                  {3} = {4}, 
                  {5} = {6},
                  {7} = {8}, 
                  {9} = {10}, 
                  {11} = {12}
              WHERE 
                  {13} = {14}",
              TABLE_USERWAYPOINT, UWP_NAME, PARAM_NAME, UWP_IDENT, PARAM_IDENT, UWP_FREQUENCY, PARAM_FREQUENCY, UWP_LATITUDE, PARAM_LATITUDE,
              UWP_LONGITUDE, PARAM_LONGITUDE, UWP_ALTITUDE, PARAM_ALTITUDE, UWP_USERWAYPOINTID, PARAM_USERWAYPOINTID);

        /// <summary>
        /// The DELET e_ userwaypoint.
        /// </summary>
        private static readonly string DELETE_USERWAYPOINT =
            string.Format(
              @"DELETE 
                FROM {0} 
              WHERE {1} = {2}",
              TABLE_USERWAYPOINT, UWP_USERWAYPOINTID, PARAM_USERWAYPOINTID);

        /// <summary>
        /// The DELET e_ AL l_ userwaypoint
        /// </summary>
        private static readonly string DELETE_ALL_USERWAYPOINT =
            string.Format(
              @"DELETE 
                FROM {0}",
              TABLE_USERWAYPOINT);

        /// <summary>
        /// The DELET e_ AL l_ userwaypoin t_ syn c
        /// </summary>
        private static readonly string SYNC_DELETE_ALL_USERWAYPOINT =
            string.Format(
              @"DELETE 
                FROM DeviceRoute.{0}",
              TABLE_USERWAYPOINT);

        /// <summary>
        /// The SYN c_ selec t_ A l l_ o n_ device
        /// </summary>
        private static readonly string SYNC_SELECT_ALL_ON_DEVICE =
            string.Format(
              @"SELECT
                 {0},{1},{2},{3},{4},{5},{6}
              FROM
                 DeviceRoute.{7} ",
              UWP_USERWAYPOINTID, UWP_NAME, UWP_IDENT, UWP_FREQUENCY, UWP_LATITUDE, UWP_LONGITUDE, UWP_ALTITUDE, TABLE_USERWAYPOINT);

        /// <summary>
        /// The SYN c_ inser t_ ont o_ desktop
        /// </summary>
        private static readonly string SYNC_INSERT_ONTO_DESKTOP =
            string.Format(
              @"
            INSERT INTO {0} 
              ( {1},{2},{3},{4},{5},{6} )
            SELECT
              {1},{2},{3},{4},{5},{6}
            FROM
              DeviceRoute.{0}
            WHERE
              {7} = {8}
            ",
              TABLE_USERWAYPOINT, UWP_NAME, UWP_IDENT, UWP_FREQUENCY, UWP_LATITUDE, UWP_LONGITUDE, UWP_ALTITUDE, UWP_USERWAYPOINTID, PARAM_USERWAYPOINTID);

        /// <summary>
        /// The SYN c_ CLEA r_ INSER t_ ont o_ device
        /// </summary>
        private static readonly string SYNC_CLEAR_INSERT_ONTO_DEVICE =
            string.Format(
              @"
            DELETE FROM DeviceRoute.{0};
            INSERT INTO DeviceRoute.{0} 
              ( {1}, {2},{3},{4},{5},{6},{7} )
            SELECT
              {1}, {2},{3},{4},{5},{6},{7}
            FROM
              {0}
            ",
              TABLE_USERWAYPOINT, UWP_USERWAYPOINTID, UWP_NAME, UWP_IDENT, UWP_FREQUENCY, UWP_LATITUDE, UWP_LONGITUDE, UWP_ALTITUDE);

        #endregion        

        /// <summary>
        /// Initializes a new instance of the <see cref="UserDefinedMapper"/> class.
        /// </summary>
        public UserDefinedMapper()
        {
            // Runs on every construction. IF NOT EXISTS makes repeat runs harmless. The index on
            // latitude and longitude serves the area query in GetUserDefinedWaypoint.
            DatabaseConnector.ExecuteNonQuery(DataType.Desktop, CREATE_INDEX, true);
        }

        /// <summary>
        /// Synchronizes the specified path.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <returns></returns>
        public int Sync(string path)
        {
            // Any exception inside is logged and rethrown. If it occurs before Commit, disposing
            // the transaction leaves both tables uncommitted.
            try
            {
                // Despite its name, desktopUwps is filled from DeviceRoute rows. deviceUwps is
                // filled from the local table. Both map a content hash to a row id.
                Dictionary<String, int> desktopUwps = new Dictionary<string, int>();
                Dictionary<String, int> deviceUwps = new Dictionary<string, int>();

                // The transaction is opened on the Desktop source with the database at path under
                // the name DeviceRoute. Every DeviceRoute-prefixed statement below runs inside it.
                using (GarvelinDataTransaction t = DatabaseConnector.BeginTransaction(DataType.Desktop, "DeviceRoute", path))
                {
                    using (IDbCommand comm = t.CreateCommand(SYNC_SELECT_ALL_ON_DEVICE))
                    {
                        using (IDataReader r = comm.ExecuteReader())
                        {
                            while (r.Read())
                            {
                                // The key is an MD5Hash of name, ident, frequency, latitude,
                                // longitude and altitude joined as strings. Ids are left out, so
                                // rows with equal content match even when their ids differ. If two
                                // rows on one side share content, only the first id is kept.
                                string key = MD5Hash(r[UWP_NAME].ToString() + r[UWP_IDENT] + r[UWP_FREQUENCY] + r[UWP_LATITUDE] + r[UWP_LONGITUDE] + r[UWP_ALTITUDE]);
                                if (!desktopUwps.ContainsKey(key))
                                {
                                    desktopUwps.Add(key, Convert.ToInt32(r[UWP_USERWAYPOINTID]));
                                }
                            }
                        }
                    }

                    using (IDbCommand selectCommand2 = t.CreateCommand(SELECT_ALL))
                    {
                        using (IDataReader r2 = selectCommand2.ExecuteReader())
                        {
                            while (r2.Read())
                            {
                                string key = MD5Hash(r2[UWP_NAME].ToString() + r2[UWP_IDENT] + r2[UWP_FREQUENCY] + r2[UWP_LATITUDE] + r2[UWP_LONGITUDE] + r2[UWP_ALTITUDE]);
                                if (!deviceUwps.ContainsKey(key))
                                {
                                    deviceUwps.Add(key, Convert.ToInt32(r2[UWP_USERWAYPOINTID]));
                                }
                            }
                        }
                    }

                    // Removes from desktopUwps every key also present locally and records those
                    // keys. The next loop removes the same keys from deviceUwps, because a
                    // dictionary cannot be changed while its Keys are being enumerated.
                    // Afterwards, desktopUwps holds device-only rows and deviceUwps holds
                    // local-only rows.
                    List<String> existingUwps = new List<string>();
                    foreach (string k in deviceUwps.Keys)
                    {
                        if (desktopUwps.Remove(k))
                        {
                            existingUwps.Add(k);
                        }
                    }

                    foreach (String j in existingUwps)
                    {
                        deviceUwps.Remove(j);
                    }

                    // When the two sides match, the method returns 0 without writing anything. The
                    // transaction is then disposed without Commit.
                    if (desktopUwps.Count + deviceUwps.Count == 0)
                    {
                        return 0;
                    }

                    // Each device-only row is copied into the local table by its device id. The id
                    // column is not in the INSERT list, so the local row gets a newly assigned id.
                    foreach (Int32 newUwp in desktopUwps.Values)
                    {
                        using (GarvelinDataCommand comm = t.CreateCommand(SYNC_INSERT_ONTO_DESKTOP))
                        {
                            comm.AddParameter(PARAM_USERWAYPOINTID, newUwp);
                            comm.ExecuteNonQuery();
                        }
                    }

                    // This must run after the inserts above. It deletes every DeviceRoute row and
                    // copies the whole local table across, ids included. Device-only rows survive
                    // only because they were copied locally first.
                    t.ExecuteNonQuery(SYNC_CLEAR_INSERT_ONTO_DEVICE);

                    t.Commit();

                    // Returns the number of differing rows. For example, device {A,B} and local
                    // {B,C} give desktopUwps {A} and deviceUwps {C}. A is added locally, the
                    // device ends up with B, C and A, and the method returns 2.
                    return desktopUwps.Count + deviceUwps.Count;
                }
            }
            catch (Exception ex)
            {
                Garvelin.Common.Logging.Instance.LogError("SYNC Flightlog Exception", ex);
                throw;
            }
        }

        /// <summary>
        /// Synchronizes the delete all.
        /// </summary>
        /// <param name="path">The path.</param>
        public void SyncDeleteAll(string path)
        {
            try
            {
                // Does nothing when HasTable reports no UserWaypoint table for path.
                if (DatabaseConnector.HasTable(path, TABLE_USERWAYPOINT, false))
                {
                    using (GarvelinDataTransaction t = DatabaseConnector.BeginTransaction(DataType.Desktop, "DeviceRoute", path))
                    {
                        // Deletes every UserWaypoint row in the DeviceRoute database and commits.
                        // Failures are logged and not rethrown, so the caller is not told of them.
                        t.ExecuteNonQuery(SYNC_DELETE_ALL_USERWAYPOINT);
                        t.Commit();
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogError("Error deleting userwaypoints", ex);
            }            
        }

        /// <summary>
        /// Search for a name
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="maxReads">The max reads allowed before stopping, if less than 1 this is ignored.</param>
        /// <returns>A list of found results</returns>
        public List<UserWaypoint> Search(string name, int maxReads)
        {
            // SELECT_SEARCH filters with name LIKE @namelike and sorts by name ascending.
            string query = SELECT_SEARCH;

            // A maxReads of 0 or less adds no LIMIT, so every match is returned. For example,
            // maxReads 5 appends " LIMIT 5" after the ORDER BY.
            if (maxReads > 0)
            {
                query += " LIMIT " + maxReads;
            }            

            List<UserWaypoint> result = new List<UserWaypoint>();
            
            using (GarvelinDataCommand comm = DatabaseConnector.CreateCommand(DataType.Desktop, query, false))
            {
                // Appending "%" makes this a prefix match: "AB" finds "ABC" and "AB1". Any % or _
                // inside name also acts as a LIKE wildcard.
                comm.AddParameter(PARAM_NAME_LIKE, name + "%");
                this.LoadUserWaypoints(comm, result);
            }

            return result;
        }

        /// <summary>
        /// Loads the User Defined Waypoints.
        /// </summary>
        /// <param name="comm">The comm.</param>
        /// <param name="result">The result.</param>
        private void LoadUserWaypoints(IDbCommand comm, List<UserWaypoint> result)
        {
            try
            {
                using (IDataReader r = comm.ExecuteReader())
                {
                    // A row that fails to convert is logged and dropped; the outer while resumes
                    // with the next row. A failure to execute the query is caught below and leaves
                    // result holding whatever was read.
                    while (r.Read())
                    {
                        try
                        {
                            do
                            {
                                // Altitude is read as a double and narrowed to float. The last
                                // constructor argument is -1 for every row loaded here.
                                UserWaypoint uwp = new UserWaypoint(
                                                         Convert.ToInt32(r[UWP_USERWAYPOINTID]), 
                                                         Convert.ToString(r[UWP_NAME]),
                                                         Convert.ToString(r[UWP_IDENT]),
                                                         Convert.ToDecimal(r[UWP_FREQUENCY]),
                                                         Convert.ToDouble(r[UWP_LATITUDE]),
                                                         Convert.ToDouble(r[UWP_LONGITUDE]),
                                                         (float)Convert.ToDouble(r[UWP_ALTITUDE]),
                                                         -1);
                                result.Add(uwp);
                            }
                            while (r.Read());
                        }
                        catch (Exception ex)
                        {
                            Garvelin.Common.Logging.Instance.LogError("Parse failed reading the data in...", ex);
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                Garvelin.Common.Logging.Instance.LogError("Query Execution failed reading the data in...", ex);
            }

            // Clears _queryBuilder on every call, whichever query was run.
            _queryBuilder.Length = 0;
        }

        /// <summary>
        /// Gets a new user defined waypoint.
        /// </summary>
        /// <returns>An empty user defined waypoint.</returns>
        public UserWaypoint GetNewUserDefinedWaypoint()
        {
            // Numbers the new name one past the largest stored id. With a largest id of 7, the
            // name is "W8". On an empty table GetMaxUserWaypointId returns 1, giving "W2". If that
            // query fails, it returns 0, giving "W1".
            int nextId = GetMaxUserWaypointId() + 1;

            // The id is 0 and the coordinates are zero. The waypoint is not stored until Save is
            // called.
            return new UserWaypoint(0, DEFAULT_NAME_PREFIX + nextId, string.Empty, Decimal.Zero, 0.0d, 0.0d, 0.0f, 0);
        }

        /// <summary>
        /// The default name prefix
        /// </summary>
        private const string DEFAULT_NAME_PREFIX = "W";

        /// <summary>
        /// Gets the max user waypoint id.
        /// </summary>
        /// <returns></returns>
        private static int GetMaxUserWaypointId()
        {
            // Stays 0 when the query throws or returns no row. A NULL MAX, which is what an empty
            // table gives, becomes 1.
            int maxId = 0;

            using (IDbCommand comm = DatabaseConnector.CreateCommand(DataType.Desktop, SELECT_MAX_ID, false))
            {
                try
                {
                    using (IDataReader r = comm.ExecuteReader())
                    {
                        if (r.Read())
                        {
                            maxId = r.IsDBNull(0) ? 1 : Convert.ToInt32(r[0]);
                        }
                    }
                }
                catch (ThreadAbortException)
                {
                    // ThreadAbortException is rethrown; every other exception is logged and the
                    // method returns maxId.
                    throw;
                }
                catch (Exception ex)
                {
                    Garvelin.Common.Logging.Instance.LogError("UserDefinedMapper Exception", ex);
                }
            }

            return maxId;
        }

        /// <summary>
        /// Saves the User Defined Waypoint...
        /// </summary>
        /// <param name="waypoint">The way point.</param>
        /// <returns>
        /// The id of the newly inserted user defined waypoint.
        /// </returns>
        public static int Save(IWaypoint waypoint)
        {
            int result = 0;

            try
            {
                // The INSERT and SELECT last_insert_rowid() run as one command. The reader's first
                // value is therefore the id the database assigned to the new row.
                string query = INSERT_USERWAYPOINT + "; SELECT  last_insert_rowid();";

                using (GarvelinDataCommand comm = DatabaseConnector.CreateCommand(DataType.Desktop, query, true))
                {
                    comm.AddParameter(PARAM_NAME, waypoint.Name);
                    comm.AddParameter(PARAM_IDENT, waypoint.Identification);
                    comm.AddParameter(PARAM_FREQUENCY, waypoint.Frequency);
                    comm.AddParameter(PARAM_LATITUDE, waypoint.Location.Latitude);
                    comm.AddParameter(PARAM_LONGITUDE, waypoint.Location.Longitude);
                    comm.AddParameter(PARAM_ALTITUDE, waypoint.Location.AltitudeMetres);
                    // Reads the id of the inserted row. Any failure is logged and the method
                    // returns 0, so a return of 0 means nothing was saved.
                    IDataReader reader = comm.ExecuteReader();

                    if (reader.Read())
                    {
                        result = Convert.ToInt32(reader[0]);
                    }                                       
                }
            }
            catch (ThreadAbortException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Garvelin.Common.Logging.Instance.LogError("Exception", ex);
            }

            return result;
        }

        /// <summary>
        /// Updates a User Defined Waypoint
        /// </summary>
        /// <param name="waypoint">The way point.</param>
        /// <returns>
        /// The number of updated rows.
        /// </returns>
        public static int Update(IWaypoint waypoint)
        {
            int result = 0;

            try
            {               
                // All six value columns are overwritten from waypoint, matched on waypoint.Id.
                using (GarvelinDataCommand comm = DatabaseConnector.CreateCommand(DataType.Desktop, UPDATE_USERWAYPOINT, true))
                {
                    comm.AddParameter(PARAM_NAME, waypoint.Name);
                    comm.AddParameter(PARAM_IDENT, waypoint.Identification);
                    comm.AddParameter(PARAM_FREQUENCY,  waypoint.Frequency);
                    comm.AddParameter(PARAM_LATITUDE, waypoint.Location.Latitude);
                    comm.AddParameter(PARAM_LONGITUDE, waypoint.Location.Longitude);
                    comm.AddParameter(PARAM_ALTITUDE,  waypoint.Location.AltitudeMetres);
                    comm.AddParameter(PARAM_USERWAYPOINTID, waypoint.Id);
                    // The affected-row count is 0 when no row has that id, and the method also
                    // returns 0 when an exception was logged.
                    result = comm.ExecuteNonQuery();
                }
            }
            catch (ThreadAbortException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Garvelin.Common.Logging.Instance.LogError("Exception", ex);
            }

            return result;
        }

        /// <summary>
        /// Deletes the userwaypoint...
        /// </summary>
        /// <param name="waypointId">The way point id.</param>
        /// <returns>true if the user defined waypoint was successfully deleted, false if it failed (exit under extraordinary situation)...</returns>
        public static bool Delete(int waypointId)
        {
            bool hasHappend = false;

            try
            {
                using (GarvelinDataCommand comm = DatabaseConnector.CreateCommand(DataType.Desktop, DELETE_USERWAYPOINT, true))
                {
                    comm.AddParameter(PARAM_USERWAYPOINTID, waypointId);

                    // True only when at least one row was removed. Both a missing id and a logged
                    // failure return false.
                    if (comm.ExecuteNonQuery() > 0)
                    {
                        hasHappend = true;
                    }
                }
            }
            catch (ThreadAbortException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Garvelin.Common.Logging.Instance.LogError("Exception", ex);
            }

            return hasHappend;
        }

        /// <summary>
        /// Deletes all.
        /// </summary>
        public static void DeleteAll()
        {
            try
            {
                // Clears the whole local UserWaypoint table. Failures are logged and not rethrown.
                DatabaseConnector.ExecuteNonQuery(DataType.Desktop, DELETE_ALL_USERWAYPOINT, true);              
            }
            catch (Exception e)
            {
                Garvelin.Common.Logging.Instance.LogError("Failed to delete all UDW", e);
            }
        }

        /// <summary>
        /// Gets the user defined waypoint.
        /// </summary>
        /// <param name="waypointId">The waypoint id.</param>
        /// <returns> A Instance of the UserWaypoint represented by waypointId</returns>
        public static UserWaypoint GetUserDefinedWaypoint(int waypointId)
        {
            // Stays null when no row has this id or when the row fails to convert. Errors from
            // executing the query are not caught here.
            UserWaypoint userWaypoint = null;

            using (GarvelinDataCommand comm = DatabaseConnector.CreateCommand(DataType.Desktop, SELECT_USERWAYPOINT, false))
            {
                comm.AddParameter(PARAM_USERWAYPOINTID, waypointId);

                using (IDataReader r = comm.ExecuteReader())
                {
                    if (r.Read())
                    {
                        try
                        {
                            userWaypoint = new UserWaypoint(
                                                  Convert.ToInt32(r[UWP_USERWAYPOINTID]), 
                                                  Convert.ToString(r[UWP_NAME]),
                                                  Convert.ToString(r[UWP_IDENT]),
                                                  Convert.ToDecimal(r[UWP_FREQUENCY]),
                                                  Convert.ToDouble(r[UWP_LATITUDE]),
                                                  Convert.ToDouble(r[UWP_LONGITUDE]),
                                                  (float)Convert.ToDouble(r[UWP_ALTITUDE]), -1);
                        }
                        catch (ThreadAbortException)
                        {
                            throw;
                        }
                        catch (Exception ex)
                        {
                            Garvelin.Common.Logging.Instance.LogError("Exception", ex);
                        }
                    }
                }
            }

            return userWaypoint;
        }

        /// <summary>
        /// Gets the user defined waypoint.
        /// </summary>
        /// <param name="maxLat">The max lat.</param>
        /// <param name="minLat">The min lat.</param>
        /// <param name="maxLong">The max long.</param>
        /// <param name="minLong">The min long.</param>
        /// <returns></returns>
        public static IList<UserWaypoint> GetUserDefinedWaypoint(double maxLat, double minLat, double maxLong, double minLong)
        {
            IList<UserWaypoint> userWaypointCollection = new List<UserWaypoint>();

            using (GarvelinDataCommand comm = DatabaseConnector.CreateCommand(DataType.Desktop, SELECT_SEARCH_AREA, false))
            {
                // The arguments come in max/min order while the parameters are set min first. The
                // bounds are inclusive on both axes, matching the >= and <= in SELECT_SEARCH_AREA.
                comm.AddParameter(PARAM_LATITUDE_MIN, minLat);
                comm.AddParameter(PARAM_LATITUDE_MAX, maxLat);
                comm.AddParameter(PARAM_LONGITUDE_MIN, minLong);
                comm.AddParameter(PARAM_LONGITUDE_MAX, maxLong);

                using (IDataReader r = comm.ExecuteReader())
                {
                    while (r.Read())
                    {
                        // The try sits inside the loop, so a row that fails to convert is logged
                        // and skipped and the rest are still read.
                        try
                        {
                            //Column order here follows the sql query for Select_All 
                            UserWaypoint userWaypoint = new UserWaypoint(Convert.ToInt32(r[UWP_USERWAYPOINTID]),
                                                                         Convert.ToString(r[UWP_NAME]),
                                                                         Convert.ToString(r[UWP_IDENT]),
                                                                         Convert.ToDecimal(r[UWP_FREQUENCY]),
                                                                         Convert.ToDouble(r[UWP_LATITUDE]),
                                                                         Convert.ToDouble(r[UWP_LONGITUDE]),
                                                                         Convert.ToSingle(r[UWP_ALTITUDE]), -1);

                            userWaypointCollection.Add(userWaypoint);
                        }
                        catch (ThreadAbortException)
                        {
                            throw;
                        }
                        catch (Exception ex)
                        {
                            Garvelin.Common.Logging.Instance.LogError("Error Passing UserWaypoint...", ex);
                        }
                    }
                }
            }

            return userWaypointCollection;
        }

        /// <summary>
        /// Gets all user defined way points.
        /// </summary>
        /// <returns>All of the user defined waypoints.</returns>
        public List<UserWaypoint> GetAllUserDefinedWayPoints()
        {            
            // Runs SELECT_ALL with no filter and returns every local row.
            List<UserWaypoint> waypointCollection = new List<UserWaypoint>();

            using (IDbCommand selectCommand = DatabaseConnector.CreateCommand(DataType.Desktop, SELECT_ALL, false))
            {
                this.LoadUserWaypoints(selectCommand, waypointCollection);
            }

            return waypointCollection;
        }

        /// <summary>
        /// Gets all user define way points in.
        /// </summary>
        /// <param name="latLongExtent">The lat long extent.</param>
        /// <returns></returns>
        public WaypointCollection GetAllUserDefinedWayPointsIn(PrecisionRectangle latLongExtent)
        {
            WaypointCollection shortList = new WaypointCollection();

            // Passes TopLeft.X as the latitude maximum, BottomRight.X as the latitude minimum,
            // BottomRight.Y as the longitude maximum and TopLeft.Y as the longitude minimum. For
            // example, TopLeft (52, -1) and BottomRight (51, 0) select latitude 51 to 52 and
            // longitude -1 to 0.
            foreach (UserWaypoint uwp in UserDefinedMapper.GetUserDefinedWaypoint(
                latLongExtent.TopLeft.X, 
                latLongExtent.BottomRight.X, 
                latLongExtent.BottomRight.Y, 
                latLongExtent.TopLeft.Y))
            {
                shortList.Add(uwp);
            }

            return shortList;
        }

        /// <summary>
        /// Gets the next free id.
        /// </summary>
        /// <returns>
        /// Next available id for UDW
        /// </returns>
        public static int GetNextFreeId()
        {
            // MAX()+1 is computed in SQL. On an empty table MAX is NULL and NULL+1 stays NULL.
            string query =
                string.Format("SELECT MAX({0})+1 FROM {1}", UWP_USERWAYPOINTID, TABLE_USERWAYPOINT);

            object result = DatabaseConnector.ExecuteScalar(DataType.Desktop, query, false);
            // A DBNull result, which is what an empty table gives, returns 1. Otherwise the value
            // is returned as is: with a largest id of 7, the method returns 8.
            if (DBNull.Value == result)
            {
                return 1;
            }
            else
            {
                return Convert.ToInt32(result);
            }
        }
    }
}
