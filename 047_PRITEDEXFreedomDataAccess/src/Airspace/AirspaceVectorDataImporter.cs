/*
 * Reads all airspace records through the mapper, either from the default database or from a given
 * file, and writes them to a vector archive at the target path. Each record is copied into a
 * fixed-size AirspaceDefinition and added as a shape with its own points. The parameterless Import
 * uses the default source.
 */
namespace PRITEDEX.Freedom.DataAccess.Airspace
{
    using PRITEDEX.Freedom.Connection;
    using PRITEDEX.Freedom.DataAccess.Mappers;
    using PRITEDEX.Freedom.Domain;
    using Garvelin.Vector;
    using Garvelin.Vector.Compilation;
    using Garvelin.Vector.Domain;
    using System;

    public class AirspaceVectorDataImporter
    {
        private readonly string _targetArchivePath;

        public AirspaceVectorDataImporter(string targetArchiveArchivePath)
        {
            _targetArchivePath = targetArchiveArchivePath;
        }

        public void Import()
        {
            Import(null, true);
        }

        /// <summary>
        /// A null dbPath uses the mapper's default source; otherwise a connector to that file is
        /// opened and disposed once the records are read.
        /// </summary>
        public void Import(string dbPath, bool dbProtected)
        {
            AirspaceInfoMapper mapper = new AirspaceInfoMapper();
            AirspaceInfoCollection collection = new AirspaceInfoCollection();
            if (dbPath == null)
            {
                // The bounds are the extreme double values, passed the same way on both paths, so
                // both sources get the same query range.
                mapper.GetAirspaceInRange(
                    double.MinValue, double.MaxValue,
                    double.MinValue, double.MaxValue,
                    double.MaxValue, double.MinValue, collection);
            }
            else
            {
                using (var databaseConnector = new DatabaseConnector(dbPath, false, dbProtected))
                {
                    mapper.GetAirspaceInRange(databaseConnector,
                        double.MinValue, double.MaxValue,
                        double.MinValue, double.MaxValue,
                        double.MaxValue, double.MinValue, collection);
                }
            }

            // The builder is disposed only after every record has been added.
            using (var builder = new AirspaceArchiveBuilder(_targetArchivePath))
            {
                for (int i = 0; i < collection.Count; i++)
                {
                    AirspaceInfo airspaceInfo = collection[i];
                    AirspaceDefinition definition = new AirspaceDefinition
                    {
                        Class = airspaceInfo.Class,
                        Description = airspaceInfo.Description,
                        Name = String64.GetString64(airspaceInfo.Name),
                        AirfieldIcao = new AsciiString4(airspaceInfo.AirfieldICAO),
                        AirfieldId = airspaceInfo.AirfieldId,
                        OpTime = String32.GetString32(airspaceInfo.OperationTime),
                        Agency = String32.GetString32(airspaceInfo.Agency),
                        BottomAltitudeMetres = (int)airspaceInfo.BottomAltitudeMetres,
                        TopAltitudeMetres = (int)Math.Ceiling(airspaceInfo.TopAltitudeMetres)
                    };
                    // Text fields go through the fixed-size string helpers, so they have to fit
                    // their 32, 64 or 128-byte slots in the record.
                    builder.AddShape(definition, airspaceInfo.Points, false);
                }
            }
        }

        /// <summary>
        /// Delegates to the generic builder, so the path matches the one AirspaceArchiveBuilder
        /// writes to for the same folder.
        /// </summary>
        public static string GetOutputPath(string outputDirPath)
        {
            return VectorArchiveBuilder<AirspaceDefinition>.GetOutputPath(outputDirPath);
        }
    }
}
