/*
 * Stores map tile rows in the MAP table and links them to map groups through MAP_GROUP_MAP, and
 * answers which tiles of a group overlap a viewport. Insert looks a tile up by its file path, adds
 * the MAP row only when none exists, and then always adds a group link. The delete methods remove
 * group links and then tiles that no group links to any more. GetMapTiles filters a static
 * per-group list of tile bounds held in memory; for a group with too many tiles to hold, it runs
 * SQL narrowed to the group's lowest and highest tile ids. Insert, UpdateMapPath, DeleteMapTiles
 * and DeleteUnusedMapTiles clear that list after writing, so later viewport queries reread the
 * tables.
 */
namespace PRITEDEX.Freedom.DataAccess.Mappers
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Data;
    using System.Globalization;
    using System.IO;
    using System.Text;
    using PRITEDEX.Freedom.Connection;
    using PRITEDEX.Freedom.Domain;
    using PRITEDEX.Freedom.Settings;
    using Garvelin.Common;
    using Garvelin.Components.Common;
    using MapTileMetaData = PRITEDEX.Freedom.DataAccess.Charts.ChartUpgradeHelper.MapTileData;

    /// <summary>
    /// Statements are built in the inherited _queryBuilder, which each user clears again before it
    /// returns. The tile cache and the current group fields are static, so every TileMapper
    /// instance reads and clears the same cache.
    /// </summary>
    public class TileMapper : MapperBase
    {
        /// <summary>
        /// Fixed SQL text, plus helpers that write a whole statement into a given StringBuilder
        /// after clearing it, so text from earlier statements never leaks into the next.
        /// </summary>
        private static class Queries
        {
            /// <summary>
            /// The left join yields a null group id only for a tile with no MAP_GROUP_MAP row, so
            /// the statement removes exactly the tiles that no group links to.
            /// </summary>
            public const string DELETE_UNUSED_TILES = @"DELETE FROM MAP WHERE MAP_MAP_ID IN ( SELECT MAP_MAP_ID FROM MAP left join MAP_GROUP_MAP on MGM_MAP_ID = MAP_MAP_ID where MGM_MPG_GROUP_ID is null) ";

            /// <summary>
            /// Removes the group's tiles that no other group also links to, then the group's own
            /// link rows. This order is needed: if the links went first, the first subquery would
            /// find no tiles to delete.
            /// </summary>
            public const string QRY_DELETE_MAP_TILES = "DELETE FROM MAP WHERE MAP_MAP_ID IN (SELECT MGM_MAP_ID FROM MAP_GROUP_MAP WHERE MGM_MPG_GROUP_ID = @groupId) AND MAP_MAP_ID NOT IN (SELECT MGM_MAP_ID FROM MAP_GROUP_MAP WHERE MGM_MPG_GROUP_ID <> @groupId); DELETE FROM MAP_GROUP_MAP WHERE MGM_MPG_GROUP_ID = @groupId";

            /// <summary>
            /// Placeholder {0} is the group id, {1} and {2} are two latitudes and {3} and {4} two
            /// longitudes. A row matches when a view latitude and a view longitude each fall inside
            /// the tile's outer box, or when a tile's outer latitude edge and outer longitude edge
            /// fall between the view values.
            /// </summary>
            public const string QRY_SELECT_MAP_TILES = "SELECT MAP_Map_Id, MAP_File_Path, MAP_Latitude_Top, MAP_Longitude_Left FROM MAP WHERE MAP_MPG_Group_Id  = {0} AND (((({1} <= MAP_Latitude_Top_Outer AND {1} >= MAP_Latitude_Bottom_Outer) OR ({2} <= MAP_Latitude_Top_Outer AND {2} >= MAP_Latitude_Bottom_Outer)) AND (({3} <= MAP_Longitude_Right_Outer AND {3} >= MAP_Longitude_Left_Outer) OR ({4} <= MAP_Longitude_Right_Outer AND {4} >= MAP_Longitude_Left_Outer))) OR (((MAP_Latitude_Top_Outer <= {1} AND MAP_Latitude_Top_Outer >= {2}) OR (MAP_Latitude_Bottom_Outer <= {1} AND MAP_Latitude_Bottom_Outer >= {2})) AND ((MAP_Longitude_Right_Outer <= {4} AND MAP_Longitude_Right_Outer >= {3}) OR (MAP_Longitude_Left_Outer <= {4} AND MAP_Longitude_Left_Outer >= {3}))))";

            public const string SELECT_ALL = "SELECT MAP_Map_Id, MAP_File_Path,  MAP_Longitude_Left, MAP_Longitude_Right, MAP_Latitude_Top, MAP_Latitude_Bottom, MAP_Longitude_Left_Outer, MAP_Longitude_Right_Outer, MAP_Latitude_Top_Outer, MAP_Latitude_Bottom_Outer, MAP_Longitude_Left_Inner, MAP_Longitude_Right_Inner, MAP_Latitude_Top_Inner, MAP_Latitude_Bottom_Inner ";

            public const string QRY_SELECT_MAP_TILE_FILE_PATHS = "SELECT MAP_Map_Id, MAP_File_Path FROM MAP";

            /// <summary>
            /// Filled by string.Format with the tile id in GetMapTilePath; the id is an int, so no
            /// quoting is needed.
            /// </summary>
            public const string GET_SINGLE_TILE_PATH = "SELECT MAP_File_Path FROM MAP WHERE MAP_Map_Id = {0}";

            /// <summary>
            /// The path is compared exactly, so the same image stored under a different path counts
            /// as a different tile.
            /// </summary>
            internal static void LoadGetMapId(StringBuilder builder, MapTile mapTile)
            {
                builder.Length = 0;
                builder.Append("SELECT MAP_MAP_ID FROM MAP WHERE MAP_FILE_PATH = '");
                builder.Append(EscapeSql(mapTile.ImagePath));
                builder.Append("'");
            }

            /// <summary>
            /// The value order must match the column list: Location gives the left longitude and
            /// top latitude, BottomRightLocation the right longitude and bottom latitude, followed
            /// by the path and the outer and inner corner pairs in the same pattern.
            /// </summary>
            internal static void LoadInsert(StringBuilder builder, MapTile mapTile, int id)
            {
                builder.Length = 0;
                builder.Append(
                    "INSERT INTO MAP (MAP_Map_Id, MAP_Longitude_Left, MAP_Longitude_Right, MAP_Latitude_Top, MAP_Latitude_Bottom, MAP_File_Path, MAP_Longitude_Left_Outer, MAP_Longitude_Right_Outer, MAP_Latitude_Top_Outer, MAP_Latitude_Bottom_Outer, MAP_Longitude_Left_Inner, MAP_Longitude_Right_Inner, MAP_Latitude_Top_Inner, MAP_Latitude_Bottom_Inner ) ");
                builder.Append("VALUES (");
                // The id is the sequence value that Insert takes before calling this method.
                builder.Append(id);
                builder.Append(",");
                // The numbers are appended using the invariant culture, so the decimal separator
                // is always a period.
                builder.Append(mapTile.Location.Longitude.ToString(CultureInfo.InvariantCulture));
                builder.Append(",");
                builder.Append(mapTile.BottomRightLocation.Longitude.ToString(CultureInfo.InvariantCulture));
                builder.Append(",");
                builder.Append(mapTile.Location.Latitude.ToString(CultureInfo.InvariantCulture));
                builder.Append(",");
                builder.Append(mapTile.BottomRightLocation.Latitude.ToString(CultureInfo.InvariantCulture));
                // The path is the only text value, so it is the only value that is quoted and has
                // its quotes doubled.
                builder.Append(",'");
                builder.Append(EscapeSql(mapTile.ImagePath));
                builder.Append("',");
                builder.Append(mapTile.OuterTopLeftLocation.Longitude.ToString(CultureInfo.InvariantCulture));
                builder.Append(",");
                builder.Append(mapTile.OuterBottomRightLocation.Longitude.ToString(CultureInfo.InvariantCulture));
                builder.Append(",");
                builder.Append(mapTile.OuterTopLeftLocation.Latitude.ToString(CultureInfo.InvariantCulture));
                builder.Append(",");
                builder.Append(mapTile.OuterBottomRightLocation.Latitude.ToString(CultureInfo.InvariantCulture));
                builder.Append(",");
                builder.Append(mapTile.InnerTopLeftLocation.Longitude.ToString(CultureInfo.InvariantCulture));
                builder.Append(",");
                builder.Append(mapTile.InnerBottomRightLocation.Longitude.ToString(CultureInfo.InvariantCulture));
                builder.Append(",");
                builder.Append(mapTile.InnerTopLeftLocation.Latitude.ToString(CultureInfo.InvariantCulture));
                builder.Append(",");
                builder.Append(mapTile.InnerBottomRightLocation.Latitude.ToString(CultureInfo.InvariantCulture));
                builder.Append(")");
            }

            /// <summary>
            /// Both values are ints and go into the statement unquoted.
            /// </summary>
            internal static void LoadInsertMapGroupMap(StringBuilder builder, int mapGroupId, int mapTileId)
            {
                builder.Length = 0;
                builder.Append("INSERT INTO MAP_GROUP_MAP (MGM_MPG_GROUP_ID, MGM_MAP_ID) ");
                builder.Append("VALUES (");
                builder.Append(mapGroupId);
                builder.Append(",");
                builder.Append(mapTileId);
                builder.Append(")");
            }

            /// <summary>
            /// Joins each tile through its groups to the series whose code equals feedInformation,
            /// and adds the group id as a fifteenth column after the fourteen MAP columns.
            /// </summary>
            internal static void LoadGetMapTiles(StringBuilder builder, string feedInformation)
            {
                builder.Length = 0;
                builder.Append(
                    "SELECT MAP_Map_Id, MAP_File_Path,  MAP_Longitude_Left, MAP_Longitude_Right, MAP_Latitude_Top, MAP_Latitude_Bottom, MAP_Longitude_Left_Outer, MAP_Longitude_Right_Outer, MAP_Latitude_Top_Outer, MAP_Latitude_Bottom_Outer, MAP_Longitude_Left_Inner, MAP_Longitude_Right_Inner, MAP_Latitude_Top_Inner, MAP_Latitude_Bottom_Inner , MPG_GROUP_ID ");
                builder.Append(
                    "FROM MAP JOIN MAP_GROUP_MAP on MGM_MAP_ID = MAP_MAP_ID JOIN MAP_GROUP on MGM_MPG_GROUP_ID = MPG_GROUP_ID JOIN MAP_SERIES on MPG_MPS_ID = MPS_ID AND  MPS_CODE = '");
                builder.Append(EscapeSql(feedInformation));
                builder.Append("'");
            }
        }

        /// <summary>
        /// MAP column names; DoesMapTileExist uses FILE_PATH when it builds its filter.
        /// </summary>
        private static class Columns
        {
            public const string ID = "MAP_Map_Id";

            public const string GROUP_ID = "MAP_MPG_Group_Id";

            public const string LONGITUDE_LEFT = "MAP_Longitude_Left";

            public const string LONGITUDE_RIGHT = "MAP_Longitude_Right";

            public const string LATITUDE_TOP = "MAP_Latitude_Top";

            public const string LATITUDE_BOTTOM = "MAP_Latitude_Bottom";

            public const string FILE_PATH = "MAP_File_Path";

            public const string LONGITUDE_LEFT_OUTER = "MAP_Longitude_Left_Outer";

            public const string LONGITUDE_RIGHT_OUTER = "MAP_Longitude_Right_Outer";

            public const string LATITUDE_TOP_OUTER = "MAP_Latitude_Top_Outer";

            public const string LATITUDE_BOTTOM_OUTER = "MAP_Latitude_Bottom_Outer";

            public const string LONGITUDE_LEFT_INNER = "MAP_Longitude_Left_Inner";

            public const string LONGITUDE_RIGHT_INNER = "MAP_Longitude_Right_Inner";

            public const string LATITUDE_TOP_INNER = "MAP_Latitude_Top_Inner";

            public const string LATITUDE_BOTTOM_INNER = "MAP_Latitude_Bottom_Inner";
        }

        #region Constants

        private const string TABLE_NAME = "MAP";

        private const string TABLE_MAP = "MAP";

        private const string TABLE_MAP_GROUP_MAP = "MAP_GROUP_MAP";

        private const string MAP_MAP_ID = "MAP_MAP_ID";

        private const string MAP_FILE_PATH = "MAP_FILE_PATH";

        private const string MAP_LATITUDE_TOP = "MAP_LATITUDE_TOP";

        private const string MAP_LONGITUDE_LEFT = "MAP_LONGITUDE_LEFT";

        private const string MAP_LATITUDE_BOTTOM = "MAP_LATITUDE_BOTTOM";

        private const string MAP_LONGITUDE_RIGHT = "MAP_LONGITUDE_RIGHT";

        private const string MGM_GROUP_ID = "MGM_MPG_GROUP_ID";

        private const string MGM_MAP_ID = "MGM_MAP_ID";

        private const string PARAM_MAXIMUM_LATITUDE_RANGE = "@maximumLatitude";

        private const string PARAM_MINIMUM_LATITUDE_RANGE = "@minimumLatitude";

        private const string PARAM_MINIMUM_LONGITUDE_RANGE = "@minimumLongitude";

        private const string PARAM_MAXIMUM_LONGITUDE_RANGE = "@maximumLongitude";

        private const string PARAM_PROJECTION_ID = "@projectionId";

        private const string PARAM_ZOOM_LEVEL = "@zoomLevel";

        /// <summary>
        /// Formats to "CREATE INDEX IF NOT EXISTS idx_MAP_tiles2 ON
        /// MAP(MAP_Map_Id,MAP_Latitude_Top_Outer,MAP_Latitude_Bottom_Outer,MAP_Longitude_Left_Outer,MAP_Longitude_Right_Outer);",
        /// covering the id range and the outer bounds that the viewport filters compare.
        /// </summary>
        private static readonly string CREATE_INDEX_TILE_MAPPER = string.Format(
            "CREATE INDEX IF NOT EXISTS idx_{0}_tiles2 ON {0}({1},{2},{3},{4},{5});",
            "MAP",
            "MAP_Map_Id",
            "MAP_Latitude_Top_Outer",
            "MAP_Latitude_Bottom_Outer",
            "MAP_Longitude_Left_Outer",
            "MAP_Longitude_Right_Outer");

        private static readonly string SELECT_ALL = string.Format(
            "SELECT {0},{1},{2},{3},{4},{5} FROM {6}",
            MAP_MAP_ID,
            MAP_FILE_PATH,
            MAP_LATITUDE_TOP,
            MAP_LATITUDE_BOTTOM,
            MAP_LONGITUDE_LEFT,
            MAP_LONGITUDE_RIGHT,
            MGM_MAP_ID,
            MGM_GROUP_ID,
            TABLE_MAP);

        /// <summary>
        /// Formats to "SELECT
        /// MAP_MAP_ID,MAP_FILE_PATH,MAP_LATITUDE_TOP,MAP_LATITUDE_BOTTOM,MAP_LONGITUDE_LEFT,MAP_LONGITUDE_RIGHT,
        /// MGM_MPG_GROUP_ID FROM MAP INNER JOIN MAP_GROUP_MAP ON MAP_MAP_ID = MGM_MAP_ID";
        /// placeholder {7} is used only in the ON clause.
        /// </summary>
        private static readonly string SELECT_ALL_AND_GROUP = string.Format(
            "SELECT {0},{1},{2},{3},{4},{5}, {6} FROM {8} INNER JOIN {9} ON {0} = {7}",
            MAP_MAP_ID,
            MAP_FILE_PATH,
            MAP_LATITUDE_TOP,
            MAP_LATITUDE_BOTTOM,
            MAP_LONGITUDE_LEFT,
            MAP_LONGITUDE_RIGHT,
            MGM_GROUP_ID,
            MGM_MAP_ID,
            TABLE_MAP,
            TABLE_MAP_GROUP_MAP);

        private static readonly string SELECT_ALL_BY_PROJECTION_0 = string.Format(
            @"
                                                                SELECT MAP_MAP_ID,MAP_FILE_PATH,MAP_LATITUDE_TOP,MAP_LATITUDE_BOTTOM,MAP_LONGITUDE_LEFT,MAP_LONGITUDE_RIGHT, 0 MGM_MPG_GROUP_ID
                                                                FROM MAP
                                                                INNER JOIN MAP_GROUP_MAP ON MAP_MAP_ID = MGM_MAP_ID AND MGM_MPG_GROUP_ID = 0
                                                                WHERE
                                                                MAP_Latitude_Top_Outer >= {0}
                                                                AND MAP_Latitude_Bottom_Outer <= {1}
                                                                AND MAP_Longitude_Left_Outer <= {2}
                                                                AND MAP_Longitude_Right_Outer >= {3}", // SW North Lat,SW East Lon,NE North Lat, NE West Lon
            PARAM_MINIMUM_LATITUDE_RANGE,
            PARAM_MAXIMUM_LATITUDE_RANGE,
            PARAM_MAXIMUM_LONGITUDE_RANGE,
            PARAM_MINIMUM_LONGITUDE_RANGE);

        /// <summary>
        /// Extends SELECT_ALL_AND_GROUP with the zoom level and projection joins and the same four
        /// bound parameters. Static fields are set in text order, so SELECT_ALL_AND_GROUP must stay
        /// declared above this field; otherwise it would still be null here and {0} would format as
        /// empty text.
        /// </summary>
        private static readonly string SELECT_ALL_BY_PROJECTION = string.Format(
            @"{0}
                                                                INNER JOIN MAP_GROUP ON MGM_MPG_GROUP_ID = MPG_GROUP_ID AND MPG_ZOOM_LEVEL={1}
                                                                    INNER JOIN MAP_SERIES ON MPG_MPS_ID=MPS_ID AND MPS_PRJ_ID = {2}  
                                                                WHERE
                                                                MAP_Latitude_Top_Outer >= {3}
                                                                AND MAP_Latitude_Bottom_Outer <= {4}
                                                                AND MAP_Longitude_Left_Outer <= {5}
                                                                AND MAP_Longitude_Right_Outer >= {6} ORDER BY MGM_MPG_GROUP_ID
                                                                ", // SW North Lat,SW East Lon,NE North Lat, NE West Lon
            SELECT_ALL_AND_GROUP,
            PARAM_ZOOM_LEVEL,
            PARAM_PROJECTION_ID,
            PARAM_MINIMUM_LATITUDE_RANGE,
            PARAM_MAXIMUM_LATITUDE_RANGE,
            PARAM_MAXIMUM_LONGITUDE_RANGE,
            PARAM_MINIMUM_LONGITUDE_RANGE);
        #endregion Constants

        public TileMapper()
        {
        }

        /// <summary>
        /// Doubles each single quote so the value stays inside a quoted SQL literal, for example
        /// O'Hare becomes O''Hare. A null value stays null, and StringBuilder.Append adds nothing
        /// for it, so a null path gives ''.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Returns the new MAP id only when a row was inserted. When a tile with the same path
        /// already exists, it still gets a link to mapTile.GroupId, but the method returns -1.
        /// </summary>
        public int Insert(MapTile mapTile)
        {
            //Default to a bad map tile ID making any quick checks from the UI
            //layers fail with a negative result (sign of none existance)
            int mapId = -1;

            try
            {
                //first check if this tile exists in the Map table
                Queries.LoadGetMapId(_queryBuilder, mapTile);
                // The lookup matches the full path. When no row is found,
                // ExecuteScalar's null converts to 0.
                int id = Convert.ToInt32(DatabaseConnector.ExecuteScalar(DataType.System, _queryBuilder.ToString(), false));

                //if the tile doesnt exist, add it
                if (id < 1)
                {
                    //Get the Next Map_Id from the system
                    int mapTileId = Sequences.GetNextValue(TABLE_MAP);

                    // Builds the insert with the sequence value taken above.
                    Queries.LoadInsert(_queryBuilder, mapTile, mapTileId);

                    // The sequence is advanced only after the insert has run, so a failed insert
                    // throws before SetNextvalue and the same id is offered again next time.
                    DatabaseConnector.ExecuteNonQuery(DataType.System, _queryBuilder.ToString(), true);

                    //Increment the Map Tile Id after the database operation
                    Sequences.SetNextvalue(TABLE_MAP);

                    // id, not mapId, feeds the link insert below, so both the new-tile and the
                    // existing-tile paths link the tile to the group.
                    id = mapTileId;
                    mapId = mapTileId;
                }

                // Runs for new and existing tiles alike; for an existing tile this adds one more
                // group to it.
                Queries.LoadInsertMapGroupMap(_queryBuilder, mapTile.GroupId, id);

                DatabaseConnector.ExecuteNonQuery(DataType.System, _queryBuilder.ToString(), true);
                // Cached group lists would otherwise keep serving the tiles as they were before
                // this insert.
                ClearTileCache();
            }
            finally
            {
                // Clears the shared builder on success and on exception, which the methods that
                // append without clearing first rely on.
                _queryBuilder.Length = 0;
            }

            return mapId;
        }

        public void DeleteUnusedTiles()
        {
            // Leaves the tile cache as it is.
            DatabaseConnector.ExecuteNonQuery(DataType.System, Queries.DELETE_UNUSED_TILES, true);
        }

        //Find a map image path given the map tile ID
        public string GetMapTilePath(int mapTileId)
        {
            // The id is formatted straight into GET_SINGLE_TILE_PATH; only the first row's first
            // column is read.
            using (IDbCommand command = DatabaseConnector.CreateCommand(DataType.System, string.Format(Queries.GET_SINGLE_TILE_PATH, mapTileId), false))
            {
                using (IDataReader reader = command.ExecuteReader())
                {
                    if (reader.Read())
                    {
                        return (string)reader[0];
                    }
                }
            }

            // Reached when the reader returns no row for the id.
            return null;
        }

        /// <summary>
        /// Maps a group id to the bounds of all its tiles. Groups with more than MAX_TILES_TO_CACHE
        /// tiles never get an entry.
        /// </summary>
        private static readonly Dictionary<int, List<MapTileMetaData>> _cachedMapTileMetaData = new Dictionary<int, List<MapTileMetaData>>();
        private const int MAX_GROUPS_TO_CACHE = 256;
        /// <summary>
        /// 10 * 1024 = 10240 tiles per group.
        /// </summary>
        private const int MAX_TILES_TO_CACHE = 10 * 1024;

        /// <summary>
        /// Set only after the min/max id bounds of an uncacheable group are read, and reset to -1
        /// by ClearTileCache. While it equals the requested group, GetMapTiles skips the cache and
        /// bounds lookups.
        /// </summary>
        private static int CURR_GROUP_ID = -1;
        /// <summary>
        /// Lowest and highest MGM_MAP_ID of the group held in CURR_GROUP_ID. They feed the BETWEEN
        /// filter of the SQL path and are not reset by ClearTileCache.
        /// </summary>
        private static int CURR_GROUP_MIN = -1;
        private static int CURR_GROUP_MAX = -1;

        private static void ClearTileCache()
        {
            // Forgetting CURR_GROUP_ID makes the next GetMapTiles call read the group's bounds
            // again.
            _cachedMapTileMetaData.Clear();
            CURR_GROUP_ID = -1;
        }

        /// <summary>
        /// Returns true when the group is cached, already or now, and false when its tile count is
        /// too large to cache; the caller then uses SQL.
        /// </summary>
        private static bool PopulateMapTileMetaDataCache(int mapGroupId)
        {
            // Don't Repopulate
            if (_cachedMapTileMetaData.ContainsKey(mapGroupId))
            {
                return true;
            }
            // The test is >, not >=, so eviction starts only once 257 groups are held. With 257
            // groups, one is removed and one added, which keeps the count at 257.
            if (_cachedMapTileMetaData.Keys.Count > MAX_GROUPS_TO_CACHE)
            {
                var containerToRemove = -1;
                // Takes the first positive key the dictionary enumerates; group 0 and negative ids
                // are never evicted here.
                foreach (var key in _cachedMapTileMetaData.Keys)
                {
                    // Simply remove the first key found
                    if (key > 0)
                    {
                        containerToRemove = key;
                        break;
                    }
                }

                if (containerToRemove > 0)
                {
                    _cachedMapTileMetaData.Remove(containerToRemove);
                }
            }

            var optimizedMetaData = new List<MapTileMetaData>(128);
            // All tiles of the group with their inner and outer bounds; the group id is an int, so
            // it can be concatenated safely.
            using (var command = DatabaseConnector.CreateCommand(DataType.System, "select MAP_Longitude_Left, MAP_Longitude_Right, MAP_Latitude_Top, MAP_Latitude_Bottom, MAP_File_Path, MAP_Map_Id, MAP_Longitude_Left_Outer, MAP_Longitude_Right_Outer, MAP_Latitude_Top_Outer, MAP_Latitude_Bottom_Outer\r\n                from\tMAP\r\n                join    MAP_GROUP_MAP on MAP.MAP_Map_Id = MAP_GROUP_MAP.MGM_Map_Id\r\n                where   MGM_MPG_GROUP_ID = " + mapGroupId.ToString(), false))
            {
                using (IDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // Each value is unboxed, so the provider must return the id as long and
                        // every coordinate as decimal; a different boxed type throws
                        // InvalidCastException. The decimals are narrowed to float.
                        optimizedMetaData.Add(
                            new MapTileMetaData((int)(long)reader["MAP_Map_Id"],
                                                 (string)reader["MAP_File_Path"],
                                                 (float)(decimal)reader["MAP_Longitude_Left"],
                                                 (float)(decimal)reader["MAP_Longitude_Right"],
                                                 (float)(decimal)reader["MAP_Latitude_Top"],
                                                 (float)(decimal)reader["MAP_Latitude_Bottom"],
                                                 (float)(decimal)reader["MAP_Longitude_Left_Outer"],
                                                 (float)(decimal)reader["MAP_Longitude_Right_Outer"],
                                                 (float)(decimal)reader["MAP_Latitude_Top_Outer"],
                                                 (float)(decimal)reader["MAP_Latitude_Bottom_Outer"]));
                    }
                }
            }
            // The list is dropped only after it is fully read; for example, a group of 10241 tiles
            // is read and then discarded, and false is returned.
            if (optimizedMetaData.Count > MAX_TILES_TO_CACHE)
            {
                return false;
            }
            _cachedMapTileMetaData.Add(mapGroupId, optimizedMetaData);
            return true;
        }

        /// <summary>
        /// returns a list of map tiles that are visible or partially visible in the current extents 
        /// </summary>
        public MapTileList GetMapTiles(int mapGroupId, Region currentExtent)
        {
            // When the group is the remembered large group, both lookups below are skipped and its
            // stored id bounds are used.
            if (CURR_GROUP_ID != mapGroupId)
            {
                // A false result means the group is too large to cache; its id range is then read
                // so the SQL below scans fewer ids.
                if (!PopulateMapTileMetaDataCache(mapGroupId))
                {
                    try
                    {
                        // Aggregates return a single row, and the two ints become the BETWEEN
                        // limits of the query below.
                        using (
                            var command =
                                DatabaseConnector.CreateCommand(
                                    DataType.System,
                                    "SELECT MIN(MGM_MAP_ID), MAX(MGM_MAP_ID) FROM MAP_GROUP_MAP WHERE MGM_MPG_GROUP_ID = " +
                                    mapGroupId.ToString(),
                                    false))
                        {
                            using (IDataReader reader = command.ExecuteReader())
                            {
                                if (reader.Read())
                                {
                                    CURR_GROUP_MIN = reader.GetInt32(0);
                                    CURR_GROUP_MAX = reader.GetInt32(1);
                                }
                                else
                                {
                                    throw new InvalidOperationException("No Tiles Found");
                                }
                            }
                        }
                        // Reached only if both bounds were read without an exception.
                        CURR_GROUP_ID = mapGroupId; // No errors? then cache this, otherwise don't cache
                    }
                    catch (Exception ex)
                    {
                        // On failure, CURR_GROUP_ID and the MIN and MAX fields keep their old
                        // values, so the query below still uses the last bounds that were read.
                        Logger.LogError("Failed to get map group bounds.", ex);
                    }
                }
            }

            // Remember outer coordinates have the northern lat and western lon values which makes the bound larger than inner
            var queryString = "SELECT MAP_Map_Id, MAP_File_Path, MAP_Latitude_Top, MAP_Longitude_Left, MAP_Latitude_Bottom, MAP_Longitude_Right FROM MAP WHERE MAP_Map_Id BETWEEN " +
                                               CURR_GROUP_MIN
                                               + " AND " +
                                               CURR_GROUP_MAX + " AND MAP_Map_Id IN (SELECT MGM_MAP_ID FROM MAP_GROUP_MAP WHERE MGM_MPG_GROUP_ID = @groupId)"
                                               + " AND MAP_Latitude_Top_Outer >= " + currentExtent.BottomSouthEast.Latitude.ToString(CultureInfo.InvariantCulture) +
                                               " AND MAP_Latitude_Bottom_Outer <= " + currentExtent.TopNorthWest.Latitude.ToString(CultureInfo.InvariantCulture) +
                                               " AND MAP_Longitude_Left_Outer <= " + currentExtent.BottomSouthEast.Longitude.ToString(CultureInfo.InvariantCulture) +
                                               " AND MAP_Longitude_Right_Outer >= " + currentExtent.TopNorthWest.Longitude.ToString(CultureInfo.InvariantCulture);
            var mapTiles = new MapTileList();
            // The view's corners: TopNorthWest gives north and west, BottomSouthEast gives south
            // and east. These four values feed the cached-path filter.
            double northLat = currentExtent.TopNorthWest.Latitude;
            double southLat = currentExtent.BottomSouthEast.Latitude;
            double westLon = currentExtent.TopNorthWest.Longitude;
            double eastLon = currentExtent.BottomSouthEast.Longitude;

            // A group that PopulateMapTileMetaDataCache could not cache is served from SQL. The
            // concatenated query selects Top, Left, Bottom, Right in the same order that
            // GetDouble(2..5) reads them below.
            if (!_cachedMapTileMetaData.ContainsKey(mapGroupId))
            {
                try
                {
                    using (var command = DatabaseConnector.CreateCommand(DataType.System, queryString, false))
                    {
                        // The group id is bound as a parameter; the coordinates were formatted
                        // into the text with the invariant culture, so the decimal point is always
                        // a period.
                        command.AddParameter("@groupId", mapGroupId);
                        using (var reader = command.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                // A row that fails to convert is logged and skipped, and reading
                                // continues with the next row.
                                try
                                {
                                    // The first Location is the top-left corner (top latitude,
                                    // left longitude) and the second is the bottom-right corner.
                                    var mapTile = new MapTile(
                                        reader.GetInt32(0),
                                        (string)reader[1],
                                        new Location(reader.GetDouble(2), reader.GetDouble(3), 0f),
                                        new Location(reader.GetDouble(4), reader.GetDouble(5), 0f));
                                    mapTiles.Add(mapTile);
                                }
                                catch (Exception ex)
                                {
                                    Garvelin.Common.Logging.Instance.LogError("Parse failed reading the data in...", ex);
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A failed query is logged, and the tiles read before the failure are still
                    // returned.
                    Garvelin.Common.Logging.Instance.LogError("Query Execution failed reading the data in...", ex);
                }
            }
            else
            {
                // Example: a view north 50, south 40, west -10, east 0 and a tile whose outer box
                // is 45 top, 35 bottom, -5 left, 5 right. Since 45 >= 40, 35 <= 50, -5 <= 0 and 5
                // >= -10, the tile is included.
                var mapTileMetaData = _cachedMapTileMetaData[mapGroupId];
                for (int i = 0; i < mapTileMetaData.Count; i++)
                {
                    var metaData = mapTileMetaData[i];

                    // The cached path makes the same overlap test as the SQL path: the tile's outer
                    // top must be at or above the view's bottom, and its outer bottom must be at or
                    // below the view's top. Likewise, the outer left must be at or left of the view's
                    // right, and the outer right must be at or right of the view's left.
                    if (metaData.LatTopOuter >= southLat && metaData.LatBottomOuter <= northLat && metaData.LonLeftOuter <= eastLon && metaData.LonRightOuter >= westLon)
                    {
                        // The tile is built from the inner cached bounds, although the outer
                        // bounds decide whether it is included.
                        var mapTile = new MapTile(
                                       metaData.MapTileId,
                                       metaData.FilePath,
                                       new Location(metaData.LatTop, metaData.LonLeft, 0f),
                                       new Location(metaData.LatBottom, metaData.LonRight, 0f));
                        mapTiles.Add(mapTile);
                    }
                }
            }
            return mapTiles;
        }

        /// <summary>
        /// determines if a path exists in the database in the Map File Path
        /// </summary>
        /// <param name="path">Full path to the map tile excluding extension or other designators (_day)</param>
        public bool DoesMapTileExist(int mapGroupId, string path)
        {
            // Stays false when no row matches or the query fails.
            bool doesExist = false;

            try
            {
                // Appends without clearing first, so this relies on the builder being empty on
                // entry; the finally blocks of the other users keep it that way.
                _queryBuilder.Append("SELECT * FROM ");
                _queryBuilder.Append(TABLE_NAME);
                _queryBuilder.Append(" JOIN MAP_GROUP_MAP ON MGM_MAP_ID = MAP_MAP_ID WHERE ");
                _queryBuilder.Append(MGM_GROUP_ID);
                _queryBuilder.Append(" = ");
                _queryBuilder.Append(mapGroupId.ToString());
                _queryBuilder.Append(" AND ");
                _queryBuilder.Append(Columns.FILE_PATH);
                _queryBuilder.Append(" = '");
                // Exact, quote-escaped match on the file path within the given group.
                _queryBuilder.Append(EscapeSql(path));
                _queryBuilder.Append("'");

                using (IDbCommand command = DatabaseConnector.CreateCommand(DataType.System, _queryBuilder.ToString(), false))
                {
                    using (IDataReader reader = command.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            // One matching row is enough; the columns themselves are not read.
                            doesExist = true;
                        }
                    }
                }
            }
            catch (System.Threading.ThreadAbortException)
            {
                // Rethrown so that thread aborts are not logged as ordinary errors.
                throw;
            }
            catch (Exception ex)
            {
                // Any other failure is logged and reported as a missing tile.
                Logging.Instance.LogError("Exception", ex);
            }
            finally
            {
                _queryBuilder.Length = 0;
            }

            return doesExist;
        }

        public void DeleteMapTiles(IMapGroup mapGroup)
        {
            // Runs both statements of QRY_DELETE_MAP_TILES in one command, with the same @groupId
            // bound for every use.
            using (var command = DatabaseConnector.CreateCommand(DataType.System, Queries.QRY_DELETE_MAP_TILES, true))
            {
                command.AddParameter("@groupId", mapGroup.Id);
                command.ExecuteNonQuery();
            }
            // Cleared after the delete so that cached lists cannot return the removed tiles.
            ClearTileCache();
        }

        public StringDictionary GetMapTileFilePaths(string chartsDirectory)
        {
            StringDictionary dic = new StringDictionary();
            try
            {
                // Selects tiles whose path starts with chartsDirectory; quotes in it are doubled,
                // and the trailing % makes the match a prefix match.
                string query = "SELECT MAP_Map_Id, MAP_File_Path FROM MAP" +
                                                       " WHERE MAP_FILE_PATH like '" + EscapeSql(chartsDirectory) + "%'";

                using (IDbCommand command = DatabaseConnector.CreateCommand(DataType.System, query, false))
                {
                    using (var reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            try
                            {
                                // The outer Read positions the reader on the first row and this
                                // inner loop consumes the rest. If Add throws, the error is logged
                                // and the outer while resumes at the following row, so later rows
                                // are still added.
                                do
                                {
                                    // Keys are the tile ids as text and values are the paths;
                                    // StringDictionary stores keys in lower case.
                                    dic.Add(reader["MAP_Map_Id"].ToString(), reader["MAP_File_Path"].ToString());
                                }
                                while (reader.Read());
                            }
                            catch (Exception ex)
                            {
                                Garvelin.Common.Logging.Instance.LogError("Parse failed reading the data in...", ex);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Garvelin.Common.Logging.Instance.LogError("Query Execution failed reading the data in...", ex);
            }

            return dic;
        }

        public int UpdateMapPath(int tileId, string path)
        {
            // Stays -1 when the update throws; otherwise it becomes the row count the update
            // reports.
            int affectedRecords = -1;

            try
            {
                // Like DoesMapTileExist, this appends to a builder that must already be empty.
                this._queryBuilder.Append("UPDATE MAP SET MAP_File_Path = '");
                this._queryBuilder.Append(EscapeSql(path));
                this._queryBuilder.Append("' WHERE MAP_Map_Id = ");
                this._queryBuilder.Append(tileId.ToString());

                // Returns the provider's count of affected rows, which is 0 when no tile has the
                // id.
                affectedRecords = DatabaseConnector.ExecuteNonQuery(DataType.System, this._queryBuilder.ToString(), true);
                // Cached lists hold file paths, so a changed path would otherwise keep being
                // served from the cache.
                ClearTileCache();
            }
            catch (System.Threading.ThreadAbortException)
            {
                throw;
            }
            catch (System.Exception ex)
            {
                Logging.Instance.LogError("Exception", ex);
            }
            finally
            {
                this._queryBuilder.Length = 0;
            }

            return affectedRecords;
        }

        public static void DeleteUnusedMapTiles(string generalDatabasePath)
        {
            // Each subfolder of the charts directory counts as an installed series; its folder
            // name is compared with MPS_CODE.
            string[] folders = Directory.GetDirectories(SystemSettings.Current.ChartsDirectory);

            StringBuilder activeGroupCodes = new StringBuilder();
            for (int i = 0; i < folders.Length; i++)
            {
                // Each folder name, the code of an installed chart series, goes in as a parameter:
                // @code0, @code1, ...
                activeGroupCodes.Append("@code" + i);

                activeGroupCodes.Append(',');
            }
            // Drops the trailing comma; for three folders the list is "@code0,@code1,@code2".
            if (activeGroupCodes.Length > 0)
            {
                activeGroupCodes.Length--;
            }
            // The links of the groups of every series without a folder go, then the tiles that no
            // group links to any more; tiles of installed series stay.
            string query = string.Format(" DELETE FROM MAP_GROUP_MAP WHERE MGM_MPG_GROUP_ID IN (SELECT MPG_GROUP_ID FROM MAP_GROUP JOIN MAP_SERIES ON MPG_MPS_ID = MPS_ID WHERE MPS_CODE NOT IN ({0}));\r\n                                                        {1}", activeGroupCodes, Queries.DELETE_UNUSED_TILES);

            // Logs the statement with its parameter names; the folder names themselves are not in
            // the logged text.
            Logging.Instance.LogInformation(query);

            GarvelinDataCommand command;
            // With no path the command runs against the system database; otherwise it runs against
            // the database at generalDatabasePath.
            if (generalDatabasePath == null)
            {
                command = DatabaseConnector.CreateCommand(DataType.System, query, true);
            }
            else
            {
                command = DatabaseConnector.CreateCommand(generalDatabasePath, query, true, false);
            }
            using (command)
            {
                for (int i = 0; i < folders.Length; i++)
                {
                    // Binds each parameter to the folder's last path segment in the same index
                    // order as the placeholders, so @codeN matches folders[N].
                    command.AddParameter("@code" + i, Path.GetFileName(folders[i]));
                }
                // Both statements run in this single call: the link delete first, then the
                // orphaned-tile delete that depends on it.
                command.ExecuteNonQuery();
            }
            // Static like the cache, so it clears the state shared by every TileMapper instance.
            ClearTileCache();
        }
    }
}
