/*
 * Supplies the painters to use for a given zoom level and coordinate converter.
 */
using Garvelin.Vector.Drawing;
using PRITEDEX.Freedom.Drawing;

namespace Garvelin.Vector
{
    public interface IRenderContextProvider
    {
        IPainter[] GetEntityPainters(int zoomLevel, ICoordinateConverter converter);
    }
}
