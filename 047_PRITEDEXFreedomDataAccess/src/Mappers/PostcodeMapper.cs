/*
 * Looks up postcodes in the POSTCODE table of the Garvelin source, either by a prefix of the code
 * or by id. Both queries extend SELECT_ALL, so they share its column order, and both turn each row
 * into a Postcode waypoint through ReadPostcode.
 */
using System;
using PRITEDEX.Freedom.Connection;
using PRITEDEX.Freedom.Domain;
using Garvelin.Components.Common;

namespace PRITEDEX.Freedom.DataAccess.Mappers
{
    /// <summary>
    /// The postcodes (POSTCODE table of the Garvelin store), each a point with its country.
    /// </summary>
    public class PostcodeMapper : MapperBase
    {
        private const string SELECT_ALL = "SELECT PST_ID, PST_CODE, PST_LATITUDE, PST_LONGITUDE, PST_CTY_ID FROM POSTCODE";

        /// <summary>
        /// The postcodes that start with the text, in postcode order, at most maxResults of them.
        /// </summary>
        [NotNull]
        public WaypointCollection Search(string name, int maxResults)
        {
            // An empty collection is returned when no postcode matches.
            var postcodes = new WaypointCollection();
            using (var command = DatabaseConnector.CreateCommand(DataType.Garvelin,
                       SELECT_ALL + " WHERE PST_CODE LIKE @code ORDER BY PST_CODE LIMIT @max", false))
            {
                // The appended "%" makes a prefix match: "AB1" finds "AB1 2CD". Any % or _ inside
                // name also acts as a LIKE wildcard.
                command.AddParameter("@code", name + "%");
                // LIMIT is applied after ORDER BY, so the first maxResults codes in alphabetical
                // order are kept.
                command.AddParameter("@max", maxResults);
                foreach (var postcode in command.ReadFromReader(ReadPostcode))
                {
                    postcodes.Add(postcode);
                }
            }
            return postcodes;
        }

        [CanBeNull]
        public Waypoint GetPostcode(int postcodeId)
        {
            using (var command = DatabaseConnector.CreateCommand(DataType.Garvelin, SELECT_ALL + " WHERE PST_ID = @id", false))
            {
                command.AddParameter("@id", postcodeId);
                var postcodes = command.ReadFromReader(ReadPostcode);
                // Null when no row has the id. If several rows share it, the first one is
                // returned.
                return postcodes.Count > 0 ? postcodes[0] : null;
            }
        }

        private static Waypoint ReadPostcode(System.Data.IDataReader reader)
        {
            // The code (column 1) is passed after the coordinates (columns 2 and 3). Altitude is
            // 0, and the country id in column 4 is cast to CountryType.
            return new Postcode(Convert.ToInt32(reader[0]), Convert.ToDouble(reader[2]), Convert.ToDouble(reader[3]), 0f,
                Convert.ToString(reader[1]), (CountryType)Convert.ToInt32(reader[4]), WaypointType.Postcode, 0);
        }
    }
}
