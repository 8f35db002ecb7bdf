/*
 * Describes a rectangle of tile columns and rows at one zoom level, with inclusive first and last
 * bounds. An extent created with only a zoom level starts empty and grows through ExpandTo, which
 * returns a new extent and leaves this one unchanged.
 */
using Garvelin.Common;
using Garvelin.Components.Common;
using Garvelin.IO;

namespace PRITEDEX.Freedom.DataAccess.Charts
{
	public struct ZoomExtent
	{
		public static int Size = ValueTypeHelper.GetSize<ZoomExtent>();

		private readonly int _zoomLevel;
		private readonly int _firstX;
		private readonly int _lastX;
		private readonly int _firstY;
		private readonly int _lastY;

		public ZoomExtent(int zoom, int firstX, int firstY, int lastX, int lastY)
		{
			_zoomLevel = zoom;
			_firstX = firstX;
			_firstY = firstY;
			_lastX = lastX;
			_lastY = lastY;
		}

		/// <summary>
		/// First bounds start at int.MaxValue and last bounds at int.MinValue, so the first
		/// ExpandTo sets both ends to that index's X and Y; until then IsValid stays false.
		/// </summary>
		public ZoomExtent(int zoomLevel)
		{
			_zoomLevel = zoomLevel;
			_firstX = int.MaxValue;
			_lastX = int.MinValue;
			_firstY = int.MaxValue;
			_lastY = int.MinValue;
		}

		public static ZoomExtent CreateInvalidZoom()
		{
			// Zoom -1 fails IsValid, so TileCount is 0 and ContainsTile always returns false.
			return new ZoomExtent(-1);
		}

		public bool IsValid { get { return _zoomLevel >= 0 && _lastX >= _firstX && _lastY >= _firstY && _firstX >= 0 && _firstY >= 0; } }

		public int TileCount
		{
			get
			{
				if (!IsValid)
					return 0;
				return XTiles * YTiles;
			}
		}

		/// <summary>
		/// Bounds are inclusive: FirstY 3 and LastY 5 give 3 rows, while Height gives 2.
		/// </summary>
		public int YTiles { get { return _lastY - _firstY + 1; } }

		public int XTiles { get { return _lastX - _firstX + 1; } }

		public int ZoomLevel { get { return _zoomLevel; } }

		public int FirstX { get { return _firstX; } }

		public int LastX { get { return _lastX; } }

		public int FirstY { get { return _firstY; } }

		public int LastY { get { return _lastY; } }

		public int Width { get { return _lastX - _firstX; } }

		public int Height { get { return _lastY - _firstY; } }

		public bool ContainsTile(OsmIndex tile)
		{
			if (tile == null || !IsValid)
				return false;

			// A tile at another zoom level is never contained, even when its X and Y fall in
			// range.
			bool contains = tile.ZoomLevel == _zoomLevel;
			bool containsX = tile.X >= _firstX && tile.X <= _lastX;
			bool containsY = tile.Y >= _firstY && tile.Y <= _lastY;
			return contains && containsX && containsY;
		}

		public ZoomExtent ExpandTo(OsmIndex index)
		{
			// The zoom level of index is not compared; only its X and Y widen the bounds.
			var firstX = _firstX > index.X ? index.X : _firstX;
			var lastX = _lastX < index.X ? index.X : _lastX;
			var firstY = _firstY > index.Y ? index.Y : _firstY;
			var lastY = _lastY < index.Y ? index.Y : _lastY;

			return new ZoomExtent(ZoomLevel, firstX, firstY, lastX, lastY);
		}

		public override string ToString()
		{
			return string.Format("[ZoomExtent: TileCount={1}, YTiles={2}, XTiles={3}, ZoomLevel={4}, FirstX={5}, LastX={6}, FirstY={7}, LastY={8}, Width={9}, Height={10}]", IsValid, TileCount, YTiles, XTiles, ZoomLevel, FirstX, LastX, FirstY, LastY, Width, Height);
		}
	}
}
