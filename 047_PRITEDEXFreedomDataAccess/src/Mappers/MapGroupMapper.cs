/*
 * Reads the map groups of one chart series from the System store into a MapGroupList that carries
 * the series id.
 */
using System;
using PRITEDEX.Freedom.Connection;
using PRITEDEX.Freedom.Domain;
using Garvelin.Components.Common;

namespace PRITEDEX.Freedom.DataAccess.Mappers
{
    /// <summary>
    /// The zoom levels (map groups) of the chart series in the System store (MAP_GROUP table).
    /// </summary>
    public class MapGroupMapper : MapperBase
    {
        /// <summary>
        /// Ordered by MPG_ZOOM, so the list fills in ascending zoom order.
        /// </summary>
        private const string SELECT_FOR_SERIES =
            "SELECT MPG_GROUP_ID, MPG_PIXEL_HEIGHT, MPG_PIXEL_WIDTH, MPG_ZOOM, MPG_CODE, MPG_IMAGE_SOURCE, MPG_MPS_ID " +
            "FROM MAP_GROUP WHERE MPG_MPS_ID = @seriesId ORDER BY MPG_ZOOM";

        [NotNull]
        public MapGroupList GetMapGroups(int mapSeriesId)
        {
            var groups = new MapGroupList(mapSeriesId);
            using (var command = DatabaseConnector.CreateCommand(DataType.System, SELECT_FOR_SERIES, false))
            {
                command.AddParameter("@seriesId", mapSeriesId);
                // The columns go to MapGroup in select order, with pixel height before pixel
                // width; a series with no rows yields an empty list, not null.
                foreach (var group in command.ReadFromReader<IMapGroup>(reader => new MapGroup(Convert.ToInt32(reader[0]),
                             Convert.ToDouble(reader[1]), Convert.ToDouble(reader[2]), Convert.ToInt32(reader[3]), Convert.ToString(reader[4]),
                             Convert.ToString(reader[5]), Convert.ToInt32(reader[6]))))
                {
                    groups.Add(group);
                }
            }
            return groups;
        }
    }
}
