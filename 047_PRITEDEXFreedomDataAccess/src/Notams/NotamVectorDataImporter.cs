/*
 * Builds the NOTAM vector archive from every NOTAM the mapper returns. Each NOTAM becomes a circle
 * polygon around its first point's location and radius. That polygon is paired with a
 * NotamDefinition copying the NOTAM's fields and added to a NotamArchiveBuilder, which is disposed
 * when the loop ends. The first constructor uses the shared NOTAMMapper instance, the second
 * accepts any INotamMapper, and Import is virtual.
 */
using System.Collections.Generic;
using PRITEDEX.Freedom.DataAccess.Mappers;
using PRITEDEX.Freedom.Domain;
using Garvelin.Components.Common;
using Garvelin.Vector.Compilation;

namespace PRITEDEX.Freedom.DataAccess.Notams
{
    public class NotamVectorDataImporter
    {
        protected readonly string _targetArchivePath;
        private readonly INotamMapper _notamMapper;

        public NotamVectorDataImporter(string targetArchivePath)
        {
            _targetArchivePath = targetArchivePath;
            _notamMapper = NOTAMMapper.Instance;
        }

        public NotamVectorDataImporter(INotamMapper notamMapper, string targetArchiveArchivePath)
        {
            _targetArchivePath = targetArchiveArchivePath;
            _notamMapper = notamMapper;
        }

        public virtual void Import()
        {
            IList<INOTAM> notams = _notamMapper.GetAllNotam(null);

            // The using block disposes the builder even when a NOTAM in the loop throws.
            using (NotamArchiveBuilder notamArchiveBuilder = new NotamArchiveBuilder(_targetArchivePath))
            {
                for (int i = 0; i < notams.Count; i++)
                {
                    INOTAM notam = notams[i];

                    IList<Location> loc = new List<Location>();

                    // Each NOTAM needs at least one point; only the first point's location and
                    // radius are used.
                    double latitude = notam.Points[0].Location.Latitude;
                    double longitude = notam.Points[0].Location.Longitude;
                    double radius = notam.Points[0].Radius;

                    // Fills loc with the outline points of the circle.
                    AirspaceInfoMapper.GetCirclePoints(loc, latitude, longitude, radius);

                    // The NOTAM-level Radius is copied as is, separately from the point radius
                    // used for the outline. A missing CancelSeries becomes NOTAMSeries.None.
                    NotamDefinition definition = new NotamDefinition
                    {
                        Bottom = notam.Bottom,
                        CancelNumber = notam.CancelNumber,
                        CancelSeries = notam.CancelSeries.HasValue
                             ? notam.CancelSeries.Value
                             : NOTAMSeries.None,
                        CancelYear = notam.CancelYear,
                        Code = notam.Code,
                        Description = notam.Description,
                        FIR = notam.FIR,
                        From = notam.From,
                        Id = notam.Id,
                        Location = notam.Location,
                        NOF = notam.NOF,
                        NotamId = notam.NotamId,
                        Number = notam.Number,
                        Purpose = notam.Purpose,
                        Radius = notam.Radius,
                        Read = notam.Read,
                        Scope = notam.Scope,
                        Series = notam.Series,
                        To = notam.To,
                        Top = notam.Top,
                        Traffic = notam.Traffic,
                        Type = notam.Type,
                        Year = notam.Year
                    };

                    notamArchiveBuilder.AddShape(definition, loc);
                }
            }
        }

        /// <summary>
        /// NotamReader checks this same path to decide whether an import is needed.
        /// </summary>
        public static string GetOutputPath(string outputDirPath)
        {
            return VectorArchiveBuilder<NotamDefinition>.GetOutputPath(outputDirPath);
        }
    }
}
