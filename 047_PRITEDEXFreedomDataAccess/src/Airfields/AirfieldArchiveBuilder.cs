namespace PRITEDEX.Freedom.DataAccess.Airfields
{
    using Garvelin.Components.Common;
    using Garvelin.Vector.Compilation;
    using System.Collections.Generic;

    public class AirfieldArchiveBuilder : VectorArchiveBuilder<AirfieldDefinition>
    {
        public void AddAirfield(AirfieldDefinition airfield, Location location)
        {
            AddShape(airfield, new List<Location> { location });
        }
    }
}
