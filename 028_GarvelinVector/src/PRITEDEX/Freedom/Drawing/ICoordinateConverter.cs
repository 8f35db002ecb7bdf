using System.Drawing;
using Garvelin.Components.Common;

namespace PRITEDEX.Freedom.Drawing
{
    /// <summary>
    /// Converts between the map's coordinate systems (latitude/longitude, the projection of the
    /// data, spherical Mercator) and the canvas being drawn on. Implemented by the map engine, its
    /// background renderers and the chart area converter.
    /// </summary>
    public interface ICoordinateConverter
    {
        /// <summary>
        /// Projected coordinate to canvas pixels.
        /// </summary>
        PointF ToCanvasCoordinate(PrecisionPoint projectionCoordinate);

        PointF ToProjectedCoordinate(float latitude, float longitude);

        Point ToCanvasCoordinate(Location location);

        Point ToCanvasCoordinate(double lat, double lon);

        Location ToWorldCoordinate(Point canvasCoordinate);

        /// <summary>
        /// The id of the projection the converter works in.
        /// </summary>
        int ProjectionId { get; }

        PrecisionPoint ToProjectedCoordFromSphericalMercator(double x, double y);

        float RotationRadians { get; }

        SizeF CanvasSize { get; }
    }
}
