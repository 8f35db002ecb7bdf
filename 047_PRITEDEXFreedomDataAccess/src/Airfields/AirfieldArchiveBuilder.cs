/*
 * Builds a vector archive of airfields in a given output folder, storing each airfield as a shape
 * made of one location.
 */
namespace PRITEDEX.Freedom.DataAccess.Airfields
{
    using Garvelin.Components.Common;
    using Garvelin.Vector.Compilation;
    using Garvelin.Vector.Internal;
    using System.Collections.Generic;

    public class AirfieldArchiveBuilder : VectorArchiveBuilder<AirfieldDefinition>
    {
        public AirfieldArchiveBuilder(string outputDirectory)
            : base(outputDirectory, new StructEntityReader<AirfieldDefinition>(new AirfieldDefinition().GetStyleMappings()))
        {
        }

        public void AddAirfield(AirfieldDefinition airfield, Location location)
        {
            // Wrapping the single location in a list lets point-like airfields go through the same
            // shape path as multi-point features.
            AddShape(airfield, new List<Location> { location });
        }
    }
}
