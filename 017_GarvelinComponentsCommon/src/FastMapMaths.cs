using System.Drawing;

namespace Garvelin.Components.Common
{
    /// <summary>
    /// Map projection helpers returning single-precision points for drawing.
    /// </summary>
    public static class FastMapMaths
    {
        /// <summary>
        /// A lat/lon point (X longitude, Y latitude) in the zoom-18 spherical mercator world of
        /// <see cref="SphericalMercator"/>.
        /// </summary>
        public static PointF ToMercatorWorld(PrecisionPoint latLon)
        {
            PrecisionPoint projected = SphericalMercator.LatLonToProjection(latLon.Y, latLon.X);
            return new PointF((float)projected.X, (float)projected.Y);
        }
    }
}
