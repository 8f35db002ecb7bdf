/*
 * Turns a projected rectangle into the list of map tiles that one tile-grid map group holds under
 * it. The constructor either loads the group's grid through ChartUpgradeHelper or, when PathId is
 * -1, builds an empty placeholder grid, then keeps the series archive path and a scale factor.
 * GetMapTiles maps the rectangle's two corners to clamped grid cells with GetArrayIndex and walks
 * every cell between them, emitting a MapTileInfo for each cell whose stored index is positive.
 */
using System.Collections.Generic;
using System.Drawing;
using Garvelin.Common;
using Garvelin.Components.Common;
using PRITEDEX.Freedom.Domain;

namespace PRITEDEX.Freedom.DataAccess.Charts
{
	public class MapGroupInfoHelper
	{
		public readonly double ScaleFactor;
		public readonly int SeriesId;

		public MapGroupInfoHelper([NotNull] MapSeries series, [NotNull] IMapGroup group, [NotNull] string rootDir)
		{
			if (group.PathId == -1)
			{
				// Placeholder grid with zero columns and rows; GetArrayIndex then clamps every
				// corner to -1, so GetMapTiles returns an empty list for this group.
				_mapGroupInfo = new MapGroupInfoV1(0, 0, 256, new PrecisionPoint(double.MinValue, double.MinValue), new SizeF((float)group.PixelWidthInMetres, (float)group.PixelHeightInMetres), new int[0][]);
			}
			else
			{
				_mapGroupInfo = ChartUpgradeHelper.LoadMapGroup(rootDir, group);
			}

			_archivePath = ChartUpgradeHelper.GenerateMapGroupArchivePath(rootDir, series);
			// Ratio of the group's pixel width to the one stored in the grid; for the placeholder
			// it is about 1, since both come from PixelWidthInMetres.
			ScaleFactor = group.PixelWidthInMetres / MetersPerPixel;
			SeriesId = series.Id;
		}

		public float MetersPerPixel { get { return _mapGroupInfo.MetersPerPixelX; } }

		public int TileSize { get { return _mapGroupInfo.TileSize; } }

		[NotNull]
		public PrecisionRectangle Extent { get { return _mapGroupInfo.Extent; } }

		[NotNull]
		public IList<MapTileInfo> GetMapTiles([NotNull] PrecisionRectangle projectionExtent)
		{
			// Offsets are measured from the grid's top-left corner, with Y taken as Top minus y so
			// that points south of Top give positive offsets.
			Point begIndex = GetArrayIndex(projectionExtent.TopLeft.X - _mapGroupInfo.Left, _mapGroupInfo.Top - projectionExtent.TopLeft.Y);
			Point endIndex = GetArrayIndex(projectionExtent.BottomRight.X - _mapGroupInfo.Left, _mapGroupInfo.Top - projectionExtent.BottomRight.Y);

			// Only the end corner is checked: after clamping, a negative cell can only come from a
			// grid with no columns or rows.
			if (endIndex.X < 0 || endIndex.Y < 0)
			{
				return new List<MapTileInfo>();
			}

			List<MapTileInfo> tiles = new List<MapTileInfo>();
			for (int x = begIndex.X; x <= endIndex.X; x++)
			{
				for (int y = begIndex.Y; y <= endIndex.Y; y++)
				{
					int tileIndex = _mapGroupInfo.GetTileIndex(x, y);
					// A stored index of zero or less marks a cell with no tile.
					if (tileIndex > 0)
					{
						Size tileSize = new Size(_mapGroupInfo.TileSize, _mapGroupInfo.TileSize);
						// The tile origin is the grid origin plus whole tiles of TileSize pixels,
						// and the tile is flagged when it sits in the outermost row or column of
						// the grid.
						tiles.Add(new MapTileInfo(SeriesId, tileIndex,
												  _mapGroupInfo.Left + _mapGroupInfo.TileSize * x * _mapGroupInfo.MetersPerPixelX, _mapGroupInfo.Top + _mapGroupInfo.TileSize * y * _mapGroupInfo.MetersPerPixelY,
												  _mapGroupInfo.MetersPerPixelX * tileSize.Width, _mapGroupInfo.MetersPerPixelY * tileSize.Height,
												  _archivePath, x == 0 || y == 0 || x == _mapGroupInfo.ArrayDimensionX - 1 || y == _mapGroupInfo.ArrayDimensionY - 1, _mapGroupInfo.TileSize, ScaleFactor));
					}
				}
			}

			return tiles;
		}

		#region Private methods

		private Point GetArrayIndex(double projectedX, double projectedY)
		{
			// Each cell spans MetersPerPixel * TileSize metres: with 2 m pixels and 256-pixel
			// tiles, an offset of 1300 m gives column 1300 / 512 = 2 after truncation. The Y
			// divisor negates MetersPerPixelY, so a negative stored value turns a positive
			// southward offset into a non-negative row.
			int x = (int)(projectedX / (_mapGroupInfo.MetersPerPixelX * _mapGroupInfo.TileSize));
			int y = (int)(projectedY / ((-_mapGroupInfo.MetersPerPixelY) * _mapGroupInfo.TileSize));

			// Results are clamped into the grid, so a rectangle larger than the group still yields
			// valid cells.
			if (x < 0)
				x = 0;
			if (x >= _mapGroupInfo.ArrayDimensionX)
				x = _mapGroupInfo.ArrayDimensionX - 1;

			if (y < 0)
				y = 0;
			if (y >= _mapGroupInfo.ArrayDimensionY)
				y = _mapGroupInfo.ArrayDimensionY - 1;

			return new Point(x, y);
		}

		#endregion

		private readonly string _archivePath;
		private readonly MapGroupInfoV1 _mapGroupInfo;
	}
}
