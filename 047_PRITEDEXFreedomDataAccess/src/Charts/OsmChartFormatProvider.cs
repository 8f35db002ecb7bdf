/*
 * Serves the tiles of one OSM-style map series from a keyed archive named after the series code,
 * and builds the list of tiles needed to draw a projected rectangle. The constructor locates the
 * archive under the chart directories and opens it. The GetTileStream and ReadTileDataThreadSafe
 * methods read from that archive and throw while it is closed. GetTiles works through every OSM
 * series as a chain of fallbacks: each provider adds the tiles it has at the current zoom. Tiles
 * still needed are then swapped for their parents one zoom level out at half the scale, until all
 * are covered or the scale reaches zero.
 */
using System.Collections.Generic;
using System.IO;
using Garvelin.Common;
using Garvelin.Components.Common;
using Garvelin.IO.Archive;
using Garvelin.Security.ArchiveReader;
using PRITEDEX.Freedom.Domain;

namespace PRITEDEX.Freedom.DataAccess.Charts
{
	public class OsmChartFormatProvider : IChartProvider, System.IDisposable
	{
		public OsmChartFormatProvider([NotNull]MapSeries series)
		{
			_series = series;

			// The first chart directory whose code folder holds Code.abxa wins; when none does,
			// the path keeps the last directory's candidate and OpenChartConnection leaves the
			// archive closed.
			foreach (string chartDirPath in MapSeriesReader.ChartDirectories)
			{
				var codeDir = Path.Combine(chartDirPath, _series.Code);
				_chartArchivePath = Path.Combine(codeDir, series.Code + ".abxa");
				if (File.Exists(_chartArchivePath))
					break;
			}

			_archiveKeyProvider = new ChartArchiveKeyProvider();

			OpenChartConnection();
		}

		public Stream GetTileStream(int x, int y, int zoom)
		{
			OsmIndex index = new OsmIndex(zoom, x, y);
			return GetTileStream(index);
		}

		[NotNull]
		public IList<MapTileInfo> GetTiles(double pixelWidth, [NotNull]PrecisionRectangle projectedExtent)
		{
			var tiles = SphericalMercator.GetRequiredTileIndexes(pixelWidth, projectedExtent);
			var output = new List<MapTileInfo>(tiles.Count);

			double minPixelWidth = SphericalMercator.GetPixelWidth(SphericalMercator.GetZoom(pixelWidth)); //the "base" pixel width we will be drawing at.
			// How far the requested pixel width is from the base width of the chosen zoom: a
			// requested 1.5 m against a base of 1.2 m gives 1.25.
			float scaleFactor = (float)(pixelWidth / minPixelWidth);

			var providers = GetRelatedProvider(ChartProviderFactory.AllMapSeries);

			bool loadComplete = false;
			// Each pass that leaves tiles uncovered moves one zoom out and halves scaleFactor
			// (1.0, 0.5, 0.25 and so on); halving a positive float eventually reaches zero, which
			// ends the loop even if some area is never covered.
			while (!loadComplete && scaleFactor > 0)
			{
				for (int i = 0; !loadComplete && i < providers.Count; i++)
				{
					var prov = providers[i] as OsmChartFormatProvider;
					if (prov != null)
					{
						// Providers share the tiles list: a provider nulls the tiles it fully
						// covers, so later providers and the next zoom level skip them.
						loadComplete = prov.LoadMissingTiles(minPixelWidth, tiles, output, scaleFactor);
					}
				}
				if (!loadComplete)
				{
					var newIndexes = new List<OsmIndex>();
					for (int i = 0; i < tiles.Count; i++)
					{
						if (tiles[i] != null)
						{
							// Tiles still needed are replaced by their parents, and children that
							// share a parent collapse to one index.
							var parentIndex = tiles[i].ZoomOut();
							if (!newIndexes.Contains(parentIndex))
								newIndexes.Add(parentIndex);
						}
					}
					tiles = newIndexes;
					scaleFactor /= 2;
				}
			}

			//output was filled lowest scale -> highest scale, we want to draw in the opposite direction.
			output.Reverse();

			return output;
		}

		public int MapSeriesId { get { return _series.Id; } }

		public void CloseChartConnection()
		{
			if (_chartArchive != null)
			{
				_chartArchive.Dispose();
				_chartArchive = null;
			}
		}

		public void OpenChartConnection()
		{
			// Opening is skipped when the archive file is absent or already open, so a second call
			// does nothing.
			if (_chartArchive == null && File.Exists(_chartArchivePath))
			{
				_chartArchive = SecuredArchiveFactory.OpenKeyedArchive<OsmIndex>(_chartArchivePath, _archiveKeyProvider, true);
			}
		}

		public Stream GetTileStream(long tileIndex)
		{
			if (_chartArchive == null)
				throw new System.InvalidOperationException("Cannot retrieve data as chart stream is not open.");
			OsmIndex index = OsmIndex.FromIndex(tileIndex);
			return _chartArchive.GetStream(index);
		}

		public Stream GetTileStream(OsmIndex index)
		{
			if (_chartArchive == null)
				throw new System.InvalidOperationException("Cannot retrieve data as chart stream is not open.");
			return _chartArchive.GetStream(index);
		}

		public byte[] ReadTileDataThreadSafe(OsmIndex index, byte[] headerBytes)
		{
			// Locks on this provider so concurrent readers of the same archive do not interleave
			// reads; the header goes into the caller's buffer and the rest of the tile stream is
			// returned.
			lock (this)
			{
				var stream = GetTileStream(index);
				if (stream.Read(headerBytes, 0, headerBytes.Length) != headerBytes.Length)
					throw new IOException("Unexpected end of stream");

				byte[] tile = new byte[stream.Length - headerBytes.Length];
				if (stream.Read(tile, 0, tile.Length) != tile.Length)
					throw new IOException("Unexpected end of stream2");

				stream.Dispose();

				return tile;
			}
		}

		public int ReadTileDataThreadSafe(OsmIndex index, byte[] headerBytes, byte[] tileBytes)
		{
			lock (this)
			{
				var stream = GetTileStream(index);
				if (stream.Read(headerBytes, 0, headerBytes.Length) != headerBytes.Length)
					throw new IOException("Unexpected end of stream");

				// tileBytes must hold at least the stream length minus the header length; the
				// number of tile bytes read is returned, so one buffer can be reused across tiles.
				int dataSize = (int)stream.Length - headerBytes.Length;
				if (stream.Read(tileBytes, 0, dataSize) != dataSize)
					throw new IOException("Unexpected end of stream2");

				stream.Dispose();

				return dataSize;
			}
		}

		public bool HasTile(OsmIndex tileIndex)
		{
			return _archiveKeyProvider.ContainsKey(tileIndex);
		}

		public bool IsEdgeTile(OsmIndex tileIndex)
		{
			// A tile counts as an edge when any of its eight neighbours is missing from this
			// series' archive keys.
			return !HasTile(tileIndex.MoveUp()) ||
				   !HasTile(tileIndex.MoveDown()) ||
				   !HasTile(tileIndex.MoveLeft()) ||
				   !HasTile(tileIndex.MoveRight()) ||
				   !HasTile(tileIndex.MoveUpLeft()) ||
				   !HasTile(tileIndex.MoveUpRight()) ||
				   !HasTile(tileIndex.MoveDownLeft()) ||
				   !HasTile(tileIndex.MoveDownRight());
		}

		public void Dispose()
		{
			CloseChartConnection();
		}

		public override string ToString()
		{
			return string.Format("Series: {0}, Tiles: {1}", _series.Code, _archiveKeyProvider.KeyCount);
		}

		#region Private methods

		/// <summary>
		/// Returns true only when every remaining tile exists in this archive and none is an edge.
		/// Present tiles are always added to the output; a non-edge tile is then set to null so
		/// nothing looks for it again, while missing and edge tiles stay listed so other providers
		/// and coarser zoom levels can fill in around them.
		/// </summary>
		private bool LoadMissingTiles(double pixelWidth, List<OsmIndex> requiredTiles, List<MapTileInfo> tilesOutput, float scaleFactor)
		{
			bool complete = true;
			for (int i = 0; i < requiredTiles.Count; i++)
			{
				var tile = requiredTiles[i];
				if (tile != null)
				{
					if (!_archiveKeyProvider.ContainsKey(tile))
					{
						complete = false;
					}
					else if (!AddTile(tile, tilesOutput, pixelWidth, scaleFactor))
					{
						requiredTiles[i] = null;
					}
					else
					{
						complete = false;
					}
				}
			}
			return complete;
		}

		private bool AddTile(OsmIndex tileIndex, List<MapTileInfo> tilesOutput, double pixelWidth, float scaleFactor)
		{
			var coords = SphericalMercator.GetProjectedCoordinate(tileIndex);

			// The key provider's edge test decides both the flag stored on the tile and whether
			// the tile stays on the required list.
			bool hasNeighbor = _archiveKeyProvider.IsEdgeTile(tileIndex);

			// Width and height are 256 pixels at pixelWidth metres each; the height is negative
			// because projected Y decreases down the tile.
			tilesOutput.Add(new MapTileInfo(_series.Id, tileIndex.ToIndex(), (float)coords.X, (float)coords.Y,
				(float)(256 * pixelWidth), (float)(-256 * pixelWidth),
				_chartArchivePath, hasNeighbor, 256, scaleFactor));

			return hasNeighbor;
		}

		[NotNull]
		private List<IChartProvider> GetRelatedProvider(List<MapSeries> allCharts)
		{
			List<MapSeries> osmCharts = new List<MapSeries>(allCharts.Count);
			for (int i = 0; i < allCharts.Count; i++)
			{
				var chart = allCharts[i];
				if (chart.ChartProvider == ChartProviderType.Osm)
					osmCharts.Add(chart);
			}

			// Series sharing this series' projection sort first, then a smaller top-left Y, then
			// for equal Y a larger top-left X; GetTiles asks providers for tiles in this order.
			osmCharts.Sort((chart1, chart2) =>
			{
				if (chart1.ProjectionId != chart2.ProjectionId)
				{
					if (chart1.ProjectionId == _series.ProjectionId)
						return int.MinValue;
					if (chart2.ProjectionId == _series.ProjectionId)
						return int.MaxValue;
				}
				if (chart1.Extent.TopLeft.Y < chart2.Extent.TopLeft.Y)
					return -1;
				if (chart1.Extent.TopLeft.Y == chart2.Extent.TopLeft.Y)
				{
					if (chart1.Extent.TopLeft.X > chart2.Extent.TopLeft.X)
						return -1;
					if (chart1.Extent.TopLeft.X == chart2.Extent.TopLeft.X)
						return 0;
				}
				return 1;
			});

			var output = new List<IChartProvider>(osmCharts.Count);
			for (int i = 0; i < osmCharts.Count; i++)
			{
				// Providers come from ChartProviderFactory; GetTiles uses only those that turn out
				// to be OsmChartFormatProvider.
				output.Add(ChartProviderFactory.GetChartProvider(osmCharts[i], ChartProviderFactory.AllMapSeries));
			}
			return output;
		}

		#endregion

		private readonly ChartArchiveKeyProvider _archiveKeyProvider;
		[NotNull]
		private readonly string _chartArchivePath;
		[NotNull]
		private readonly MapSeries _series;
		[CanBeNull]
		private IKeyedArchiveReader<OsmIndex> _chartArchive;

		public ChartArchiveKeyProvider KeyProvider { get { return _archiveKeyProvider; } }
	}
}
