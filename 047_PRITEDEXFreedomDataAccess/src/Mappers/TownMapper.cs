/*
 * Finds the town nearest to a geographic location in the Garvelin database. GetTownsNear first
 * builds a query for towns inside a small latitude/longitude box, restricted to countries listed
 * in DISPLAY_OPTIONS. Only if that yields no rows does it run a second query with no country
 * filter, which returns the ten towns nearest by plain degree distance. Rows from either query are
 * parsed into Town objects and gathered in one collection. ProcessTopClosestTown then picks the
 * winner with CalculationService.DistanceBetween. The SQL text is built in one StringBuilder per
 * instance, which the nested Queries class fills and GetTownsNear empties before it returns.
 */
using System;
using System.Data;
using System.Globalization;
using System.Text;
using PRITEDEX.Freedom.Connection;
using PRITEDEX.Freedom.Domain;
using Garvelin.Components.Common;

namespace PRITEDEX.Freedom.DataAccess.Mappers
{
    /// <summary>
    /// Api to the town table in the garvelin database.
    /// </summary>
    public class TownMapper
    {
        /// <summary>
        /// The sb.
        /// </summary>
        private StringBuilder _queryBuilder;

        /// <summary>
        /// The name of the t b l_ town.
        /// </summary>
        private const string TBL_TOWN = "TOWN";

        /// <summary>
        /// Initializes a new instance of the <see cref="TownMapper"/> class.
        /// </summary>
        public TownMapper()
        {
            // The builder is reused by every call on this instance. LoadGetNearbyTown appends to
            // it without clearing it, so it must be empty when GetTownsNear starts; GetTownsNear
            // empties it before returning.
            _queryBuilder = new StringBuilder();
        }

        /// <summary>
        /// Gets the town nearest to the location.
        /// </summary>
        /// <param name="location">The location.</param>
        /// <returns></returns>
        public Town GetTownsNear(Location location)
        {
            // Holds the candidates from whichever query returned rows. If both queries return
            // nothing or fail, it stays empty and the method returns null.
            WaypointCollection topTowns = new WaypointCollection();

            // Look for the towns in a box around the location; the one with the shortest distance wins.
            TownMapper.Queries.LoadGetNearbyTown(this._queryBuilder, location.Latitude, location.Longitude);
            // LoadGetNearbyTown has just appended the box query to the builder. The builder is
            // still holding that text here, so the row-level catch below can log the exact query.
            try
            {
                // The command runs on the Garvelin data source using the text just built. The
                // using blocks dispose the reader before the command.
                using (GarvelinDataCommand selectCommand = DatabaseConnector.CreateCommand(DataType.Garvelin, this._queryBuilder.ToString(), false))
                {
                    using (IDataReader r = selectCommand.ExecuteReader())
                    {
                        // The outer while, the try and the inner do/while work together so that
                        // one bad row does not end the read. If a row throws, the catch logs it
                        // and the outer while advances to the next row, and the inner loop carries
                        // on from there. When the reader runs out, both loops end.
                        while (r.Read())
                        {
                            try
                            {
                                do
                                {
                                    //We have gotten a successfull read back for this query.

                                    Boolean shouldReport = false;
                                    // Each column is read by its ordinal from Columns and passed
                                    // through ToString before parsing, so any provider type is
                                    // accepted. A database NULL becomes an empty string, TryParse
                                    // fails, the out value is 0, and the row is flagged for
                                    // logging.
                                    int townId = 0;
                                    if (!Int32.TryParse(r[Mappers.TownMapper.Columns.CT_TWN_ID].ToString(), out townId))
                                    {
                                        shouldReport = true;
                                    }

                                    string townName = r[Mappers.TownMapper.Columns.CT_TWN_NAME].ToString();

                                    double townLat;
                                    if (!Double.TryParse(r[Mappers.TownMapper.Columns.CT_TWN_LATITUDE].ToString(), out townLat))
                                    {
                                        shouldReport = true;
                                    }

                                    double townLon;
                                    if (!Double.TryParse(r[Mappers.TownMapper.Columns.CT_TWN_LONGITUDE].ToString(), out townLon))
                                    {
                                        shouldReport = true;
                                    }

                                    int townCountry;
                                    if (!Int32.TryParse(r[Mappers.TownMapper.Columns.CT_TWN_CNTRY_ID].ToString(), out townCountry))
                                    {
                                        shouldReport = true;
                                    }

                                    // The Town is built even when parsing failed, using 0 for each
                                    // unparsed number. A row with a bad latitude therefore still
                                    // becomes a candidate, at latitude 0.
                                    Town cTown = new Town(townId, townName, townLat, townLon, townCountry);

                                    if (shouldReport)
                                    {
                                        // The message is logged after the Town is built and shows
                                        // the values actually used, including any 0 defaults, next
                                        // to the location that was searched.
                                        Garvelin.Common.Logging.Instance.LogInformation(string.Format("Parse failure querying ClosestTown to {0}. Query returned [Id={1}; Name={2}; Lat={3}; Lon={4}; Country={5}].", location.ToString(), townId, townName, townLat, townLon, townCountry));
                                    }

                                    //Finished Logging
                                    if (cTown != null)
                                    {
                                        topTowns.Add(cTown);
                                    }
                                }
                                while (r.Read());
                            }
                            catch (Exception ex)
                            {
                                // Only the failing row is lost; control returns to the outer
                                // while. The query text is logged so the failing statement can be
                                // reproduced.
                                Garvelin.Common.Logging.Instance.LogError("Failed to read in Town Data...", ex, this._queryBuilder.ToString());
                            }
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                // This catches failures in creating or executing the command. Towns read before
                // such a failure stay in topTowns, and if there are any, the fallback below is
                // skipped.
                Garvelin.Common.Logging.Instance.LogError("Query Execution failed reading the data in...", ex);
            }

            // The fallback runs only when the box query produced no candidates at all, whether it
            // found no rows or failed. GetClosestTown clears the builder itself before writing its
            // query.
            if (topTowns.Count == 0)
            {
                // We have not gotten any towns nearby, so fall back to the ten towns nearest to the location in the whole table.

                TownMapper.Queries.GetClosestTown(_queryBuilder, location.Latitude, location.Longitude);
                try
                {
                    using (GarvelinDataCommand selectCommand = DatabaseConnector.CreateCommand(DataType.Garvelin, this._queryBuilder.ToString(), false))
                    {
                        using (IDataReader r = selectCommand.ExecuteReader())
                        {
                            // Rows are parsed with the same bad-row recovery as the first query.
                            // Only the first five columns are read; the computed distance column
                            // is ignored.
                            while (r.Read())
                            {
                                try
                                {
                                    do
                                    {
                                        //We have read back some data on this query.

                                        Boolean shouldReport = false;
                                        int townId = 0;
                                        if (!Int32.TryParse(r[Mappers.TownMapper.Columns.CT_TWN_ID].ToString(), out townId))
                                        {
                                            shouldReport = true;
                                        }

                                        string townName = r[Mappers.TownMapper.Columns.CT_TWN_NAME].ToString();

                                        double townLat;
                                        if (!Double.TryParse(r[Mappers.TownMapper.Columns.CT_TWN_LATITUDE].ToString(), out townLat))
                                        {
                                            shouldReport = true;
                                        }

                                        double townLon;
                                        if (!Double.TryParse(r[Mappers.TownMapper.Columns.CT_TWN_LONGITUDE].ToString(), out townLon))
                                        {
                                            shouldReport = true;
                                        }

                                        int townCountry;
                                        if (!Int32.TryParse(r[Mappers.TownMapper.Columns.CT_TWN_CNTRY_ID].ToString(), out townCountry))
                                        {
                                            shouldReport = true;
                                        }

                                        Town cTown = new Town(townId, townName, townLat, townLon, townCountry);

                                        if (shouldReport)
                                        {
                                            Garvelin.Common.Logging.Instance.LogInformation(string.Format("Parse failure querying ClosestTown to {0}. Query returned [Id={1}; Name={2}; Lat={3}; Lon={4}; Country={5}].", location.ToString(), townId, townName, townLat, townLon, townCountry));
                                        }

                                        //Finished Logging
                                        if (cTown != null)
                                        {
                                            topTowns.Add(cTown);
                                        }
                                    }
                                    while (r.Read());

                                }
                                catch (Exception ex1)
                                {
                                    Garvelin.Common.Logging.Instance.LogError(string.Format("FAILED querying ClosestTown to {0}.", location.ToString()), ex1);
                                }
                            }

                        }
                    }
                }
                catch (Exception ex2)
                {
                    // Here a failure means no candidates, so the method goes on to return null.
                    Garvelin.Common.Logging.Instance.LogError("Query Execution failed reading the data in...", ex2);
                }

            }

            // Empties the builder so the next call starts with it empty, as LoadGetNearbyTown
            // requires. This runs after both try/catch blocks, so it happens even when a query
            // failed and the exception was logged.
            this._queryBuilder.Length = 0;

            // The SQL ordering does not settle the result. The final choice is made again with
            // CalculationService's distance over all collected candidates.
            return ProcessTopClosestTown(location, topTowns);
        }

        /// <summary>
        /// Processes the top closest town.
        /// </summary>
        /// <param name="location">The location.</param>
        /// <param name="topTowns">The top towns.</param>
        /// <returns></returns>
        private Town ProcessTopClosestTown(Location location, WaypointCollection topTowns)
        {
            // Starts at Distance.MaxValue so the first candidate with a smaller distance replaces
            // the null result.
            Distance shortestDistance = Distance.MaxValue;
            Town resultTown = null;

            foreach (Waypoint towncandidate in topTowns)
            {
                Distance dist = CalculationService.DistanceBetween(location, towncandidate.Location);
                // The comparison is strict, so on a tie the earlier candidate is kept. For
                // example, candidates at 12 and 12 keep the first one; 12 then 9 picks the second.
                if (dist < shortestDistance)
                {
                    shortestDistance = dist;
                    // The cast relies on topTowns holding only Town objects, which GetTownsNear
                    // guarantees because it adds nothing else.
                    resultTown = (Town)towncandidate;
                }
            }

            // Returns null when topTowns is empty.
            return resultTown;
        }

        /// <summary>
        /// Columns.
        /// </summary>
        internal sealed class Columns
        {
            /// <summary>
            /// These ordinals follow the column order of SELECT_ALL (id, name, latitude, longitude,
            /// country id). Reordering that SELECT requires updating these constants to match.
            /// </summary>
            public const int CT_TWN_ID = 0;

            public const int CT_TWN_NAME = 1;

            public const int CT_TWN_LATITUDE = 2;

            public const int CT_TWN_LONGITUDE = 3;

            public const int CT_TWN_CNTRY_ID = 4;
        }

        /// <summary>
        /// Queries.
        /// </summary>
        internal sealed class Queries
        {
            /// <summary>
            /// Select All from TOWN
            /// </summary>
            private const string SELECT_ALL = @"SELECT TWN_ID, TWN_NAME, TWN_LATITUDE, TWN_LONGITUDE, TWN_CTY_ID ";

            /// <summary>
            /// Loads the get nearby town.
            /// </summary>
            /// <param name="builder">The builder.</param>
            /// <param name="latitude">The latitude.</param>
            /// <param name="longitude">The longitude.</param>
            public static void LoadGetNearbyTown(StringBuilder builder, double latitude, double longitude)
            {
                // Appends to whatever the builder already holds; the caller must hand over an
                // empty builder.
                builder.Append(SELECT_ALL);
                builder.Append("FROM TOWN JOIN DISPLAY_OPTIONS ");
                // Keeps only towns whose country id matches a DSO_OPTION_VALUE in a
                // DISPLAY_OPTIONS row whose DSO_OPTION_TYPE is 'AFC'.
                builder.Append("ON (DSO_OPTION_TYPE = 'AFC' AND DSO_OPTION_VALUE = TWN_CTY_ID) ");
                builder.Append("WHERE TWN_LATITUDE >= ");
                // The box is ±0.25 degrees of latitude by ±0.5 degrees of longitude. The invariant
                // culture keeps '.' as the decimal separator in the SQL. For example, 51.5, -0.1
                // gives latitude 51.25 to 51.75 and longitude -0.6 to 0.4.
                builder.Append((latitude - 0.25).ToString(CultureInfo.InvariantCulture));
                builder.Append(" AND TWN_LATITUDE <= ");
                builder.Append((latitude + 0.25).ToString(CultureInfo.InvariantCulture));
                builder.Append(" AND TWN_LONGITUDE >= ");
                builder.Append((longitude - 0.5).ToString(CultureInfo.InvariantCulture));
                builder.Append(" AND TWN_LONGITUDE <= ");
                builder.Append((longitude + 0.5).ToString(CultureInfo.InvariantCulture));
            }

            /// <summary>
            /// Gets the closest town.
            /// </summary>
            /// <param name="builder">The builder.</param>
            /// <param name="latitude">The latitude.</param>
            /// <param name="longitude">The longitude.</param>
            public static void GetClosestTown(StringBuilder builder, double latitude, double longitude)
            {
                // Clears the builder first, so this query can follow the box query in the same
                // builder.
                builder.Length = 0;
                builder.Append(SELECT_ALL);
                // Expr1 is the flat Euclidean distance in degrees: the square root of dLat² +
                // dLon². A degree of longitude is not scaled by latitude here.
                builder.Append(", SQRT(( TWN_LATITUDE - ");
                builder.Append(latitude.ToString(CultureInfo.InvariantCulture));
                builder.Append(") * (TWN_LATITUDE - ");
                builder.Append(latitude.ToString(CultureInfo.InvariantCulture));
                builder.Append(") + (TWN_LONGITUDE - ");
                builder.Append(longitude.ToString(CultureInfo.InvariantCulture));
                builder.Append(") * (TWN_LONGITUDE - ");
                builder.Append(longitude.ToString(CultureInfo.InvariantCulture));
                // Sorts by that distance and keeps the ten smallest, across all countries, since
                // there is no DISPLAY_OPTIONS join. Expr1 comes back as column 5 and is not read
                // by the caller.
                builder.Append(")) AS Expr1 FROM TOWN ORDER BY Expr1 LIMIT 10 ");
            }
        }
    }
}
