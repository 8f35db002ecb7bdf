/*
 * Exposes a polygon Shape and an integer Weight for each item to deconflict.
 */
using Garvelin.Shapes;

namespace Garvelin.Geometry.Deconfliction
{
    public interface IDeconflictable
    {
        Polygon Shape { get; }

        int Weight { get; }
    }
}
