/*
 * Holds one map group's tile grid: a fixed-layout header with the version, the column and row
 * counts, the projected top-left corner, metres per pixel and the tile size, plus a column-major
 * matrix of tile indexes. FromFile and Save share one binary layout. It is the header struct's raw
 * bytes followed by ArrayDimensionX * ArrayDimensionY ints, with every row of column 0 first. The
 * internal constructor builds the matrix from per-tile pixel positions, while the other
 * constructors take a ready matrix. IsValid accepts only a present matrix with header version 1.
 */
using System;
using System.Drawing;
using System.IO;
using Garvelin.Common;
using Garvelin.Components.Common;
using PRITEDEX.Freedom.Domain;

namespace PRITEDEX.Freedom.DataAccess.Charts
{
	[Serializable]
	[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential)]
	public struct MapGroupInfoV1
	{
		private const int CURRENT_CHART_DATA_VERSION = 1;

		/// <summary>
		/// Metres per pixel come from the first entry, so data must not be empty. Each entry lands
		/// in the cell found by integer-dividing its pixel offset by tileSize: XPixel 600 with
		/// 256-pixel tiles gives column 2. Cells that no entry reaches stay 0, which GetMapTiles
		/// treats as empty, and a later entry for the same cell overwrites an earlier one.
		/// </summary>
		internal MapGroupInfoV1(int xTiles, int yTiles, int tileSize, PrecisionPoint topLeft, System.Collections.Generic.List<ChartUpgradeHelper.MapTileData.ExtendedTileData> data)
		{
			_metaData = new MapGroupMetaData();
			_metaData.TileSize = tileSize;
			_metaData.ProjectionTop = (float)topLeft.Y;
			_metaData.ProjectionLeft = (float)topLeft.X;
			_metaData.MetersPerPixelX = (float)data[0].MetersPerPixelX;
			_metaData.MetersPerPixelY = (float)data[0].MetersPerPixelY;
			InfoMatrix = new int[xTiles][];
			for (int i = 0; i < InfoMatrix.Length; i++)
			{
				InfoMatrix[i] = new int[yTiles];
			}

			for (int i = 0; i < data.Count; i++)
			{
				var tileData = data[i];

				var tileX = tileData.XPixel / tileSize;
				var tileY = tileData.YPixel / tileSize;

				InfoMatrix[tileX][tileY] = tileData.Id;
			}
			_metaData.ArrayDimensionX = xTiles;
			_metaData.ArrayDimensionY = yTiles;
			_metaData.Version = CURRENT_CHART_DATA_VERSION;
		}

		/// <summary>
		/// Used by FromFile to pair a header read from disk with its matrix; no version is set
		/// here, so IsValid reflects the file's own version.
		/// </summary>
		private MapGroupInfoV1(MapGroupMetaData metaData, int[][] indexes)
		{
			_metaData = metaData;
			InfoMatrix = indexes;
		}

		public MapGroupInfoV1(int xTiles, int yTiles, int tileSize, PrecisionPoint topLeft, SizeF pixelSize, int[][] indexes)
		{
			_metaData = new MapGroupMetaData
							{
								ArrayDimensionX = xTiles,
								ArrayDimensionY = yTiles,
								MetersPerPixelX = pixelSize.Width,
								MetersPerPixelY = pixelSize.Height,
								ProjectionLeft = (float)topLeft.X,
								ProjectionTop = (float)topLeft.Y,
								TileSize = tileSize,
								Version = CURRENT_CHART_DATA_VERSION
							};
			InfoMatrix = indexes;
		}

		public bool IsValid
		{
			get
			{
				// A file written with another version still loads through FromFile but reports
				// false here.
				return InfoMatrix != null && _metaData.Version == CURRENT_CHART_DATA_VERSION;
			}
		}

		public float Left { get { return _metaData.ProjectionLeft; } }
		public float Top { get { return _metaData.ProjectionTop; } }
		public float MetersPerPixelX { get { return _metaData.MetersPerPixelX; } }
		public float MetersPerPixelY { get { return _metaData.MetersPerPixelY; } }
		public int TileSize { get { return _metaData.TileSize; } }

		[NotNull]
		public PrecisionRectangle Extent
		{
			get
			{
				// The far corner adds whole tiles: 10 columns of 256 pixels at 2 m per pixel put
				// the right edge 5120 m east of Left, and a negative MetersPerPixelY places the
				// bottom below Top.
				return new PrecisionRectangle(Left, Top, Left + MetersPerPixelX * TileSize * _metaData.ArrayDimensionX, Top + MetersPerPixelY * TileSize * _metaData.ArrayDimensionY);
			}
		}

		public int ArrayDimensionX { get { return _metaData.ArrayDimensionX; } }
		public int ArrayDimensionY { get { return _metaData.ArrayDimensionY; } }

		public static MapGroupInfoV1 FromFile(string path)
		{
			unsafe
			{
				using (Stream input = File.OpenRead(path))
				{
					// The whole file is read into memory before the header is overlaid on the
					// start of the buffer.
					byte[] data = new byte[input.Length];
					input.Read(data, 0, data.Length);

					if (data.Length < sizeof(MapGroupMetaData))
					{
						throw new ArgumentException("Specified file is invalid");
					}
					fixed (byte* metaDataPtr = &data[0])
					{
						var metaData = (MapGroupMetaData*)metaDataPtr;

						int ay = metaData->ArrayDimensionY;
						int ax = metaData->ArrayDimensionX;

						// The size must match the header's grid exactly: with 3 columns and 4 rows
						// the file holds the header plus 48 bytes.
						if (data.Length != sizeof(MapGroupMetaData) + ax * ay * sizeof(int))
						{
							throw new ArgumentException("Specified file is invalid");
						}

						int[][] indexes = new int[ax][];
						// Matrix ints start right after the header and are read column by column,
						// the same order Save writes them in.
						int* p = (int*)&metaDataPtr[sizeof(MapGroupMetaData)];
						for (int i = 0; i < indexes.Length; i++)
						{
							indexes[i] = new int[ay];
							for (int j = 0; j < indexes[i].Length; j++)
							{
								indexes[i][j] = *p++;
							}
						}

						return new MapGroupInfoV1(*metaData, indexes);
					}
				}
			}
		}

		public void Save(string path)
		{
			unsafe
			{
				// The buffer is sized exactly as FromFile checks, as the header followed by one
				// int per cell.
				byte[] data = new byte[sizeof(MapGroupMetaData) + _metaData.ArrayDimensionX * _metaData.ArrayDimensionY * sizeof(int)];

				fixed (byte* dataPtr = &data[0])
				{
					var metaData = (MapGroupMetaData*)dataPtr;

					*metaData = _metaData;

					int* p = (int*)&dataPtr[sizeof(MapGroupMetaData)];
					for (int x = 0; x < _metaData.ArrayDimensionX; x++)
					{
						for (int y = 0; y < _metaData.ArrayDimensionY; y++)
						{
							(*p++) = InfoMatrix[x][y];
						}
					}
				}

				// FileMode.Create replaces any existing file at the path.
				using (var output = File.Open(path, FileMode.Create))
				{
					output.Write(data, 0, data.Length);
				}
			}
		}

		public int GetTileIndex(int x, int y)
		{
			// Indexed column first; a cell outside the matrix throws instead of reading as empty.
			return InfoMatrix[x][y];
		}

		/// <summary>
		/// Field order defines the header layout that FromFile and Save share, so reordering or
		/// adding fields changes the file format.
		/// </summary>
		struct MapGroupMetaData
		{
			public int Version;
			public int ArrayDimensionX;
			public int ArrayDimensionY;
			public float ProjectionTop;
			public float ProjectionLeft;
			public float MetersPerPixelX;
			public float MetersPerPixelY;
			public int TileSize;
		}

		private readonly int[][] InfoMatrix;
		private readonly MapGroupMetaData _metaData;
	}
}
