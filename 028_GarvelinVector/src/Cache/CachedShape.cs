/*
 * Caches one wrapped shape's points, converted from spherical mercator into fractions of a
 * projected tile region, and scales them into a canvas rectangle for drawing. GetDrawPoints reruns
 * the conversion only when the requested zoom is above the cached zoom or the converter's
 * ProjectionId differs. It then saves the zoom and projection id with the result. Both passes keep
 * only points whose InterpolationRating is at or below the zoom.
 */
using System;
using Garvelin.Components;
using PRITEDEX.Freedom.Drawing;
using Garvelin.Components.Common;
using Garvelin.Vector.Domain;

namespace Garvelin.Vector.Cache {

    /// <summary>
    /// Contains a cached shape. Do not acquire this shape without using the provided mechanisms!
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class CachedShape<T> where T : IVectorDefinition {
        public readonly VectorWrapper<T> CachedEntity;

        private VectorPoint[] _convertedPoints = new VectorPoint[0];
        /// <summary>
        /// int.MinValue is below any zoom, so the first GetDrawPoints call always converts.
        /// </summary>
        private int _pointsConvertedZoom = int.MinValue;

        private int _projectionId = int.MinValue;

        internal CachedShape([NotNull] VectorWrapper<T> item) {
            CachedEntity = item;
        }

        /// <summary>
        /// Grows points to the input length, writes kept points from the front, then shrinks to the
        /// kept count: five inputs with three rated at or below zoomLevel leave an array of three.
        /// </summary>
        private static void ConvertPoints(int zoomLevel, [NotNull] ICoordinateConverter converter, RectangleF projectedTileRegion, [NotNull] VectorPoint[] unConvertedPoints, [NotNull] ref VectorPoint[] points) {
            if (points.Length < unConvertedPoints.Length) {
                Array.Resize(ref points, unConvertedPoints.Length);
            }

            //This catches a NaN bug with single precision shapes
            float width = projectedTileRegion.Width;
            float height = projectedTileRegion.Height;

            // With a width or height of 1 in place of 0, the division cannot give NaN or infinity,
            // and the result is just the offset from the region origin.
            if (width == 0) {
                width = 1;
            }
            if (height == 0) {
                height = 1;
            }

            int j = 0;

            for (int i = 0; i < unConvertedPoints.Length; i++) {
                VectorPoint point = unConvertedPoints[i];
                //use interpolation
                if (point.InterpolationRating <= zoomLevel) {
                    //unravel to local SMC.. then project just those points to the tile coordinates :)
                    PrecisionPoint projection = converter.ToProjectedCoordFromSphericalMercator(point.X, point.Y);

                    // Example: projected X 150, region X 100, width 200 gives 0.25.
                    VectorPoint convertedPoint = new VectorPoint((projection.X - projectedTileRegion.X) / width, (projection.Y - projectedTileRegion.Y) / height, point.InterpolationRating, point.InterpolationOffset);
                    points[j++] = convertedPoint;
                }
            }

            if (j != points.Length) {
                Array.Resize(ref points, j);
            }
        }

        /// <summary>
        /// Get a C# point collection of the given shape. This will use projection to convert
        /// the coordinates into view space as applicable
        /// </summary>
        [NotNull]
        public System.Drawing.PointF[] GetDrawPoints(RectangleF tileCanvasRegion, [NotNull] ICoordinateConverter coordinateConverter, int zoomLevel, RectangleF tileProjectedRegion) {
            // A conversion made at zoom 12 holds every point needed at zoom 10, so it is reused
            // and the loop below drops points rated 11 or 12. tileProjectedRegion is read only
            // when a conversion runs.
            if (_pointsConvertedZoom < zoomLevel || coordinateConverter.ProjectionId != _projectionId) {
                ConvertPoints(zoomLevel, coordinateConverter, tileProjectedRegion, CachedEntity.Points, ref _convertedPoints);

                _pointsConvertedZoom = zoomLevel;
                _projectionId = coordinateConverter.ProjectionId;
            }

            System.Drawing.PointF[] points = new System.Drawing.PointF[_convertedPoints.Length];
            int i = 0;
            for (int j = 0; j < _convertedPoints.Length; j++) {
                VectorPoint p = _convertedPoints[j];
                //use interpolation
                if (p.InterpolationRating <= zoomLevel) {
                    // Example: X fraction 0.25 on a canvas 256 wide starting at 0 lands at 64.
                    System.Drawing.PointF point = new System.Drawing.PointF(  tileCanvasRegion.Width * (float)p.X + tileCanvasRegion.X, tileCanvasRegion.Height * (float)p.Y + tileCanvasRegion.Y);
                    points[i++] = point;
                }
            }
            if (i != points.Length) {
                Array.Resize(ref points, i);
            }

            return points;
        }
    }
}
