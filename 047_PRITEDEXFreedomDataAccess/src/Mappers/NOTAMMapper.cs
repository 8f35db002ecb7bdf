/*
 * Reads every NOTAM of one data store, General for the shared Instance, and can narrow them with a
 * NotamFilters. All rows are read and turned into NOTAM objects first. Each one is then converted
 * to a NotamDefinition so the filter's DoDisplay can judge it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using PRITEDEX.Freedom.Connection;
using PRITEDEX.Freedom.DataAccess.Notams;
using PRITEDEX.Freedom.Domain;
using Garvelin.Components.Common;

namespace PRITEDEX.Freedom.DataAccess.Mappers
{
    /// <summary>
    /// The NOTAMs of the General store (NOTAM table: one row per NOTAM with its centre and radius
    /// in nautical miles; flag and series values as their numbers, limits in feet).
    /// </summary>
    public class NOTAMMapper : INotamMapper
    {
        /// <summary>
        /// Other stores can be read by constructing a mapper with another DataType.
        /// </summary>
        public static readonly NOTAMMapper Instance = new NOTAMMapper(DataType.General);

        /// <summary>
        /// The column order fixes the reader indices: 18 to 20 hold latitude, longitude and radius,
        /// and 21 to 23 the optional cancellation series, number and year.
        /// </summary>
        private const string SELECT_ALL =
            "SELECT NTM_ID, NTM_NOF, NTM_SERIES, NTM_NUMBER, NTM_YEAR, NTM_TYPE, NTM_FIR, NTM_CODE, NTM_TRAFFIC, NTM_PURPOSE, NTM_SCOPE, " +
            "NTM_LOCATION, NTM_FROM, NTM_TO, NTM_BOTTOM_FT, NTM_TOP_FT, NTM_DESCRIPTION, NTM_READ, NTM_LATITUDE, NTM_LONGITUDE, NTM_RADIUS, " +
            "NTM_CANCEL_SERIES, NTM_CANCEL_NUMBER, NTM_CANCEL_YEAR FROM NOTAM ORDER BY NTM_ID";

        private readonly DataType _dataType;

        public NOTAMMapper(DataType dataType)
        {
            _dataType = dataType;
        }

        /// <summary>
        /// All NOTAMs of the store; with a filter, only those it would display.
        /// </summary>
        [NotNull]
        public IList<INOTAM> GetAllNotam(NotamFilters filter)
        {
            var notams = new List<INOTAM>();
            using (var command = DatabaseConnector.CreateCommand(_dataType, SELECT_ALL, false))
            using (IDataReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    // The outline is a single AirspacePoint built from the centre latitude,
                    // longitude and radius columns, with zero bearings.
                    var points = new List<IAirspacePoint>
                    {
                        new AirspacePoint(0, Convert.ToDouble(reader[18]), Convert.ToDouble(reader[19]), Convert.ToDouble(reader[20]),
                                          new Bearing(0f), new Bearing(0f), ' ')
                    };

                    // The year is read as a byte. Series, type, traffic, purpose and scope are
                    // cast from integers, and bottom and top are wrapped as distances in feet. The
                    // cancellation fields become null where the column is DB null.
                    var notam = new NOTAM(Convert.ToInt32(reader[0]), Convert.ToString(reader[1]), (NOTAMSeries)Convert.ToInt32(reader[2]),
                        Convert.ToInt32(reader[3]), Convert.ToByte(reader[4]), (NOTAMType)Convert.ToInt32(reader[5]), Convert.ToString(reader[6]),
                        Convert.ToString(reader[7]), (NOTAMTraffic)Convert.ToInt32(reader[8]), (NOTAMPurpose)Convert.ToInt32(reader[9]),
                        (NOTAMScope)Convert.ToInt32(reader[10]), Convert.ToString(reader[11]), Convert.ToDateTime(reader[12]),
                        Convert.ToDateTime(reader[13]), new Distance(Convert.ToDouble(reader[14]), DistanceUnit.Feet),
                        new Distance(Convert.ToDouble(reader[15]), DistanceUnit.Feet), Convert.ToString(reader[16]), Convert.ToBoolean(reader[17]),
                        points,
                        reader.IsDBNull(21) ? (NOTAMSeries?)null : (NOTAMSeries)Convert.ToInt32(reader[21]),
                        reader.IsDBNull(22) ? (int?)null : Convert.ToInt32(reader[22]),
                        reader.IsDBNull(23) ? (byte?)null : Convert.ToByte(reader[23]));

                    notams.Add(notam);
                }
            }

            // Without a filter, the full list is returned in NTM_ID order.
            if (filter == null)
            {
                return notams;
            }

            // FindAll keeps the NTM_ID order of the NOTAMs the filter accepts.
            return notams.FindAll(notam => filter.DoDisplay(ToDefinition(notam)));
        }

        /// <summary>
        /// Copies thirteen fields of the NOTAM. Fields not set here, such as the read flag or the
        /// series, keep the definition's defaults when the filter looks at them.
        /// </summary>
        private static NotamDefinition ToDefinition(INOTAM notam)
        {
            return new NotamDefinition
            {
                Bottom = notam.Bottom,
                Code = notam.Code,
                Description = notam.Description,
                From = notam.From,
                Location = notam.Location,
                NotamId = notam.NotamId,
                Purpose = notam.Purpose,
                Radius = notam.Radius,
                Scope = notam.Scope,
                To = notam.To,
                Top = notam.Top,
                Traffic = notam.Traffic,
                Type = notam.Type
            };
        }
    }
}
