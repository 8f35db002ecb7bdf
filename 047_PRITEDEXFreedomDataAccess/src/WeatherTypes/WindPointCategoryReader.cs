using System;
using Garvelin.IO.Archive;

namespace PRITEDEX.Freedom.DataAccess.WeatherTypes
{
    /// <summary>
    /// One altitude category of a wind archive: the <see cref="WindPoint"/> records of a one
    /// degree world grid in the GFS order, 181 rows from latitude 90 south to -90, each of 360
    /// columns east from longitude 0.
    /// </summary>
    public class WindPointCategoryReader
    {
        public const int COLUMNS = 360;
        public const int ROWS = 181;

        private readonly ContentStream _stream;

        public WindPointCategoryReader(ContentStream stream)
        {
            _stream = stream;
        }

        /// <summary>
        /// The record at whole degrees of latitude and longitude; longitudes west of 0 and past
        /// 359 wrap round.
        /// </summary>
        public WindPoint GetPoint(int latitude, int longitude)
        {
            latitude = Math.Max(-90, Math.Min(90, latitude));
            longitude = ((longitude % COLUMNS) + COLUMNS) % COLUMNS;
            return _stream.GetStructureArray<WindPoint>((uint)((90 - latitude) * COLUMNS + longitude), 1)[0];
        }
    }
}
