/*
 * Reads and writes airfield rows in the airspace database by building SQL text in the nested
 * Queries class and running it through DatabaseConnector. Each public method has a Queries method
 * clear and fill _queryBuilder, executes that text, and maps result columns by the ordinal
 * positions in Columns into Airfield, Waypoint, Location or AirfieldImport objects. Because the
 * builder is one shared field, each query must be built and executed before the next one is built,
 * and most methods reset its length afterwards. Save and Delete group the airfield row with its
 * fuel and frequency rows in a transaction, and the AIRFIELD_MAP table pairing airfields with map
 * tiles is rebuilt with one set-based insert.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Text;
using System.Threading;

using PRITEDEX.Freedom.Connection;
using PRITEDEX.Freedom.DataAccess.Airfields;
using PRITEDEX.Freedom.DataAccess.Mappers;
using PRITEDEX.Freedom.Domain;
using Garvelin.Common;
using Garvelin.Components.Common;

namespace PRITEDEX.Freedom.DataAccess;

/// <summary>
/// Calls on one instance share _queryBuilder, so two queries interleaved on the same instance would
/// overwrite each other's text.
/// </summary>
public class AirfieldMapper : MapperBase
{
    #region Child classes

    private sealed class Tables
    {
        public const string TBL_AIRFIELD = "AIRFIELD";
    }

    /// <summary>
    /// Zero-based reader ordinals in the column order of Queries.SELECT_ALL. SELECT_MAIN supplies
    /// only positions 0 to 4 and SELECT_EXTENDED 0 to 6, so a reader over those queries may only be
    /// read up to those positions; reordering any SELECT list means updating these values.
    /// </summary>
    private sealed class Columns
    {
        public const int ARF_ID = 0;
        public const int ARF_NAME = 1;
        public const int ARF_LATITUDE = 2;
        public const int ARF_LONGITUDE = 3;
        public const int ARF_ALTITUDE = 4;
        public const int ARF_CHART_FILE = 5;
        public const int ARF_AIRPORT_CODE = 6;
        public const int ARF_NEAR_CITY = 7;
        public const int ARF_ICAO_CODE = 8;
        public const int ARF_PMI_ID = 9;
        public const int ARF_MAGNETIC_VAR = 10;
        public const int ARF_PATTERN_ALT = 11;
        public const int ARF_SMALL = 12;
    }

    private sealed class Queries
    {
        /// <summary>
        /// Has no WHERE clause, so every airfield-to-map pair is removed.
        /// </summary>
        public const string QRY_DELETE_AIRFIELD_MAP_REL = "DELETE FROM AIRFIELD_MAP";

        /// <summary>
        /// Cross joins AIRFIELD with MAP and inserts each pair for which any of the eight
        /// parenthesised groups holds; SQL binds AND tighter than OR, so each group of four ANDed
        /// terms is one alternative. Every comparison widens by 0.0001 degrees, and the last four
        /// groups test whether the airfield, nudged by that amount in latitude and longitude, lies
        /// within the map's outer latitude and longitude bounds.
        /// </summary>
        public const string QRY_CREATE_AIRFIELD_MAP_REL =
            "INSERT INTO AIRFIELD_MAP (AFMP_ARF_ID, AFMP_MAP_ID) " +
            "SELECT AIRFIELD.ARF_ID, MAP.MAP_Map_Id FROM AIRFIELD, MAP " +
            "WHERE (MAP.MAP_Latitude_Top <= AIRFIELD.ARF_Latitude + 0.0001) " +
            "AND (MAP.MAP_Latitude_Top_Outer >= AIRFIELD.ARF_Latitude - 0.0001) " +
            "AND (MAP.MAP_Longitude_Left_Outer <= AIRFIELD.ARF_Longitude + 0.0001) " +
            "AND (MAP.MAP_Longitude_Left_Outer >= AIRFIELD.ARF_Longitude - 0.0001) OR " +
            "(MAP.MAP_Latitude_Top_Outer <= AIRFIELD.ARF_Latitude + 0.0001) " +
            "AND (MAP.MAP_Latitude_Top_Outer >= AIRFIELD.ARF_Latitude - 0.0001) " +
            "AND (MAP.MAP_Longitude_Right_Outer <= AIRFIELD.ARF_Longitude + 0.0001) " +
            "AND (MAP.MAP_Longitude_Right_Outer >= AIRFIELD.ARF_Longitude - 0.0001) OR " +
            "(MAP.MAP_Longitude_Left_Outer <= AIRFIELD.ARF_Longitude + 0.0001) " +
            "AND (MAP.MAP_Longitude_Left_Outer >= AIRFIELD.ARF_Longitude - 0.0001) " +
            "AND (MAP.MAP_Latitude_Bottom_Outer <= AIRFIELD.ARF_Latitude + 0.0001) " +
            "AND (MAP.MAP_Latitude_Bottom_Outer >= AIRFIELD.ARF_Latitude - 0.0001) OR " +
            "(MAP.MAP_Longitude_Right_Outer <= AIRFIELD.ARF_Longitude + 0.0001) " +
            "AND (MAP.MAP_Longitude_Right_Outer >= AIRFIELD.ARF_Longitude - 0.0001) " +
            "AND (MAP.MAP_Latitude_Bottom_Outer <= AIRFIELD.ARF_Latitude + 0.0001) " +
            "AND (MAP.MAP_Latitude_Bottom_Outer >= AIRFIELD.ARF_Latitude - 0.0001) OR " +
            "(AIRFIELD.ARF_Latitude + 0.0001 <= MAP.MAP_Latitude_Top_Outer) " +
            "AND (AIRFIELD.ARF_Latitude + 0.0001 >= MAP.MAP_Latitude_Bottom_Outer) " +
            "AND (AIRFIELD.ARF_Longitude + 0.0001 <= MAP.MAP_Longitude_Right_Outer) " +
            "AND (AIRFIELD.ARF_Longitude + 0.0001 >= MAP.MAP_Longitude_Left_Outer) OR " +
            "(AIRFIELD.ARF_Latitude + 0.0001 <= MAP.MAP_Latitude_Top_Outer) " +
            "AND (AIRFIELD.ARF_Latitude + 0.0001 >= MAP.MAP_Latitude_Bottom_Outer) " +
            "AND (AIRFIELD.ARF_Longitude - 0.0001 <= MAP.MAP_Longitude_Right_Outer) " +
            "AND (AIRFIELD.ARF_Longitude - 0.0001 >= MAP.MAP_Longitude_Left_Outer) OR " +
            "(AIRFIELD.ARF_Longitude + 0.0001 <= MAP.MAP_Longitude_Right_Outer) " +
            "AND (AIRFIELD.ARF_Longitude + 0.0001 >= MAP.MAP_Longitude_Left_Outer) " +
            "AND (AIRFIELD.ARF_Latitude - 0.0001 <= MAP.MAP_Latitude_Top_Outer) " +
            "AND (AIRFIELD.ARF_Latitude - 0.0001 >= MAP.MAP_Latitude_Bottom_Outer) OR " +
            "(AIRFIELD.ARF_Longitude - 0.0001 <= MAP.MAP_Longitude_Right_Outer) " +
            "AND (AIRFIELD.ARF_Longitude - 0.0001 >= MAP.MAP_Longitude_Left_Outer) " +
            "AND (AIRFIELD.ARF_Latitude - 0.0001 <= MAP.MAP_Latitude_Top_Outer) " +
            "AND (AIRFIELD.ARF_Latitude - 0.0001 >= MAP.MAP_Latitude_Bottom_Outer)";

        /// <summary>
        /// Five columns, enough to place an airfield; the trailing space lets FROM be appended
        /// directly.
        /// </summary>
        private const string SELECT_MAIN =
            "SELECT ARF_ID, ARF_NAME, ARF_LATITUDE, ARF_LONGITUDE, ARF_ALTITUDE ";

        /// <summary>
        /// Adds chart file and airport code at ordinals 5 and 6, the widest set read by
        /// GetAirfield(IDataReader).
        /// </summary>
        private const string SELECT_EXTENDED =
            "SELECT ARF_ID, ARF_NAME, ARF_LATITUDE, ARF_LONGITUDE, ARF_ALTITUDE " +
            ", ARF_CHART_FILE, ARF_AIRPORT_CODE ";

        /// <summary>
        /// Full thirteen-column list; the database column is ARF_NEARCITY, which Columns reads at
        /// ordinal 7.
        /// </summary>
        private const string SELECT_ALL =
            "SELECT ARF_ID, ARF_NAME, ARF_LATITUDE, ARF_LONGITUDE, ARF_ALTITUDE " +
            ", ARF_CHART_FILE, ARF_AIRPORT_CODE " +
            ", ARF_NEARCITY, ARF_ICAO_CODE, ARF_PMI_ID, ARF_MAGNETIC_VAR, ARF_PATTERN_ALT, ARF_SMALL ";

        private const string AIRFIELD_COUNTRY_DISPLAY_OPTION = "AFC";

        /// <summary>
        /// Builds a prefix match: the escaped text followed by %, so "Hea" becomes LIKE 'Hea%' and
        /// matches every name starting with those letters, sorted by name.
        /// </summary>
        public static void LoadSearchAirfieldByName(StringBuilder builder, string name)
        {
            builder.Length = 0;
            builder.Append($"{SELECT_ALL} FROM AIRFIELD ");
            builder.Append($"WHERE AIRFIELD.ARF_NAME like '{EscapeString(name)}%'");
            builder.Append(" ORDER BY AIRFIELD.ARF_NAME ASC");
        }

        /// <summary>
        /// Same prefix match, applied to ARF_AIRPORT_CODE; the parameter carries the search text,
        /// not a name.
        /// </summary>
        public static void LoadSearchAirfieldByCode(StringBuilder builder, string name)
        {
            builder.Length = 0;
            builder.Append($"{SELECT_ALL} FROM AIRFIELD ");
            builder.Append($"WHERE AIRFIELD.ARF_AIRPORT_CODE like '{EscapeString(name)}%'");
            builder.Append(" ORDER BY AIRFIELD.ARF_AIRPORT_CODE ASC");
        }

        /// <summary>
        /// No WHERE and no row limit; LoadAirfields decides how many rows are read.
        /// </summary>
        public static void LoadALLAirfield(StringBuilder builder)
        {
            builder.Length = 0;
            builder.Append($"{SELECT_ALL} FROM AIRFIELD ");
            builder.Append(" ORDER BY AIRFIELD.ARF_AIRPORT_CODE ASC");
        }

        /// <summary>
        /// Returns only airfields whose ARF_CTY_ID appears as a DISPLAY_OPTIONS value of type 'AFC'
        /// and that are paired with one of the given tiles in AIRFIELD_MAP.
        /// </summary>
        public static void LoadAirfieldLocations(StringBuilder builder, MapTileList maps)
        {
            builder.Length = 0;
            builder.Append(SELECT_MAIN);
            builder.Append("FROM AIRFIELD ");
            builder.Append("INNER JOIN DISPLAY_OPTIONS ON ARF_CTY_ID = DSO_OPTION_VALUE AND DSO_OPTION_TYPE = 'AFC' ");
            builder.Append("INNER JOIN AIRFIELD_MAP ON AFMP_ARF_ID = ARF_ID ");
            builder.Append("AND AFMP_MAP_ID IN (");

            int count = maps.Count;

            // Map ids are joined with " ,", so tiles 3 and 7 give "IN (3 ,7)"; an empty list would
            // leave "IN ()", which is why GetAirfieldLocations checks the count first.
            for (int i = 0; i < count; i++)
            {
                if (i > 0)
                {
                    builder.Append(" ,");
                }

                builder.Append(maps[i].Id);
            }

            builder.Append(")");
        }

        /// <summary>
        /// Orders every airfield by straight-line distance in degrees, the square root of the
        /// squared latitude and longitude differences, and keeps the first 10. For 51.5, -0.1 the
        /// expression reads (ARF_LATITUDE - 51.5) * (ARF_LATITUDE - 51.5) + (ARF_LONGITUDE - -0.1)
        /// * (ARF_LONGITUDE - -0.1). Expr1 lands at ordinal 7 and is not read by
        /// GetAirfield(IDataReader).
        /// </summary>
        public static void GetClosestAirport(StringBuilder builder, double latitude, double longitude)
        {
            builder.Length = 0;
            builder.Append($"{SELECT_EXTENDED}");

            builder.Append(", SQRT(( ARF_LATITUDE - ");
            // Invariant culture keeps '.' as the decimal separator whatever the thread culture, so
            // the SQL number parses.
            builder.Append(latitude.ToString(CultureInfo.InvariantCulture));
            builder.Append(") * (ARF_LATITUDE - ");
            builder.Append(latitude.ToString(CultureInfo.InvariantCulture));
            builder.Append(") + (ARF_LONGITUDE - ");
            builder.Append(longitude.ToString(CultureInfo.InvariantCulture));
            builder.Append(") * (ARF_LONGITUDE - ");
            builder.Append(longitude.ToString(CultureInfo.InvariantCulture));

            builder.Append(")) AS Expr1 FROM AIRFIELD ORDER BY Expr1 LIMIT 10 ");
        }

        /// <summary>
        /// Box of 0.25 degrees either side in latitude and 0.5 in longitude; for 50, 8 that is
        /// latitude 49.75 to 50.25 and longitude 7.5 to 8.5, bounds inclusive.
        /// </summary>
        public static void GetAirfieldNear(StringBuilder builder, double latitude, double longitude)
        {
            builder.Length = 0;
            builder.Append(SELECT_EXTENDED);
            builder.Append(" FROM AIRFIELD WHERE ARF_LATITUDE <=");
            builder.Append((latitude + 0.25).ToString(CultureInfo.InvariantCulture));
            builder.Append(" AND ARF_LATITUDE >= ");
            builder.Append((latitude - 0.25).ToString(CultureInfo.InvariantCulture));
            builder.Append(" AND ARF_LONGITUDE >= ");
            builder.Append((longitude - 0.5).ToString(CultureInfo.InvariantCulture));
            builder.Append(" AND ARF_LONGITUDE <= ");
            builder.Append((longitude + 0.5).ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// The integer id is appended unquoted, giving e.g. "WHERE ARF_ID =42".
        /// </summary>
        public static void GetAirfieldDataQuery(StringBuilder builder, int airfieldId)
        {
            builder.Length = 0;
            builder.Append(SELECT_ALL);
            builder.Append("FROM AIRFIELD ");
            builder.Append("WHERE ARF_ID =");
            builder.Append(airfieldId);
        }

        /// <summary>
        /// Bounds are inclusive and parameters run max latitude, min latitude, max longitude, min
        /// longitude.
        /// </summary>
        public static void GetAirfieldAt(StringBuilder builder,
            double maxLatitude, double minLatitude, double maxLongitude,
            double minLongitude)
        {
            builder.Length = 0;
            builder.Append(SELECT_ALL);
            builder.Append(" FROM AIRFIELD ");

            builder.Append("WHERE ARF_LATITUDE <=");
            builder.Append(maxLatitude.ToString(CultureInfo.InvariantCulture));
            builder.Append(" AND ARF_LATITUDE >= ");
            builder.Append(minLatitude.ToString(CultureInfo.InvariantCulture));
            builder.Append(" AND ARF_LONGITUDE >= ");
            builder.Append(minLongitude.ToString(CultureInfo.InvariantCulture));
            builder.Append(" AND ARF_LONGITUDE <= ");
            builder.Append(maxLongitude.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Values follow the INSERT column list, which differs from SELECT_ALL order. Text fields
        /// go through EscapeString inside single quotes, numbers use invariant culture, altitude is
        /// stored in metres, pattern height in feet, and IsSmall as 0 or 1.
        /// </summary>
        public static void LoadInsertAirfield(StringBuilder builder, Airfield airfield)
        {
            builder.Length = 0;
            builder.Append("INSERT INTO AIRFIELD (ARF_ID, ARF_NAME, ARF_CHART_FILE, ARF_AIRPORT_CODE, " +
                           "ARF_NEARCITY, ARF_LATITUDE, ARF_LONGITUDE, ARF_ALTITUDE, ARF_ICAO_CODE, " +
                           "ARF_PMI_ID, ARF_MAGNETIC_VAR, ARF_PATTERN_ALT, ARF_SMALL) VALUES (");
            builder.Append(airfield.Id);
            builder.Append(", '");
            builder.Append(EscapeString(airfield.Name));
            builder.Append("', '");
            builder.Append(EscapeString(airfield.ChartFile));
            builder.Append("', '");
            builder.Append(EscapeString(airfield.Code));
            builder.Append("', '");
            builder.Append(EscapeString(airfield.NearCity));
            builder.Append("', ");
            builder.Append(airfield.Location.Latitude.ToString(CultureInfo.InvariantCulture));
            builder.Append(", ");
            builder.Append(airfield.Location.Longitude.ToString(CultureInfo.InvariantCulture));
            builder.Append(", ");
            builder.Append(airfield.Location.AltitudeMetres.ToString(CultureInfo.InvariantCulture));
            builder.Append(", '");
            builder.Append(EscapeString(airfield.LocationICAO));
            builder.Append("', '");
            // PMI is written as its ToString text inside quotes, and GetAirfield later reads it
            // back with Convert.ToChar.
            builder.Append(EscapeString(airfield.PMI.ToString()));
            builder.Append("', ");
            builder.Append(airfield.MagneticVariation.ToString(CultureInfo.InvariantCulture));
            builder.Append(", ");
            builder.Append(airfield.TrafficPatternHeight.Feet.ToString(CultureInfo.InvariantCulture));
            builder.Append(", ");
            builder.Append(Convert.ToInt32(airfield.IsSmall));
            builder.Append(")");
        }

        /// <summary>
        /// Writes every column except the key, matched by ARF_ID; an update that finds no row
        /// affects zero rows, which Save uses to decide on an insert.
        /// </summary>
        public static void LoadUpdateAirfield(StringBuilder builder, Airfield airfield)
        {
            builder.Length = 0;
            builder.Append("UPDATE AIRFIELD SET ");
            builder.Append("ARF_NAME = '");
            builder.Append(EscapeString(airfield.Name));
            builder.Append("', ");
            builder.Append("ARF_CHART_FILE = '");
            builder.Append(EscapeString(airfield.ChartFile));
            builder.Append("', ");
            builder.Append("ARF_AIRPORT_CODE = '");
            builder.Append(EscapeString(airfield.Code));
            builder.Append("', ");
            builder.Append("ARF_NEARCITY = '");
            builder.Append(EscapeString(airfield.NearCity));
            builder.Append("', ");
            builder.Append("ARF_LATITUDE = ");
            builder.Append(airfield.Location.Latitude.ToString(CultureInfo.InvariantCulture));
            builder.Append(", ");
            builder.Append("ARF_LONGITUDE = ");
            builder.Append(airfield.Location.Longitude.ToString(CultureInfo.InvariantCulture));
            builder.Append(", ");
            builder.Append("ARF_ALTITUDE = ");
            builder.Append(airfield.Location.AltitudeMetres.ToString(CultureInfo.InvariantCulture));
            builder.Append(", ");
            builder.Append("ARF_ICAO_CODE = '");
            builder.Append(EscapeString(airfield.LocationICAO));
            builder.Append("', ");
            builder.Append("ARF_PMI_ID = '");
            builder.Append(EscapeString(airfield.PMI.ToString()));
            builder.Append("', ");
            builder.Append("ARF_MAGNETIC_VAR = ");
            builder.Append(airfield.MagneticVariation.ToString(CultureInfo.InvariantCulture));
            builder.Append(", ");
            builder.Append("ARF_PATTERN_ALT =  ");
            builder.Append(airfield.TrafficPatternHeight.Feet.ToString(CultureInfo.InvariantCulture));
            builder.Append(", ");
            builder.Append("ARF_SMALL = ");
            builder.Append(Convert.ToInt32(airfield.IsSmall));
            builder.Append(" ");
            builder.Append("WHERE ARF_ID = ");
            builder.Append(airfield.Id);
        }

        /// <summary>
        /// Exact, not prefix, name match returning only the id.
        /// </summary>
        public static void LoadGetAirfieldID(StringBuilder builder, string name)
        {
            builder.Length = 0;
            builder.Append("SELECT ARF_ID FROM AIRFIELD WHERE ARF_NAME = '");
            builder.Append(EscapeString(name));
            builder.Append("'");
        }

        /// <summary>
        /// Removes only the AIRFIELD row; dependent fuel, frequency and runway rows are removed by
        /// Delete through the other mappers.
        /// </summary>
        public static void LoadDeleteAirfield(StringBuilder builder, int airfieldId)
        {
            builder.Length = 0;
            builder.Append("DELETE FROM AIRFIELD WHERE ARF_ID = ");
            builder.Append(airfieldId);
        }
    }

    #endregion Child classes

    public AirfieldMapper()
    {
    }

    /// <summary>
    /// int.MaxValue removes the read limit so every row is loaded.
    /// </summary>
    public WaypointCollection GetAllAirfields()
    {
        var res = new WaypointCollection();
        Queries.LoadALLAirfield(_queryBuilder);
        LoadAirfields(res, int.MaxValue);
        return res;
    }

    /// <summary>
    /// Fills up to maxReads results, name prefix matches first and airport code matches afterwards
    /// with whatever room is left.
    /// </summary>
    public WaypointCollection Search(string name, int maxReads)
    {
        var res = new WaypointCollection();
        Queries.LoadSearchAirfieldByName(_queryBuilder, name);
        LoadAirfields(res, maxReads);
        var start = res.Count;
        // Example: maxReads 10 and 4 name matches give start 4 and reads 6, so up to six code
        // matches land at indices 4 to 9.
        var reads = maxReads - res.Count;

        // When the name search already filled the quota, the code search is never run.
        if (reads > 0)
        {
            Queries.LoadSearchAirfieldByCode(_queryBuilder, name);
            LoadAirfields(res, reads);

            // Only entries added by the code search, from index start onward, are flagged as not
            // matching the primary field.
            for (var index = res.Count - 1; index >= start; index--)
            {
                res[index].SearchMatchedPrimaryField = false;
            }
        }

        return res;
    }

    /// <summary>
    /// Returns only the positions of airfields on the given map tiles, built through Waypoint and
    /// then discarded except for Location.
    /// </summary>
    public List<Location> GetAirfieldLocations(MapTileList maps)
    {
        var res = new List<Location>();

        // An empty tile list returns an empty result without touching the database.
        if (maps.Count > 0)
        {
            Queries.LoadAirfieldLocations(_queryBuilder, maps);

            using (var cmd = DatabaseConnector.CreateCommand(DataType.Airspace_Data, _queryBuilder.ToString(), false))
            using (var reader = cmd.ExecuteReader())
            {
                while (reader.Read())
                {
                    try
                    {
                        // -1 and WaypointType.Standard are fixed arguments; only the five
                        // SELECT_MAIN columns come from the row.
                        var location = new Waypoint(Convert.ToInt32(reader[Columns.ARF_ID]), Convert.ToString(reader[Columns.ARF_NAME]),
                            Convert.ToDouble(reader[Columns.ARF_LATITUDE]), Convert.ToDouble(reader[Columns.ARF_LONGITUDE]), Convert.ToInt32(reader[Columns.ARF_ALTITUDE]),
                            -1, WaypointType.Standard).Location;

                        res.Add(location);
                    }
                    catch (ThreadAbortException)
                    {
                        // Passed on unchanged instead of being logged as a row error.
                        throw;
                    }
                    catch (Exception ex)
                    {
                        // A row that fails to convert is logged and skipped, and the loop carries
                        // on with the next row.
                        Logging.Instance.LogError("Exception", ex);
                    }
                }
            }

            // Cleared here only on the non-empty path; the next Queries method clears it anyway
            // before building.
            _queryBuilder.Length = 0;
        }

        return res;
    }

    /// <summary>
    /// Return the closest Airfield based on a location
    /// </summary>
    /// <param name="location">location</param>
    [NotNull]
    public IList<Airfield> GetClosestAirfields(Location location)
    {
        // Tries the local box first, since it returns every airfield in range rather than a fixed
        // count.
        Queries.GetAirfieldNear(_queryBuilder, location.Latitude, location.Longitude);

        var res =
            DatabaseConnector.ExecuteReader<Airfield>(DataType.Airspace_Data, _queryBuilder.ToString(),
                false,
                GetAirfield);

        // Only when nothing lies in the box does it fall back to the distance-ordered query,
        // passing 10 to the reader call.
        if (res.Count == 0)
        {
            Queries.GetClosestAirport(_queryBuilder, location.Latitude, location.Longitude);
            res = DatabaseConnector.ExecuteReader<Airfield>(DataType.Airspace_Data, _queryBuilder.ToString(), false,
                GetAirfield, 10);
        }

        _queryBuilder.Length = 0;
        return res;
    }

    /// <summary>
    /// Maps a SELECT_EXTENDED row. The id is cast with (int), not converted, so the provider must
    /// return it boxed as Int32 or an InvalidCastException follows; the columns this query lacks
    /// are filled with fixed values (-1, -1f, an empty string and '\0').
    /// </summary>
    [NotNull]
    private static Airfield GetAirfield(IDataReader reader)
    {
        return new Airfield(
            (int)reader[Columns.ARF_ID],
            reader.GetString(Columns.ARF_NAME),
            Convert.ToDouble(reader[Columns.ARF_LATITUDE]),
            Convert.ToDouble(reader[Columns.ARF_LONGITUDE]),
            Convert.ToInt32(reader[Columns.ARF_ALTITUDE]),
            Convert.ToString(reader[Columns.ARF_CHART_FILE]),
            -1,
            WaypointType.Airfield,
            Convert.ToString(reader[Columns.ARF_AIRPORT_CODE]),
            -1f,
            string.Empty,
            '\0');
    }

    /// <summary>
    /// return the airfield with the id passed, return null if the airfield doesn't exist
    /// </summary>
    /// <param name="airfieldId"></param>
    /// <returns>the airfield having the airfieldId passed, null if airfield is not found</returns>
    public Airfield GetAirfield(int airfieldId)
    {
        // Stays null when no row matches or when the row fails to convert.
        Airfield airfield = null;
        Queries.GetAirfieldDataQuery(_queryBuilder, airfieldId);

        using (var cmd = DatabaseConnector.CreateCommand(DataType.Airspace_Data, _queryBuilder.ToString(), false))
        using (var reader = cmd.ExecuteReader())
        {
            // Only the first row is read; ARF_ID is expected to be unique.
            if (reader.Read())
            {
                try
                {
                    airfield = DomainFactory.GetAirfield(
                        Convert.ToInt32(reader[Columns.ARF_ID]),
                        Convert.ToString(reader[Columns.ARF_NAME]),
                        Convert.ToDouble(reader[Columns.ARF_LATITUDE]),
                        Convert.ToDouble(reader[Columns.ARF_LONGITUDE]),
                        Convert.ToInt32(reader[Columns.ARF_ALTITUDE]),
                        Convert.ToString(reader[Columns.ARF_CHART_FILE]),
                        -1,
                        Convert.ToString(reader[Columns.ARF_AIRPORT_CODE]),
                        Convert.ToSingle(reader[Columns.ARF_MAGNETIC_VAR]),
                        Convert.ToString(reader[Columns.ARF_NEAR_CITY]),
                        Convert.ToChar(reader[Columns.ARF_PMI_ID]));
                }
                catch (ThreadAbortException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    Logging.Instance.LogError("Exception", ex);
                }
            }
        }

        _queryBuilder.Length = 0;
        return airfield;
    }

    /// <summary>
    /// Imports from the connector's configured airspace data path, opened as protected.
    /// </summary>
    public static List<AirfieldImport> ImportAirfields()
    {
        return ImportAirfields(DatabaseConnector.GetDataSourcePath(DataType.Airspace_Data), true);
    }

    /// <summary>
    /// Opens its own connection to the given file and returns one AirfieldImport per readable
    /// airfield, filling fuel, repair and frequency data with extra queries per row on the same
    /// connection.
    /// </summary>
    public static List<AirfieldImport> ImportAirfields(string databasePath, bool isProtected)
    {
        var airfields = new List<AirfieldImport>();

        try
        {
            using (var aixData =
                   new DatabaseConnector(databasePath, false, isProtected))
            using (var cmd = aixData.CreateCommand("SELECT arf_id, arf_name, arf_airport_code, arf_latitude, " +
                                                   "arf_longitude, arf_altitude, arf_pmi_id, arf_pattern_alt FROM Airfield;"))
            using (var reader = cmd.ExecuteReader())
            {
                while (reader.Read())
                {
                    try
                    {
                        var airfield = new AirfieldImport
                        {
                            Id = Convert.ToInt32(reader["arf_id"]),
                            Name = Convert.ToString(reader["arf_name"]),
                            IcaoCode = (Convert.ToString(reader["arf_airport_code"]) + new string(' ', 8))
                                .Substring(0, 8),
                            Altitude = Convert.ToInt32(reader["arf_altitude"]),
                            Location = new Location(Convert.ToDouble(reader["arf_latitude"]),
                                Convert.ToDouble(reader["arf_longitude"]), 0f),
                            PmiId = Convert.ToChar(reader["arf_pmi_id"]),
                            PatternAltitude = reader["arf_pattern_alt"] == DBNull.Value
                                ? 0
                                : Convert.ToInt32(reader["arf_pattern_alt"])
                        };

                        // Read available fuel
                        var result = aixData.ExecuteScalar($"SELECT SUM(afl_ful_id) FROM Airfield_Fuel WHERE afl_arf_id = {airfield.Id};");

                        // SUM over no rows yields NULL, so an airfield without fuel rows keeps the
                        // default FuelTypes.
                        if (result != DBNull.Value)
                        {
                            // The summed ids are cast to FuelType as a combined value; ids 1 and 4
                            // give 5.
                            airfield.FuelTypes = (FuelType)Convert.ToInt32(result);
                        }

                        // Read requested fuels
                        result = aixData.ExecuteScalar(
                            $"SELECT SUM(afl_ful_id) FROM Airfield_Fuel WHERE afl_prior_request = 1 AND afl_arf_id = {airfield.Id};");

                        // Same summing as above, limited to fuels marked afl_prior_request = 1.
                        if (result != DBNull.Value)
                        {
                            airfield.FuelTypesRequest = (FuelType)Convert.ToInt32(result);
                        }

                        // Read repairs
                        result = aixData.ExecuteScalar(
                            $"SELECT SUM(arp_cat_id) FROM Airfield_Repairs WHERE arp_arf_id = {airfield.Id};");

                        // Repair category ids are summed the same way into one RepairCategory
                        // value.
                        if (result != DBNull.Value)
                        {
                            airfield.RepairCategory = (RepairCategory)Convert.ToInt32(result);
                        }

                        // Read radio frequencies
                        using (var fcmd = aixData.CreateCommand($"SELECT freq_type_id, freq_value, freq_comm_unit_id FROM Frequency WHERE freq_arf_id = {airfield.Id};"))
                        using (var freader = fcmd.ExecuteReader())
                        {
                            while (freader.Read())
                            {
                                airfield.Frequencies.Add(new Frequency(
                                    (FrequencyType)Convert.ToInt32(freader["freq_type_id"]),
                                    Convert.ToDouble(freader["freq_value"]),
                                    (FrequencyCommUnit)Convert.ToInt32(freader["freq_comm_unit_id"])));
                            }
                        }

                        airfields.Add(airfield);
                    }
                    catch (Exception ex)
                    {
                        // A failing airfield is reported on the console and left out of the result
                        // while the import continues.
                        Console.Write("Error importing airfield {0} - {1}", reader["arf_id"], reader["arf_name"]);
                        Console.WriteLine(ex);
                    }
                }
            }
        }
        catch (Exception ex)
        {
            // A failure opening or reading the database is reported and whatever was collected so
            // far is returned.
            Console.WriteLine(ex);
        }

        return airfields;
    }

    /// <summary>
    /// Bounds come from the region's north-west and south-east corners.
    /// </summary>
    public IList<Airfield> GetAirports(Region region)
    {
        var maxLatitude = region.TopNorthWest.Latitude;
        var minLatitude = region.BottomSouthEast.Latitude;
        var minLongitude = region.BottomSouthEast.Longitude;
        var maxLongitude = region.TopNorthWest.Longitude;
        var airfields = new List<Airfield>();

        Queries.GetAirfieldAt(_queryBuilder, maxLatitude, minLatitude, minLongitude, maxLongitude);

        using (var cmd = DatabaseConnector.CreateCommand(DataType.Airspace_Data, _queryBuilder.ToString(), false))
        using (var reader = cmd.ExecuteReader())
        {
            while (reader.Read())
            {
                // Rows that fail to convert are dropped without logging, unlike in
                // GetAirfieldLocations.
                try
                {
                    var airfield = DomainFactory.GetAirfield(
                        Convert.ToInt32(reader[Columns.ARF_ID]),
                        Convert.ToString(reader[Columns.ARF_NAME]),
                        Convert.ToDouble(reader[Columns.ARF_LATITUDE]),
                        Convert.ToDouble(reader[Columns.ARF_LONGITUDE]),
                        Convert.ToInt32(reader[Columns.ARF_ALTITUDE]),
                        Convert.ToString(reader[Columns.ARF_CHART_FILE]),
                        -1,
                        Convert.ToString(reader[Columns.ARF_AIRPORT_CODE]),
                        Convert.ToSingle(reader[Columns.ARF_MAGNETIC_VAR]),
                        Convert.ToString(reader[Columns.ARF_NEAR_CITY]),
                        Convert.ToChar(reader[Columns.ARF_PMI_ID]));
                    airfields.Add(airfield);
                }
                catch (ThreadAbortException)
                {
                    throw;
                }
                catch (Exception)
                {
                }
            }
        }

        _queryBuilder.Length = 0;
        return airfields;
    }

    /// <summary>
    /// Get the airfield id from the given name
    /// </summary>
    /// <param name="airfieldName">airfield name</param>
    /// <returns></returns>
    public int GetAirfieldId(string airfieldName)
    {
        Queries.LoadGetAirfieldID(_queryBuilder, airfieldName);

        // -1 is returned when the lookup throws.
        var result = -1;
        try
        {
            // The scalar is the ARF_ID of the first matching name.
            result = Convert.ToInt32(DatabaseConnector.ExecuteScalar(DataType.Airspace_Data, _queryBuilder.ToString(),
                false));
        }
        catch (ThreadAbortException)
        {
            throw;
        }
        catch (Exception ex)
        {
            Logging.Instance.LogError("Exception", ex);
        }

        _queryBuilder.Length = 0;
        return result;
    }

    /// <summary>
    /// Saves the airfield data.
    /// </summary>
    public void Save([NotNull] Airfield airfield, FrequencyMapper frequencyMapper, AirfieldFuelMapper fuelMapper, RunwayMapper runwayMapper)
    {
        // Stays false unless both child saves and the airfield write succeed, and decides between
        // commit and rollback.
        var success = false;

        using (var t = DatabaseConnector.BeginTransaction(DataType.Airspace_Data))
        {
            // Frequencies and fuel are saved first with the transaction; if either returns false
            // the airfield row is never written.
            if (frequencyMapper.SaveFrequencies(airfield, t) && fuelMapper.SaveAirfieldFuel(airfield, t))
            {
                // An update that matches no row returns 0, which means the airfield is new and
                // must be inserted; -1 means the update threw and no insert is tried.
                var result = Update(airfield);

                if (result == 0)
                {
                    result = Insert(airfield);
                }

                // Update and Insert both report -1 on failure, so only a positive affected-row
                // count counts as success.
                success = result > 0;
            }

            if (success)
            {
                t.Commit();
            }
            else
            {
                t.Rollback();
            }
        }
    }

    /// <summary>
    /// The id is looked up by name, not taken from airfield.Id, and the rows are removed in order
    /// fuel, frequencies, runways, then the airfield itself.
    /// </summary>
    public void Delete(Airfield airfield, FrequencyMapper frequencyMapper, AirfieldFuelMapper fuelMapper, RunwayMapper runwayMapper)
    {
        using (var t = DatabaseConnector.BeginTransaction(DataType.Airspace_Data))
        {
            try
            {
                var airfieldId = GetAirfieldId(airfield.Name);

                fuelMapper.DeleteAirfieldFuel(airfieldId, t);
                frequencyMapper.DeleteAirfieldFrequencies(airfieldId, t);
                runwayMapper.DeleteAirfieldRunways(airfieldId);
                // Throwing turns a zero-row delete into a rollback through the catch below.
                if (!DeleteAirfield(airfieldId))
                {
                    throw new InvalidOperationException($"Airfield {airfieldId} could not be deleted.");
                }

                t.Commit();
            }
            catch (ThreadAbortException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logging.Instance.LogError("Exception", ex);
                // Any failure is logged and rolled back here; the caller is not told the delete
                // failed.
                t.Rollback();
            }
        }
    }

    /// <summary>
    /// Returns the affected row count, 0 when no row has this Id and -1 when the statement throws.
    /// </summary>
    public int Update(Airfield airfield)
    {
        var result = -1;

        try
        {
            Queries.LoadUpdateAirfield(_queryBuilder, airfield);

            result = DatabaseConnector.ExecuteNonQuery(DataType.Airspace_Data, _queryBuilder.ToString(), true);
            _queryBuilder.Length = 0;
        }
        catch (ThreadAbortException)
        {
            throw;
        }
        catch (Exception ex)
        {
            Logging.Instance.LogError("Exception", ex);
        }

        return result;
    }

    public int Insert(Airfield airfield)
    {
        var result = -1;

        try
        {
            // A new id from the AIRFIELD sequence is written to the object before the insert runs,
            // so it keeps that id even if the insert fails.
            airfield.Id = Sequences.GetNextValue("AIRFIELD");

            Queries.LoadInsertAirfield(_queryBuilder, airfield);

            result = DatabaseConnector.ExecuteNonQuery(DataType.Airspace_Data, _queryBuilder.ToString(), true);
            // Advances the sequence only after the insert statement has run without throwing.
            Sequences.SetNextvalue("AIRFIELD");
        }
        catch (ThreadAbortException)
        {
            throw;
        }
        catch (Exception ex)
        {
            Logging.Instance.LogError("Exception", ex);
        }

        return result;
    }

    /// <summary>
    /// True only when at least one row was deleted; a missing id or an exception gives false.
    /// </summary>
    public bool DeleteAirfield(int airfieldId)
    {
        var ok = false;

        try
        {
            Queries.LoadDeleteAirfield(_queryBuilder, airfieldId);

            ok = DatabaseConnector.ExecuteNonQuery(DataType.Airspace_Data, _queryBuilder.ToString(), true) > 0;
            _queryBuilder.Length = 0;
        }
        catch (ThreadAbortException)
        {
            throw;
        }
        catch (Exception ex)
        {
            Logging.Instance.LogError("Exception", ex);
        }

        return ok;
    }

    #region Private methods

    /// <summary>
    /// Runs the query already in _queryBuilder and adds up to maxReads airfields to result, then
    /// clears the builder.
    /// </summary>
    private void LoadAirfields(WaypointCollection result, int maxReads)
    {
        var reads = 0;

        try
        {
            using (var cmd = DatabaseConnector.CreateCommand(DataType.Airspace_Data, _queryBuilder.ToString(), false))
            using (var reader = cmd.ExecuteReader())
            {
                // The outer Read positions on the first row; the inner loop adds rows and advances
                // itself, so the outer loop only runs again after a row throws.
                while (reader.Read() && reads < maxReads)
                {
                    try
                    {
                        // When a row fails to convert, the catch logs it and the outer loop's Read
                        // moves past it, so reading resumes with the next row.
                        do
                        {
                            // Reads ordinals up to ARF_MAGNETIC_VAR (10), so the query must use
                            // SELECT_ALL.
                            result.Add(DomainFactory.GetAirfield(Convert.ToInt32(reader[Columns.ARF_ID]), Convert.ToString(reader[Columns.ARF_NAME]),
                                Convert.ToDouble(reader[Columns.ARF_LATITUDE]), Convert.ToDouble(reader[Columns.ARF_LONGITUDE]), Convert.ToInt32(reader[Columns.ARF_ALTITUDE]),
                                Convert.ToString(reader[Columns.ARF_CHART_FILE]), -1, Convert.ToString(reader[Columns.ARF_AIRPORT_CODE]),
                                Convert.ToSingle(reader[Columns.ARF_MAGNETIC_VAR])));
                            // Counts only successfully added rows against maxReads.
                            reads++;
                        } while (reader.Read() && reads < maxReads);
                    }
                    catch (Exception ex)
                    {
                        Logging.Instance.LogError("Parse failed reading the data in...", ex);
                    }
                }
            }
        }
        catch (Exception ex)
        {
            // Failures to create or run the command are logged and leave result with whatever was
            // added before.
            Logging.Instance.LogError("Query Execution failed reading the data in...", ex);
        }

        _queryBuilder.Length = 0;
    }

    /// <summary>
    /// Zero deleted rows still counts as success, so an already empty table is fine.
    /// </summary>
    public bool DeleteAirfieldMap() =>
        DatabaseConnector.ExecuteNonQuery(DataType.Airspace_Data, Queries.QRY_DELETE_AIRFIELD_MAP_REL, true) >= 0;

    /// <summary>
    /// Adds pairs without clearing existing ones, so calling DeleteAirfieldMap first leaves only
    /// freshly computed pairs; success requires at least one inserted row.
    /// </summary>
    public bool CreateAirfieldMap() =>
        DatabaseConnector.ExecuteNonQuery(DataType.Airspace_Data, Queries.QRY_CREATE_AIRFIELD_MAP_REL, true) > 0;

    #endregion Private methods
}
