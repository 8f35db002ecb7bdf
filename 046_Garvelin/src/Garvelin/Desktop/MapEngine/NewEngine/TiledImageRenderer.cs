/*
 * Paints a map background as a grid of tiles covering the visible world-pixel area. Paint works
 * out the tile range and a screen rectangle for each tile. DrawTile then walks the current zoom
 * level's charts: a normal tile is drawn directly, and an edge tile is built from one normal tile
 * with edge images from nearby charts layered over it, black made transparent. When no chart has
 * the tile, the code falls back to cropping a parent tile from lower zoom levels. Decoded bitmaps
 * are kept in a dictionary keyed by TileLookup and trimmed after each paint, while raw tile bytes
 * go through a lock-guarded static buffer pool.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Garvelin.Charts.Management;
using Garvelin.Common;
using Garvelin.Components.Common;
using PRITEDEX.Freedom.UI.Drawing;

namespace Garvelin.Desktop.MapEngine.NewEngine
{
	public class TiledImageRenderer : BackgroundImageRenderer
	{
		private readonly MapEngine _worldRenderer;
		/// <summary>
		/// Edge tile bitmaps turn this colour transparent so the tiles drawn beneath them show
		/// through.
		/// </summary>
		public static readonly Color TransparentTileColor = Color.Black;
		private ChartManager _chartManager;
		/// <summary>
		/// Set by each Paint to three times the visible tile count; DisposeOldestTiles trims the
		/// cache down to it.
		/// </summary>
		private int _cacheMaxSize;
		private int _loadedTiles;
		private int _reusedTiles;
		/// <summary>
		/// Copied from the coordinate convertor at the start of Paint; CurrentZoomLevel, the tile
		/// size properties and WorldToScreen all read it, so they give current results only after
		/// that assignment.
		/// </summary>
		private float _scale;

		/// <summary>
		/// Holds the last zoom level other than -1 that DrawTile saw; volatile so reads from other
		/// threads see the latest write.
		/// </summary>
		public volatile int LastZoomLevel;
		/// <summary>
		/// When not null, both chart iterators skip every chart whose Family differs from this
		/// value.
		/// </summary>
		public string LockedChartFamily;

		/// <summary>
		/// Decoded tile bitmaps owned by this renderer; evicted entries are disposed in
		/// DisposeOldestTiles. Accessed without a lock, unlike the buffer pool.
		/// </summary>
		private readonly Dictionary<TileLookup, Bitmap> _cachedTiles = new Dictionary<TileLookup, Bitmap>();
		/// <summary>
		/// Static, so every renderer instance shares this pool, and every access locks on it; the 2
		/// is only an initial capacity.
		/// </summary>
		private static readonly Queue<MapTileData> _metaBytesQueue = new Queue<MapTileData>(2);

		public TiledImageRenderer(MapEngine worldRenderer)
		{
			_worldRenderer = worldRenderer;
		}

		public int OsmZoomLevel
		{
			get { return CurrentZoomLevel.ZoomLevel; }
		}

		public ZoomLevelInfo CurrentZoomLevel
		{
			get { return _worldRenderer.ChartManager.GetZoomExtentForScale(_scale); }
		}

		/// <summary>
		/// Side length in world pixels of one tile at the current zoom, computed with FastMaths.Pow
		/// from the distance to MaxZoomInLevel plus one.
		/// </summary>
		private Size OsmZoomLevelTileSize
		{
			get
			{
				var renderTileSize = FastMaths.Pow(256, _worldRenderer.ChartManager.MaxZoomInLevel - OsmZoomLevel + 1);
				return new Size(renderTileSize, renderTileSize);
			}
		}

		private SizeF OsmZoomLevelTileSizeF
		{
			get
			{
				var renderTileSize = FastMaths.Pow(256, _worldRenderer.ChartManager.MaxZoomInLevel - OsmZoomLevel + 1);
				return new SizeF(renderTileSize, renderTileSize);
			}
		}

		protected override void Paint(Graphics graphics, AreaCoordinateConvertor coordinateConvertor)
		{
			try
			{
				graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
				// Areas that no tile covers are left light blue.
				graphics.Clear(Color.LightBlue);

				_scale = coordinateConvertor.Scale;
				_chartManager = _worldRenderer.ChartManager;

				var renderTileSize = OsmZoomLevelTileSizeF;

				var worldPixelTopLeft = coordinateConvertor.GlobalPixelBounds.Location;
				var worldPixelBottomRight = new PointF(coordinateConvertor.GlobalPixelBounds.Right, coordinateConvertor.GlobalPixelBounds.Bottom);

				// Example with a tile width of 256, left edge 300 and right edge 900: xStart = 1
				// and xCount = (int)(3.52 - 1) + 1 = 3, so columns 1 to 3 cover 256 to 1024, which
				// spans the whole view.
				var xStart = (int) (worldPixelTopLeft.X/renderTileSize.Width);
				var xCount = (int) (worldPixelBottomRight.X/renderTileSize.Width - xStart) + 1;
				var yStart = (int) (worldPixelTopLeft.Y/renderTileSize.Height);
				var yCount = (int) (worldPixelBottomRight.Y/renderTileSize.Height - yStart) + 1;

				var xMax = xStart + xCount;
				var yMax = yStart + yCount;

				// Lets the cache hold up to three full screens of tiles before eviction.
				_cacheMaxSize = (xCount*yCount)*3;

				for (var y = yStart; y < yMax; ++y)
				{
					for (var x = xStart; x < xMax; ++x)
					{
						var worldX = renderTileSize.Width*x;
						var worldY = renderTileSize.Height*y;

						var topLeft = WorldToScreen(new PointF(worldX, worldY), worldPixelTopLeft);
						var bottomRight = WorldToScreen(new PointF(worldX + renderTileSize.Width, worldY + renderTileSize.Height), worldPixelTopLeft);
						// Adjacent tiles share a world corner, so truncating both corners to the
						// same integer makes neighbours meet exactly without gaps or overlaps.
						var topLeftInt = new Point((int) topLeft.X, (int) topLeft.Y);
						var bottomRightInt = new Point((int) bottomRight.X, (int) bottomRight.Y);

						DrawTile(graphics, CurrentZoomLevel, x, y, new RectangleF(topLeftInt.X, topLeftInt.Y, (bottomRightInt.X - topLeftInt.X), (bottomRightInt.Y - topLeftInt.Y)));
					}
				}

				// Runs only after every visible tile is drawn, so the tiles just used by this
				// paint are already in the cache when it trims.
				DisposeOldestTiles();

				Console.WriteLine("Loaded tiles: {0}, reused: {1}. Max cache: {2}", _loadedTiles, _reusedTiles, _cacheMaxSize);
				// The load and reuse counters are reset after logging, so each log line reports
				// one paint.
				_loadedTiles = _reusedTiles = 0;
			}
			catch (Exception ex)
			{
				// Any failure ends the paint early and is only written to the console, leaving the
				// tiles drawn so far.
				Console.WriteLine(ex);
			}
		}

		/// <summary>
		/// Subtracts the view's world origin and multiplies by _scale. Example: a world point (600,
		/// 400), origin (500, 300) and scale 2 give the screen point (200, 200).
		/// </summary>
		private PointF WorldToScreen(PointF world, PointF worldPixelTopLeft)
		{
			var relativeWorldX = world.X - worldPixelTopLeft.X;
			var relativeWorldY = world.Y - worldPixelTopLeft.Y;
			return new PointF(relativeWorldX*_scale, relativeWorldY*_scale);
		}

		/// <summary>
		/// Borrows a byte buffer from the shared pool for this tile and returns it in finally even
		/// when drawing throws. In single-threaded painting one buffer serves every tile; a new one
		/// is allocated only when the queue is empty.
		/// </summary>
		private void DrawTile(Graphics graphics, ZoomLevelInfo activeZoom, int x, int y, RectangleF rect)
		{
			MapTileData tileData = null;
			try
			{
				if (activeZoom.ZoomLevel != -1) LastZoomLevel = activeZoom.ZoomLevel;

				// The grid x and y become the tile index at the active zoom level.
				var currentTileIndex = new OsmIndex(activeZoom.ZoomLevel, x, y);

				lock (_metaBytesQueue)
				{
					if (_metaBytesQueue.Count > 0)
					{
						tileData = _metaBytesQueue.Dequeue();
					}
				}

				if (tileData == null)
				{
					// Sized from the chart manager's tile size, 4 bytes per pixel.
					tileData = new MapTileData(_chartManager.TileSize.Width, _chartManager.TileSize.Height);
				}

				// If it's an edge tile check the previous chart and so forth...
				DrawTile(graphics, rect, activeZoom.Charts, currentTileIndex, tileData);
			}
			catch (Exception e)
			{
				Logging.Instance.LogError("MapContentView.DrawTile()", e);
			}
			finally
			{
				if (tileData != null)
				{
					lock (_metaBytesQueue)
					{
						_metaBytesQueue.Enqueue(tileData);
					}
				}
			}
		}

		/// <summary>
		/// The first eligible chart in list order decides the path: a normal tile is drawn from the
		/// cache, an edge tile goes to DrawEdgeTile, and if no chart qualifies, the parent tile is
		/// tried one zoom out.
		/// </summary>
		private void DrawTile(Graphics graphics, RectangleF rect, IList<ChartInfo> charts, OsmIndex currentTileIndex, MapTileData tileData)
		{
			IterateActiveCharts(charts, currentTileIndex,
				delegate(ChartInfo chart, int i)
				{
					if (!chart.ChartFormatProvider.IsEdgeTile(currentTileIndex)) //Normal tile
					{
						DrawStandardTileImageCached(graphics, currentTileIndex, chart, tileData, rect);
						return true;
					}

					//Edge tile
					DrawEdgeTile(graphics, rect, charts, currentTileIndex, i, tileData);
					return true;

				}, delegate
				{
					DrawZoomedOutTile(graphics, rect, currentTileIndex, currentTileIndex.ZoomOut(), tileData);
				});
		}

		/// <summary>
		/// First finds a chart where this tile is normal and draws it as the base, recording its
		/// index. Then it draws edge images backwards from the last chart of that family down to
		/// the edge chart. Example: chart 0 edge, chart 1 normal in family F, chart 2 also in F
		/// gives base 1, then edge passes over 2, 1 and 0. If no normal chart exists, the
		/// zoomed-out fallback draws the base and the reverse pass starts from the edge chart's own
		/// family.
		/// </summary>
		private void DrawEdgeTile(Graphics graphics, RectangleF rect, IList<ChartInfo> charts, OsmIndex currentTileIndex, int edgeTileChartIndex, MapTileData tileData)
		{
			var chartIndex = edgeTileChartIndex;
			IterateActiveCharts(charts, currentTileIndex,
				delegate(ChartInfo chart, int i)
				{
					if (!chart.ChartFormatProvider.IsEdgeTile(currentTileIndex)) //Normal tile -- draw that and break
					{
						DrawStandardTileImageCached(graphics, currentTileIndex, chart, tileData, rect);
						chartIndex = i;
						return true;
					}

					return false;

				}, delegate
				{
					DrawZoomedOutTile(graphics, rect, currentTileIndex, currentTileIndex.ZoomOut(), tileData);
				});

			// Iterate backwards over edge tiles
			ReverseIterateActiveCharts(charts, currentTileIndex, chart => DrawEdgeTileImageCached(graphics, currentTileIndex, chart, tileData, rect), FindLastIndexOfChartFamily(charts, chartIndex), edgeTileChartIndex);
		}

		/// <summary>
		/// Returns the highest index whose chart shares the Family of charts[chartIndex], or
		/// chartIndex itself when no later chart matches.
		/// </summary>
		private static int FindLastIndexOfChartFamily(IList<ChartInfo> charts, int chartIndex)
		{
			//Voi eri kartan tiilet olla vieri vieressä, tuli välkyntä kun haki aina viimeisimpiä. Nyt aina laitetaan ko. perheen viimeinen.
			var chartFamily = charts[chartIndex].Family;
			for (int i = 0; i < charts.Count; i++)
			{
				if (charts[i].Family == chartFamily) chartIndex = i;
			}

			return chartIndex;
		}

		private void DrawZoomedOutTile(Graphics graphics, RectangleF rect, OsmIndex originalTileIndex, OsmIndex currentTileIndex, MapTileData tileData)
		{
			if (originalTileIndex.ZoomLevel - currentTileIndex.ZoomLevel > 8)
				//jos ollaan oltu näin alhaalla, ei kannata tehdä tämän enempää zoomOutia
				return;

			if (currentTileIndex.ZoomLevel < 0)
				//-1 taso ei löydy charteista
				return;

			// Searches the chart list of the parent's zoom level, not the original level.
			var zoomOutCharts = _chartManager.GetZoomLevelCharts(currentTileIndex.ZoomLevel).Charts;


			IterateActiveCharts(zoomOutCharts, currentTileIndex,
				delegate(ChartInfo chart, int i)
				{
					if (!chart.ChartFormatProvider.IsEdgeTile(currentTileIndex)) //Normal tile
					{
						ReadInTileData(chart, currentTileIndex, tileData);
						// Crops the part of the parent tile that matches the original tile and
						// stretches it into the original screen rectangle.
						DrawZoomedOutStandardTileImage(graphics, currentTileIndex, chart, tileData, GetZoomedOutTileRect(originalTileIndex, currentTileIndex), rect);
						return true;
					}

					//Edge tile
					DrawZoomedOutEdgeTile(graphics, rect, zoomOutCharts, originalTileIndex, currentTileIndex, i, tileData);
					return true;
				},
				delegate
				{
					// If no chart has the parent tile either, recurses one more level out, keeping
					// the original index for cropping.
					DrawZoomedOutTile(graphics, rect, originalTileIndex, currentTileIndex.ZoomOut(), tileData);
				});
		}

		/// <summary>
		/// Mirrors DrawEdgeTile for a parent tile: it draws a normal base chart, then
		/// reverse-layers edge images, each cropped with GetZoomedOutTileRect and scaled into the
		/// original rectangle.
		/// </summary>
		private void DrawZoomedOutEdgeTile(Graphics graphics, RectangleF rect, IList<ChartInfo> charts, OsmIndex originalTileIndex, OsmIndex currentTileIndex, int edgeTileChartIndex, MapTileData tileData)
		{
			var chartIndex = edgeTileChartIndex;
			IterateActiveCharts(charts, currentTileIndex,
				delegate(ChartInfo chart, int i)
				{
					if (!chart.ChartFormatProvider.IsEdgeTile(currentTileIndex)) //Normal tile -- draw that and break
					{
						ReadInTileData(chart, currentTileIndex, tileData);
						DrawZoomedOutStandardTileImage(graphics, currentTileIndex, chart, tileData, GetZoomedOutTileRect(originalTileIndex, currentTileIndex), rect);
						chartIndex = i;
						return true;
					}

					return false;

				}, delegate
				{
					DrawZoomedOutTile(graphics, rect, originalTileIndex, currentTileIndex.ZoomOut(), tileData);
				});

			// Iterate backwards over edge tiles
			ReverseIterateActiveCharts(charts, currentTileIndex,
				chart =>
				{
					ReadInTileData(chart, currentTileIndex, tileData);
					DrawZoomedOutEdgeTileImage(graphics, currentTileIndex, chart, tileData, GetZoomedOutTileRect(originalTileIndex, currentTileIndex), rect);
				}, FindLastIndexOfChartFamily(charts, chartIndex), edgeTileChartIndex);
		}

		// Functor <chart, index> based iteration that skips disabled charts.
		private void IterateActiveCharts(IList<ChartInfo> charts, OsmIndex currentTileIndex, Function<ChartInfo, int, bool> funct, Procedure failureProc)
		{
			var chartFamily = LockedChartFamily;

			for (var index = 0; index < charts.Count; ++index)
			{
				ChartInfo chart = charts[index];

				if (!chart.Enabled) continue;

				if (!chart.GetExtentForZoomLevel(currentTileIndex.ZoomLevel).ContainsTile(currentTileIndex) || !chart.ChartFormatProvider.HasTile(currentTileIndex)) continue;

				if (chartFamily != null && chart.Family != chartFamily)
				{
					continue;
				}

				if (funct(chart, index))
				{
					return;
				}
			}

			failureProc();
		}

		// Functor <chart, index> with backwards based iteration that skips disabled charts.
		private void ReverseIterateActiveCharts(IList<ChartInfo> charts, OsmIndex currentTileIndex, Procedure<ChartInfo> proc, int startIndex, int endIndex)
		{
			var chartFamily = LockedChartFamily;

			for (var index = startIndex; index >= endIndex; --index)
			{
				ChartInfo chart = charts[index];

				if (!chart.Enabled) continue;

				if (!chart.GetExtentForZoomLevel(currentTileIndex.ZoomLevel).ContainsTile(currentTileIndex) || !chart.ChartFormatProvider.HasTile(currentTileIndex)) continue;

				if (chartFamily != null && chart.Family != chartFamily)
				{
					continue;
				}

				proc(chart);
			}
		}

		/// <summary>
		/// Example with zoomedTilesCount 4 and a 256-pixel tile: X = 5 gives 1.25, fraction 0.25,
		/// left 64; Y = 6 gives 1.5, top 128; width and height 256 / 4 = 64. The source rectangle
		/// is (64, 128, 64, 64) within the parent tile.
		/// </summary>
		private RectangleF GetZoomedOutTileRect(OsmIndex originalTileIndex, OsmIndex tileIndex)
		{
			var zoomedTilesCount = FastMaths.Pow2(originalTileIndex.ZoomLevel - tileIndex.ZoomLevel);

			var left = (float) originalTileIndex.X/zoomedTilesCount;
			var top = (float) originalTileIndex.Y/zoomedTilesCount;

			// Keeps only the fractional part, which is the original tile's position inside its
			// parent tile.
			left -= (int) left;
			top -= (int) top;

			var chartTileSize = _chartManager.TileSize;
			var wratio = chartTileSize.Width/zoomedTilesCount;
			var hratio = chartTileSize.Height/zoomedTilesCount;
			var drawRect = new RectangleF(chartTileSize.Width*left, chartTileSize.Height*top, wratio, hratio);
			return drawRect;
		}

		/// <summary>
		/// Fills the shared buffer for this chart and tile. On any exception it logs and sets
		/// TileByteCount to -1, so callers still go on to decode with that count.
		/// </summary>
		private static void ReadInTileData(ChartInfo chart, OsmIndex currentTileIndex, MapTileData tileData)
		{
			try
			{
				tileData.TileByteCount = chart.ChartFormatProvider.ReadTileDataThreadSafe(currentTileIndex, tileData.MetaData, tileData.TileBytes);
			}
			catch (Exception e)
			{
				Logging.Instance.LogError(string.Format("MapContentView.Draw() - Could not draw tile for chart {0} with tile index {1}", chart.MapSeries.Code, currentTileIndex), e);
				tileData.TileByteCount = -1;
			}
		}

		/// <summary>
		/// The lookup key ignores the rectangle, so one cached bitmap is scaled to whatever
		/// rectangle the current paint needs. On a miss the shared buffer is overwritten, decoded,
		/// drawn and cached.
		/// </summary>
		private void DrawStandardTileImageCached(Graphics graphics, OsmIndex currentTileIndex, ChartInfo chart, MapTileData tileData, RectangleF rect)
		{
			var tileLookup = TileLookup.FromOsmIndex(currentTileIndex, chart);
			if (_cachedTiles.ContainsKey(tileLookup))
			{
				graphics.DrawImage(_cachedTiles[tileLookup], rect);
				tileLookup.LastUsed = DateTime.Now.Ticks;
				_reusedTiles++;
			}
			else
			{
				ReadInTileData(chart, currentTileIndex, tileData);
				_cachedTiles.Add(tileLookup, DrawStandardTileImage(graphics, tileData.GetImageFormat(), rect));
				_loadedTiles++;
			}
		}

		/// <summary>
		/// The returned bitmap goes into the cache, which then owns it until DisposeOldestTiles.
		/// </summary>
		private static Bitmap DrawStandardTileImage(Graphics graphics, ImageFormat imageFormat, RectangleF displayRect)
		{
			var img = imageFormat.ToNativeBitmap(true).ToManagedBitmap();
			graphics.DrawImage(img, displayRect);
			return img;
		}

		private static Bitmap DrawStandardTileImage(Graphics graphics, Image image, RectangleF displayRect)
		{
			graphics.DrawImage(image, displayRect);
			// The `as` cast gives null when the image is not a Bitmap.
			return image as Bitmap;
		}

		private void DrawZoomedOutStandardTileImage(Graphics graphics, OsmIndex currentTileIndex, ChartInfo chart, MapTileData tileData, RectangleF drawRect, RectangleF displayRect)
		{
			var tileLookup = TileLookup.FromOsmIndex(currentTileIndex, chart);
			Bitmap image;

			if (_cachedTiles.ContainsKey(tileLookup))
			{
				image = _cachedTiles[tileLookup];
				tileLookup.LastUsed = DateTime.Now.Ticks;
				_reusedTiles++;
			}
			else
			{
				ReadInTileData(chart, currentTileIndex, tileData);

				image = tileData.GetImageFormat().ToNativeBitmap(true).ToManagedBitmap();

				_cachedTiles.Add(tileLookup, image);
				_loadedTiles++;
			}

			// Draws only the drawRect part of the cached bitmap into displayRect.
			graphics.DrawImage(_cachedTiles[tileLookup], displayRect, drawRect, GraphicsUnit.Pixel);
		}

		/// <summary>
		/// Decodes and disposes both bitmaps on each call; nothing is cached here.
		/// </summary>
		private void DrawZoomedOutStandardTileImage(Graphics graphics, ImageFormat imageFormat, RectangleF drawRect, RectangleF displayRect)
		{
			using (var bitmap = imageFormat.ToNativeBitmap(true))
			using (var img = bitmap.ToManagedBitmap())
				graphics.DrawImage(img, displayRect, drawRect, GraphicsUnit.Pixel);
		}

		private void DrawEdgeTileImageCached(Graphics graphics, OsmIndex currentTileIndex, ChartInfo chart, MapTileData tileData, RectangleF rect)
		{
			var tileLookup = TileLookup.FromOsmIndex(currentTileIndex, chart);
			if (_cachedTiles.ContainsKey(tileLookup))
			{
				var img = _cachedTiles[tileLookup];
				graphics.DrawImage(img, rect);
				tileLookup.LastUsed = DateTime.Now.Ticks;
				_reusedTiles++;
			}
			else
			{
				ReadInTileData(chart, currentTileIndex, tileData);
				_cachedTiles.Add(tileLookup, DrawEdgeTileImage(graphics, tileData.GetImageFormat(), rect));
				_loadedTiles++;
			}
		}

		/// <summary>
		/// Changes the caller's bitmap in place before drawing it at integer coordinates.
		/// </summary>
		private Bitmap DrawEdgeTileImage(Graphics graphics, Bitmap image, RectangleF displayRect)
		{
			image.MakeTransparent(TransparentTileColor);
			graphics.DrawImage(image, (int) displayRect.X, (int) displayRect.Y, (int) displayRect.Width, (int) displayRect.Height);

			return image;
		}

		private Bitmap DrawEdgeTileImage(Graphics graphics, ImageFormat imageFormat, RectangleF displayRect)
		{
			var image = imageFormat.ToNativeBitmap(true).ToManagedBitmap();
			image.MakeTransparent(TransparentTileColor);
			graphics.DrawImage(image, (int) displayRect.X, (int) displayRect.Y, (int) displayRect.Width, (int) displayRect.Height);

			return image;
		}

		/// <summary>
		/// The cache stores the already transparent bitmap, so later hits need no MakeTransparent
		/// call.
		/// </summary>
		private void DrawZoomedOutEdgeTileImage(Graphics graphics, OsmIndex currentTileIndex, ChartInfo chart, MapTileData tileData, RectangleF drawRect, RectangleF displayRect)
		{
			var tileLookup = TileLookup.FromOsmIndex(currentTileIndex, chart);
			Bitmap image;

			if (_cachedTiles.ContainsKey(tileLookup))
			{
				image = _cachedTiles[tileLookup];
				tileLookup.LastUsed = DateTime.Now.Ticks;
				_reusedTiles++;
			}
			else
			{
				ReadInTileData(chart, currentTileIndex, tileData);

				image = tileData.GetImageFormat().ToNativeBitmap(true).ToManagedBitmap();
				image.MakeTransparent(TransparentTileColor);

				_cachedTiles.Add(tileLookup, image);
				_loadedTiles++;
			}

			graphics.DrawImage(_cachedTiles[tileLookup], displayRect, drawRect, GraphicsUnit.Pixel);
		}

		/// <summary>
		/// Uncached variant: the decoded bitmaps are disposed as soon as the draw finishes.
		/// </summary>
		private void DrawZoomedOutEdgeTileImage(Graphics graphics, ImageFormat imageFormat, RectangleF drawRect, RectangleF displayRect)
		{
			using (var bitmap = imageFormat.ToNativeBitmap(true))
			using (var image = bitmap.ToManagedBitmap())
			{
				image.MakeTransparent(TransparentTileColor);
				graphics.DrawImage(image, displayRect, drawRect, GraphicsUnit.Pixel);
			}
		}

		private static TextureBrush ImageFormatToTextureBrush(ImageFormat imageFormat)
		{
			return new TextureBrush(imageFormat.ToNativeBitmap(true).ToManagedBitmap());
		}

		/// <summary>
		/// Orders keys by their LastUsed ticks and disposes and removes the lowest ones until the
		/// count is down to _cacheMaxSize. Example: 30 entries and a maximum of 27 remove 3.
		/// OrderBy buffers all keys on first enumeration, so removing entries inside the loop does
		/// not disturb it.
		/// </summary>
		private void DisposeOldestTiles()
		{
			var sortedKeys = _cachedTiles.Keys.OrderBy(k => k.LastUsed);

			var itemCount = _cachedTiles.Count - _cacheMaxSize;
			var i = 0;

			if (itemCount <= 0)
				return;

			foreach (var tile in sortedKeys)
			{
				_cachedTiles[tile].Dispose();
				_cachedTiles.Remove(tile);
				if (++i >= itemCount)
					return;
			}
		}

		/// <summary>
		/// A reusable buffer for one raw tile read: MetaData has the format's fixed size, TileBytes
		/// has 4 bytes per tile pixel, and TileByteCount holds the length returned by the last
		/// read.
		/// </summary>
		private sealed class MapTileData
		{
			public readonly byte[] MetaData = new byte[ImageFormat.MapTileFormatMetaSizeBytes];
			public readonly byte[] TileBytes;

			public int TileByteCount;

			public MapTileData(int tileWidth, int tileHeight)
			{
				TileBytes = new byte[tileWidth*tileHeight*4];
				Console.WriteLine("\t\t\t--- New MapTileData()");
			}

			public ImageFormat GetImageFormat()
			{
				// Passes the count from the last read, which is -1 after a failed read.
				return ImageFormat.FromBytes(MetaData, TileBytes, TileByteCount);
			}
		}
	}
}
