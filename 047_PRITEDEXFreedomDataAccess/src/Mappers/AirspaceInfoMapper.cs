/*
 * Reads airspace from the General store for a map area and altitude band. The first overload opens
 * its own connector and hands it to the second. The second runs one query for the matching
 * airspace rows and, for each row, a second query for its outline points, then adds an
 * AirspaceInfo to the caller's collection. GetCirclePoints builds a circular outline on its own,
 * with no database access.
 */
using System;
using System.Collections.Generic;
using System.Data;
using PRITEDEX.Freedom.Connection;
using PRITEDEX.Freedom.Domain;
using PRITEDEX.Freedom.Projection;
using Garvelin.Components.Common;

namespace PRITEDEX.Freedom.DataAccess.Mappers
{
    /// <summary>
    /// Airspace of the General store: the AIRSPACE table holds each airspace with its bounds and
    /// altitudes in metres, AIRSPACE_POINT its outline in order.
    /// </summary>
    public class AirspaceInfoMapper
    {
        /// <summary>
        /// The number of points on the outline of a circle.
        /// </summary>
        private const int CIRCLE_POINTS = 36;

        /// <summary>
        /// Selects rows whose bounding box overlaps the area and whose altitude band overlaps the
        /// requested one: an airspace from 0 to 1500 m matches minAlt 1000 and maxAlt 3000, because
        /// 0 &lt;= 3000 and 1500 &gt;= 1000. The column order fixes the reader indices used below.
        /// </summary>
        private const string SELECT_IN_RANGE =
            "SELECT ASP_ID, ASP_CLASS, ASP_TYPE, ASP_NAME, ASP_DESCRIPTION, ASP_TOP_M, ASP_BOTTOM_M, ASP_ARF_ID, ASP_COUNTRY_ICAO, " +
            "ASP_ARF_ICAO, ASP_OP_TIME, ASP_AGENCY, ASP_LON_LEFT, ASP_LON_RIGHT, ASP_LAT_TOP, ASP_LAT_BOTTOM FROM AIRSPACE " +
            "WHERE ASP_LAT_BOTTOM <= @maxLat AND ASP_LAT_TOP >= @minLat AND ASP_LON_LEFT <= @maxLon AND ASP_LON_RIGHT >= @minLon " +
            "AND ASP_BOTTOM_M <= @maxAlt AND ASP_TOP_M >= @minAlt ORDER BY ASP_ID";

        private const string SELECT_POINTS =
            "SELECT ASPP_LATITUDE, ASPP_LONGITUDE FROM AIRSPACE_POINT WHERE ASPP_ASP_ID = @aspId ORDER BY ASPP_ORDER";

        /// <summary>
        /// Adds the airspace of the General store that overlaps the area and the altitude band.
        /// </summary>
        public void GetAirspaceInRange(double minLatitude, double maxLatitude, double minLongitude, double maxLongitude,
                                       double maxAltitude, double minAltitude, [NotNull] AirspaceInfoCollection collection)
        {
            // The connector is disposed once every row and its outline has been read.
            using (var connector = new DatabaseConnector(DatabaseConnector.GetDataSourcePath(DataType.General), false, true))
            {
                GetAirspaceInRange(connector, minLatitude, maxLatitude, minLongitude, maxLongitude, maxAltitude, minAltitude, collection);
            }
        }

        /// <summary>
        /// Note the parameter order: maxAltitude comes before minAltitude, unlike the latitude and
        /// longitude pairs.
        /// </summary>
        public void GetAirspaceInRange([NotNull] DatabaseConnector connector, double minLatitude, double maxLatitude, double minLongitude,
                                       double maxLongitude, double maxAltitude, double minAltitude, [NotNull] AirspaceInfoCollection collection)
        {
            using (var command = connector.CreateCommand(SELECT_IN_RANGE))
            {
                command.AddParameter("@minLat", minLatitude);
                command.AddParameter("@maxLat", maxLatitude);
                command.AddParameter("@minLon", minLongitude);
                command.AddParameter("@maxLon", maxLongitude);
                command.AddParameter("@maxAlt", maxAltitude);
                command.AddParameter("@minAlt", minAltitude);

                using (IDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // The id is read first because it keys the outline query and is also
                        // passed to AirspaceInfo.
                        int id = Convert.ToInt32(reader[0]);
                        // Each AirspaceInfo gets its outline from GetPoints on the same connector,
                        // then the row's remaining columns in select order; class and type are
                        // cast from their stored integers.
                        collection.Add(new AirspaceInfo(GetPoints(connector, id), id, (AirspaceClass)Convert.ToInt32(reader[1]),
                            (AirspaceType)Convert.ToInt32(reader[2]), Convert.ToString(reader[3]), Convert.ToString(reader[4]),
                            Convert.ToInt32(reader[5]), Convert.ToInt32(reader[6]), Convert.ToInt32(reader[7]), Convert.ToString(reader[8]),
                            Convert.ToString(reader[9]), Convert.ToString(reader[10]), Convert.ToString(reader[11]),
                            Convert.ToDouble(reader[12]), Convert.ToDouble(reader[13]), Convert.ToDouble(reader[14]), Convert.ToDouble(reader[15])));
                    }
                }
            }
        }

        /// <summary>
        /// Adds the outline of a circle of the radius (nautical miles) around the centre, clockwise
        /// from north, as CIRCLE_POINTS points.
        /// </summary>
        public static void GetCirclePoints([NotNull] IList<Location> points, double latitude, double longitude, double radius)
        {
            // The centre has altitude 0, and the radius is taken in nautical miles.
            var centre = new Location(latitude, longitude, 0f);
            var distance = new Distance(radius, DistanceUnit.NauticalMiles);
            for (int i = 0; i < CIRCLE_POINTS; i++)
            {
                // With 36 points, the bearing i * 360 / 36 steps by 10 degrees: 0, 10, ... 350, so
                // the first point is not repeated at the end.
                points.Add(CalculationService.PointAtBearingFrom(centre, new Bearing(i * 360f / CIRCLE_POINTS), distance));
            }
        }

        private static List<Location> GetPoints(DatabaseConnector connector, int airspaceId)
        {
            var points = new List<Location>();
            using (var command = connector.CreateCommand(SELECT_POINTS))
            {
                command.AddParameter("@aspId", airspaceId);
                using (IDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // Every outline point gets altitude 0, and the points keep the ASPP_ORDER
                        // sequence.
                        points.Add(new Location(Convert.ToDouble(reader[0]), Convert.ToDouble(reader[1]), 0f));
                    }
                }
            }
            return points;
        }
    }
}
