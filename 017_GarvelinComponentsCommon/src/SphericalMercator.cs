/*
 * Converts between latitude/longitude and a spherical Mercator plane scaled so the world spans 0
 * to 262144 (2^18) on each axis, with x growing east and y growing north. The plane is square only
 * up to MAX_LATITUDE, where y reaches 0 or 262144. GetTileIndex and GetProjectedCoordinate move
 * between projected points and tile indexes at a zoom level, and GetZoom and GetPixelWidth relate
 * zoom to a pixel width of 1024 / 2^zoom. GetRequiredTileIndexes combines these to list the tiles
 * covering an extent.
 */
using System.Runtime.CompilerServices;

namespace Garvelin.Components.Common
{
    public class SphericalMercator : MapProjection
    {
        public const string PROJECTION_TYPE = "SMC";
        public const int ZOOM_LEVEL = 18;
        /// <summary>
        /// Latitude at which the square Mercator world ends.
        /// </summary>
        public const double MAX_LATITUDE = 85.05112878;

        public SphericalMercator(
            int id,
            string code,
            double originalLatitude,
            double originalLongitude,
            double falseEasting,
            double falseNorthing,
            double scaleFactor,
            string datum,
            string type,
            string defaultMapSeriesCode) : base(
            id,
            code,
            originalLatitude,
            originalLongitude,
            0,
            0,
            falseEasting,
            falseNorthing,
            scaleFactor,
            datum,
            type,
            defaultMapSeriesCode)
        {
        }

        /// <summary>
        /// Builds a projection with zero id and numeric parameters, an empty code and datum, no
        /// default map series and PROJECTION_TYPE as its type.
        /// </summary>
        public SphericalMercator()
            : this(
                0,
                string.Empty,
                0,
                0,
                0,
                0,
                0,
                string.Empty,
                PROJECTION_TYPE,
                null)
        {
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        [NotNull]
        public override Location GeodeticToProjection(double x, double y)
        {
            // Takes projected x and y and returns a Location with longitude in X and latitude in
            // Y.
            return ProjectionToLatLon(x, y);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        [NotNull]
        public static Location ProjectionToLatLon(double x, double y)
        {
            var loc = new Location();
            // Inverse of LatLonToProjection: y = 262144 gives nY = -pi and latitude about 85.05, y
            // = 131072 gives latitude 0, and x = 131072 gives longitude 0; x past either edge is
            // clamped to ±180.
            var nY = System.Math.PI - 2 * System.Math.PI * y / System.Math.Pow(2, ZOOM_LEVEL);

            loc.X = x / System.Math.Pow(2, ZOOM_LEVEL) * 360 - 180;
            loc.Y = -(180 / System.Math.PI * System.Math.Atan(System.Math.Sinh(nY)));

            if (loc.Y < -90.0)
                loc.Y = -90.0;
            if (loc.Y > 90.0)
                loc.Y = 90.0;
            if (loc.X < -180.0)
                loc.X = -180.0;
            if (loc.X > 180.0)
                loc.X = 180.0;

            return loc;
        }

        /// <summary>
        /// As <see cref="ProjectionToLatLon(double, double)"/>; with clampLatitude the latitude is
        /// held within the Mercator limit (±85.0511°).
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        [NotNull]
        public static Location ProjectionToLatLon(double x, double y, bool clampLatitude)
        {
            var loc = ProjectionToLatLon(x, y);
            if (clampLatitude)
            {
                loc.Y = System.Math.Max(-MAX_LATITUDE, System.Math.Min(MAX_LATITUDE, loc.Y));
            }

            return loc;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        [NotNull]
        public override PrecisionPoint ProjectionToGeodetic(double lon, double lat)
        {
            // The argument order swaps here: longitude comes first in this method and second in
            // LatLonToProjection.
            return LatLonToProjection(lat, lon);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public override PrecisionPoint FromSphericalMercator(double x, double y)
        {
            // Points of this projection are already spherical Mercator values, so they pass
            // through unchanged.
            return new PrecisionPoint(x, y);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        [NotNull]
        public static PrecisionPoint LatLonToProjection(double lat, double lon)
        {
            // lon 0 gives x = 131072. Latitude is negated before the Mercator formula so that y
            // grows northwards: lat 0 gives 131072 and lat 85.0511 gives about 262144.
            double x = (lon + 180.0) / 360 * 262144;
            double radianLat = -(lat * System.Math.PI / 180);
            double y = (1 -
                        System.Math.Log(System.Math.Tan(radianLat) + 1 / System.Math.Cos(radianLat)) /
                        System.Math.PI) * 131072;

            return new PrecisionPoint(x, y);
        }

        /// <summary>
        /// As <see cref="LatLonToProjection(double, double)"/>; with clampLatitude the latitude is
        /// first held within the Mercator limit (±85.0511°), so the poles give a finite y.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        [NotNull]
        public static PrecisionPoint LatLonToProjection(double lat, double lon, bool clampLatitude)
        {
            if (clampLatitude)
            {
                lat = System.Math.Max(-MAX_LATITUDE, System.Math.Min(MAX_LATITUDE, lat));
            }

            return LatLonToProjection(lat, lon);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static double LatToProjection(double lat)
        {
            double radianLat = -(lat * System.Math.PI / 180);
            double y = (1 -
                        System.Math.Log(System.Math.Tan(radianLat) + 1 / System.Math.Cos(radianLat)) /
                        System.Math.PI) * 131072;

            return y;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static double LonToProjection(double lon)
        {
            return (lon + 180.0) / 360 * 262144;
        }

        /// <summary>
        /// Dividing by 131072 and multiplying by 2^(z-1) scales by 2^(z-18), so at zoom 18 the
        /// index equals the projected value. Zoom 0 scales by 2^-1, a half.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static OsmIndex GetTileIndex(int zoomLevel, PrecisionPoint projectedpoint)
        {
            // This uses source from http://bazaar.launchpad.net/~mapnik/osmproject/trunk/annotate/head:/bundles/org.openstreetmap.josm.plugins/tiles/src/org/openstreetmap/josm/plugins/tiles/services/osm/ProjectionClient.java
            int zoomSquared = zoomLevel - 1;
            // At zoom 1 the point (131072, 131072) gives x = 1 and y = 2 - 1 = 1. Subtracting from
            // 2^zoom turns the north-growing y into a row counted from the north, and the int
            // casts truncate toward zero.
            double xZoomed = projectedpoint.X * System.Math.Pow(2, zoomSquared) / 131072;
            double yZoomed = (1 << zoomLevel) - projectedpoint.Y * System.Math.Pow(2, zoomSquared) / 131072;
            return new OsmIndex(zoomLevel, (int) xZoomed, (int) yZoomed);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static PrecisionPoint GetProjectedCoordinate(OsmIndex osmIndex)
        {
            // This uses source from http://bazaar.launchpad.net/~mapnik/osmproject/trunk/annotate/head:/bundles/org.openstreetmap.josm.plugins/tiles/src/org/openstreetmap/josm/plugins/tiles/services/osm/ProjectionClient.java
            var zoomSquared = osmIndex.ZoomLevel - 1;
            // Gives the tile's west and north edges: at zoom 1, tile (1, 0) gives (131072,
            // 262144).
            double x = 1d * osmIndex.X * 131072 / System.Math.Pow(2, zoomSquared);
            double y = (1 << osmIndex.ZoomLevel) - osmIndex.Y;
            y = y * 131072 / System.Math.Pow(2, zoomSquared);
            return new PrecisionPoint(x, y);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private static Location RealOsmToLatLon(int z, int x, int y)
        {
            var loc = new Location();
            // Tile-to-degree formulas at zoom z with rows counted from the north and no clamping:
            // tile (0, 0) gives longitude -180 and latitude about 85.05.
            var nY = System.Math.PI - 2 * System.Math.PI * y / System.Math.Pow(2, z);

            loc.X = x / System.Math.Pow(2, z) * 360 - 180;
            loc.Y = 180 / System.Math.PI * System.Math.Atan(System.Math.Sinh(nY));

            return loc;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        [NotNull]
        private static OsmIndex LatLonToRealOsm(int zoomLevel, double lon, double lat)
        {
            var result = new PrecisionPoint(0, 0);
            // Rows grow southwards here: at zoom 1, latitude 0 and longitude 0 give (1, 1) after
            // flooring.
            result.X = (lon + 180) / 360 * (1 << zoomLevel);
            double l = lat * System.Math.PI / 180;
            result.Y = (1 - System.Math.Log(System.Math.Tan(l) + 1 / System.Math.Cos(l)) / System.Math.PI) *
                       (1 << (zoomLevel - 1));
            return new OsmIndex(zoomLevel, (int) System.Math.Floor(result.X), (int) System.Math.Floor(result.Y));
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static System.Collections.Generic.List<OsmIndex> GetRequiredTileIndexes(
            double pixelWidth,
            PrecisionRectangle projectedExtent)
        {
            // Chooses the zoom from the pixel width, then lists every tile between the two corner
            // indexes with both ends inclusive, columns outer and rows inner: corners (3, 5) and
            // (4, 6) give 4 tiles.
            int zoom = GetZoom(pixelWidth);

            // Get our "broad" area
            var topLeft = GetTileIndex(zoom, projectedExtent.TopLeft).GetSanitized();
            var bottomRight = GetTileIndex(zoom, projectedExtent.BottomRight).GetSanitized();

            // Pre-allocate our max possible size
            var result = new System.Collections.Generic.List<OsmIndex>((bottomRight.X - topLeft.X) * (bottomRight.Y - topLeft.Y));

            for (int x = topLeft.X; x <= bottomRight.X; x++)
            {
                for (int y = topLeft.Y; y <= bottomRight.Y; y++)
                {
                    result.Add(new OsmIndex(zoom, x, y));
                }
            }

            return result;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static int GetZoom(double pixelWidth)
        {
            pixelWidth *= 256;
            int zoomLevel = ZOOM_LEVEL;
            pixelWidth *= 1 << (zoomLevel - ZOOM_LEVEL);

            if (pixelWidth > 1 << zoomLevel)
            {
                return 0;
            }

            if (pixelWidth < 1)
            {
                return zoomLevel;
            }

            // Lowers zoomLevel to the first power of two below the scaled width, so the result is
            // the largest zoom whose GetPixelWidth is at least the input. For 1 the scaled 256
            // stops the loop at 7 and returns 18 - 7 - 1 = 10, where GetPixelWidth is 1; 1.5 gives
            // 9, whose width is 2. Widths above 1024 give 0 and below 1/256 give 18.
            while (1 << zoomLevel >= pixelWidth)
            {
                zoomLevel--;
            }

            return ZOOM_LEVEL - zoomLevel - 1;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static double GetPixelWidth(int zoom)
        {
            // Halves 1024 once per zoom level: zoom 10 gives 1, zoom 18 gives 1/256, and zero or
            // negative zoom gives 1024.
            double result = 1024;
            for (int i = 0; i < zoom; i++)
            {
                result /= 2;
            }

            return result;
        }
    }
}
