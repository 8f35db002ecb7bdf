/*
 * Reads every runway through RunwayMapper.GetAllRunways and turns each one into a RunwayDefinition
 * with a three-point shape. Each result is added to a VectorArchiveBuilder that writes into the
 * output directory. A runway that fails to convert is logged with its id and skipped, and the rest
 * are still imported. The builder is disposed when Import finishes or throws.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Garvelin.Common;
using Garvelin.Components.Common;
using Garvelin.Vector.Compilation;
using Garvelin.Vector.Internal;
using PRITEDEX.Freedom.DataAccess.Mappers;
using PRITEDEX.Freedom.Settings;

namespace PRITEDEX.Freedom.DataAccess.Runways
{
    /// <summary>
    /// Builds RunwayDefinition.vector from the runways of the aviation database. Each runway is a
    /// three-point shape: end A, end B (half its length either side of the centre along its
    /// bearing) and the centre.
    /// </summary>
    public class RunwayImporter
    {
        private readonly string _outputDirectory;

        /// <summary>
        /// Writes to the configured VectorDataDirectory.
        /// </summary>
        public RunwayImporter() : this(SystemSettings.Current.VectorDataDirectory)
        {
        }

        public RunwayImporter(string outputDirectory)
        {
            _outputDirectory = outputDirectory;
        }

        /// <summary>
        /// Checks only the configured VectorDataDirectory, even when an instance was created with
        /// another output directory.
        /// </summary>
        public static bool VectorFileExists()
        {
            return File.Exists(VectorArchiveBuilder<RunwayDefinition>.GetOutputPath(SystemSettings.Current.VectorDataDirectory));
        }

        public void Import()
        {
            // The reader's style mappings come from RunwayDefinition, so it uses the same single
            // style the definitions report.
            var reader = new StructEntityReader<RunwayDefinition>(new RunwayDefinition().GetStyleMappings());
            using (var builder = new VectorArchiveBuilder<RunwayDefinition>(_outputDirectory, reader))
            {
                foreach (Runway runway in new RunwayMapper().GetAllRunways())
                {
                    try
                    {
                        RunwaySurface surface;
                        // The parse ignores case, so "CONCRETE" and "grass" both match. A name
                        // that is not in the enum, such as "Gravel", or a null surface becomes
                        // Unknown. A numeric string such as "4" also parses, and "4" gives
                        // Concrete.
                        if (!Enum.TryParse(runway.Surface, true, out surface))
                        {
                            surface = RunwaySurface.Unknown;
                        }

                        var definition = new RunwayDefinition
                        {
                            AirfieldId = runway.AirfieldId,
                            TrueBearing = new Bearing(runway.Bearing),
                            Length = runway.Length,
                            Width = runway.Width,
                            Surface = surface,
                            EndA = runway.EndA,
                            EndB = runway.EndB,
                            Dimension = runway.Dimension
                        };

                        // Each end is half the length from the centre: a 1800 m runway puts each
                        // end 900 m away.
                        var halfLength = new Distance(runway.Length / 2f, DistanceUnit.Metres);
                        // The order must stay ends first and centre third, because RunwayPoints
                        // reads the centre at index 2. For a bearing of 90 and a length of 1800,
                        // point 0 lies 900 m away along 270 and point 1 lies 900 m away along 90.
                        var points = new List<Location>
                        {
                            CalculationService.PointAtBearingFrom(runway.Location, new Bearing(runway.Bearing + 180f), halfLength),
                            CalculationService.PointAtBearingFrom(runway.Location, new Bearing(runway.Bearing), halfLength),
                            runway.Location
                        };

                        builder.AddShape(definition, points, true);
                    }
                    catch (Exception ex)
                    {
                        // The runway id is logged so the skipped record can be found in the
                        // database.
                        Logging.Instance.LogError("Failed to import runway", ex, runway.ID);
                    }
                }
            }
        }
    }
}
