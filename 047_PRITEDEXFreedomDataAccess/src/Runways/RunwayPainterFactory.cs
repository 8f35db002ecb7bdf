/*
 * Chooses runway painters by zoom level: levels 7 and 8 get one new SimpleRunwayPainter per call,
 * and every other level gets an empty array, never null.
 */
using PRITEDEX.Freedom.Drawing;
using Garvelin.Components.Common;
using Garvelin.Core;
using Garvelin.Vector;
using Garvelin.Vector.Drawing;

namespace PRITEDEX.Freedom.DataAccess.Runways
{
    public class RunwayPainterFactory : IRenderContextProvider
    {
        [NotNull]
        public IPainter[] GetEntityPainters(int zoomLevel, ICoordinateConverter converter)
        {
            if (zoomLevel < 7)
            {
                return new IPainter[0];
            }

            if (zoomLevel < 9)
            {
                return new IPainter[]
                    {
                        new SimpleRunwayPainter()
                    };
            }

            return new IPainter[0];
        }
    }
}
