/*
 * Labels glider sector airspace with its top altitude in the chosen unit through the shared text
 * painter, and gives every other airspace class an empty label.
 */
namespace PRITEDEX.Freedom.DataAccess.Airspace
{
    using PRITEDEX.Freedom.Domain;
    using Garvelin.Components.Common;
    using Garvelin.Vector;
    using Garvelin.Vector.Drawing;
    using System.Collections.Generic;
    using System.Drawing;

    public class ObstacleAltitudePainter : TextPainter
    {
        private DistanceUnit _altitudeUnit;
        private string _altitudeUnits;

        public ObstacleAltitudePainter(DistanceUnit altitudeUnit, string atlitudeUnits)
            : base(new SolidBrush(Color.Black), VectorManager.DefaultFont, 20, -5, new List<Rectangle>())
        {
            _altitudeUnit = altitudeUnit;
            _altitudeUnits = atlitudeUnits;
        }

        protected override string GetDisplayText(IVectorDefinition entity)
        {
            // The entity must be a boxed AirspaceDefinition, because the unboxing cast throws
            // InvalidCastException for anything else.
            AirspaceDefinition airspaceDefinition = (AirspaceDefinition)entity;
            if (airspaceDefinition.Class == AirspaceClass.GliderSector)
            {
                Distance d = new Distance(airspaceDefinition.TopAltitudeMetres, DistanceUnit.Metres);
                // The converted altitude is truncated by the int cast, so 3280.8 with the unit
                // text "ft" gives "3280 ft".
                return ((int)d.GetValue(_altitudeUnit)).ToString() + " " + _altitudeUnits;
            }
            return string.Empty;
        }
    }
}
