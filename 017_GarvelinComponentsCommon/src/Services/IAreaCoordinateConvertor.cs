using System.Drawing;

namespace Garvelin.Components.Common.Services
{
    /// <summary>
    /// Interface for coordinate convert between lat/lon and screen stuffs.
    /// </summary>
    public interface IAreaCoordinateConvertor
    {
        /// <summary>
        /// Gets a value indicating whether the world is loaded.
        /// </summary>
        bool IsWorldLoaded { get; }

        /// <summary>
        /// Transforms the world location into screen point.
        /// </summary>
        PointF WorldToScreen(Location location);

        /// <summary>
        /// Transforms the given coordinates to world location.
        /// </summary>
        Location ScreenToWorld(float x, float y);

        /// <summary>
        /// Transforms the given coordinates to world location.
        /// </summary>
        Location ScreenToWorld(PointF point);
    }
}
