/*
 * Declares two contracts for 2D items: one renders onto a canvas, moves and exposes an id; the
 * other hit-tests canvas rectangles and sets bounds through a coordinate converter.
 */
using System.Drawing;

using PRITEDEX.Freedom.Domain;
using PRITEDEX.Freedom.Drawing;

namespace PRITEDEX.Freedom.Service
{
    public interface IRenderable
    {
        /// <summary>
        /// Every argument is passed by ref, so an implementation can reassign the caller's
        /// converter, canvas or regions.
        /// </summary>
        void Render(ref ICoordinateConverter converter, ref ICanvas canvas, ref Rectangle clipRegion, ref Garvelin.Components.Common.Region drawRegion);
        void Move(ref int x, ref int y);
        int UniqueId { get; }
    }

    interface ISelectable
    {
        SearchResult Intersects(Rectangle canvasRectangle);
        void SetBounds(ICoordinateConverter converter);
    }
}
