using System;
using System.Collections.Generic;
using System.IO;
using Garvelin.Common;
using Garvelin.Components.Common;
using PRITEDEX.Freedom.Settings;

namespace PRITEDEX.Freedom.DataAccess.Mappers
{
    /// <summary>
    /// Terrain heights (metres) from the GeoTIFF elevation tiles in the terrain directory.
    /// Where no tile covers a point its height is 0.
    /// </summary>
    public class TerrainMapper
    {
        private static TerrainMapper s_instance;

        private readonly List<GeoTiff> _tiles = new List<GeoTiff>();

        public static TerrainMapper Instance
        {
            get { return s_instance ?? (s_instance = new TerrainMapper(SystemSettings.Current.TerrainDirectory)); }
        }

        private TerrainMapper(string terrainDirectory)
        {
            foreach (var path in Directory.GetFiles(terrainDirectory, "*.tif"))
            {
                try
                {
                    _tiles.Add(new GeoTiff(path));
                }
                catch (Exception ex)
                {
                    Logging.Instance.LogError("Failed to open terrain file " + path, ex);
                }
            }
        }

        private GeoTiff TileAt(Location location)
        {
            foreach (var tile in _tiles)
            {
                if (tile.LatMin <= location.Latitude && location.Latitude <= tile.LatOrigin &&
                    tile.LongOrigin <= location.Longitude && location.Longitude <= tile.LongMax)
                {
                    return tile;
                }
            }
            return null;
        }

        /// <summary>
        /// The heights along the line from start to end, a pixel apart: read along one tile where
        /// a single tile holds both ends, else point by point.
        /// </summary>
        public IList<Distance> ProfileRoute(Location start, Location end)
        {
            var heights = new List<Distance>();
            var tile = TileAt(start);
            if (tile != null && tile == TileAt(end))
            {
                foreach (var value in tile.Profile(start, end))
                {
                    heights.Add(new Distance(Math.Max((short)0, value), DistanceUnit.Metres));
                }
                return heights;
            }

            var pixel = _tiles.Count > 0 ? _tiles[0].LatScale * 111000 : 100;
            var length = CalculationService.DistanceBetween(start, end);
            var bearing = CalculationService.GetBearing(start, end);
            var steps = Math.Max(1, (int)Math.Ceiling(length.Metres / pixel));
            for (int i = 0; i <= steps; i++)
            {
                var point = CalculationService.PointAtBearingFrom(start, bearing, new Distance(length.Metres * i / steps, DistanceUnit.Metres));
                var pointTile = TileAt(point);
                heights.Add(new Distance(pointTile == null ? 0 : pointTile.GetValueAtPoint(point), DistanceUnit.Metres));
            }
            return heights;
        }

        /// <summary>
        /// The highest terrain within radius of the location; found is false where no tile covers
        /// the location (no terrain data there), and the height is then 0.
        /// </summary>
        public Distance GetHighestValueInCircle(Location location, Distance radius, out bool found)
        {
            var tile = TileAt(location);
            found = tile != null;
            if (tile == null)
                return Distance.Zero;
            return new Distance(Math.Max((short)0, tile.GetHighestValueInCircle(location, radius)), DistanceUnit.Metres);
        }

        /// <summary>
        /// The highest terrain at the location and the pixels next to it (0 where no tile covers it).
        /// </summary>
        public Distance GetHighestValueAroundPoint(Location location)
        {
            var tile = TileAt(location);
            if (tile == null)
                return Distance.Zero;
            var topLeft = new Location(location.Latitude + tile.LatScale, location.Longitude - tile.LongScale);
            var bottomRight = new Location(location.Latitude - tile.LatScale, location.Longitude + tile.LongScale);
            return new Distance(Math.Max((short)0, tile.GetHighestValueInRect(topLeft, bottomRight)), DistanceUnit.Metres);
        }

        public Distance HighestPointBetween(Location start, Location end)
        {
            var highest = Distance.Zero;
            foreach (var height in ProfileRoute(start, end))
            {
                if (height > highest) highest = height;
            }
            return highest;
        }
    }
}
