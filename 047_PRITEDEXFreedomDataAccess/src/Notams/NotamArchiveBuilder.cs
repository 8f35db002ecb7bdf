/*
 * Builds a NOTAM vector archive in the given output directory, with NotamDriver encoding each
 * record; AddNotam stores one NOTAM as a shape over its list of locations.
 */
using System.Collections.Generic;
using Garvelin.Components.Common;
using Garvelin.Vector.Compilation;

namespace PRITEDEX.Freedom.DataAccess.Notams
{
    public class NotamArchiveBuilder : VectorArchiveBuilder<NotamDefinition>
    {
        public NotamArchiveBuilder(string outputDirectory)
            : base(outputDirectory, new NotamDriver())
        {
        }

        public void AddNotam(NotamDefinition notam, List<Location> locations)
        {
            AddShape(notam, locations);
        }
    }
}
