/*
 * Reads a GeoTIFF raster of 16-bit samples and answers point, rectangle, circle and line-profile
 * queries by latitude and longitude. The constructor opens the file and keeps the stream and
 * reader open for the object's lifetime. It loads the first image directory into _tags, then reads
 * the per-row strip offsets, the GeoKey directory, the tie point and the pixel scale, and from
 * these derives the origin, scale and extent. Each query turns a location into a row index (x,
 * from latitude) and a column index (y, from longitude), then reads at the row's strip offset plus
 * two bytes per column, under _fileStreamLock.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using Garvelin.Components.Common;

namespace PRITEDEX.Freedom.DataAccess
{
	/// <summary>
	/// One GeoKey entry, holding four 16-bit values in the order the constructor reads them.
	/// </summary>
	internal struct GeoTiffTag
	{
		public GeoTagId id;
		public GeoTagLocation location;
		public ushort count;
		public ushort offset;

		public override string ToString()
		{
			return id.ToString() + " " + location.ToString();
		}
	}

	/// <summary>
	/// One 12-byte image directory entry. data holds the value itself when it fits in four bytes,
	/// and otherwise the file position of the values; the constructor reads it one way or the other
	/// depending on the tag.
	/// </summary>
	internal struct TiffTag
	{
		public TiffTagId id;
		public TiffDataType dataType;
		public uint count;
		public uint data;

		public override string ToString()
		{
			return id.ToString() + " " + dataType.ToString();
		}
	}

	internal class GeoTiff
	{
		private const short tiffVersion = 42;
		private readonly string _filename;
		/// <summary>
		/// File position of each image row's samples, indexed by the row number x that the queries
		/// compute from latitude.
		/// </summary>
		private readonly uint[] _stripOffsets;
		/// <summary>
		/// Six doubles from the tie point tag; elements 3 and 4 are the longitude and latitude of
		/// the raster's top-left corner.
		/// </summary>
		private readonly double[] _tiePoint;
		private readonly double[] _pixelScale;
		private readonly double _latOrigin;
		private readonly double _longOrigin;
		/// <summary>
		/// Southern edge, derived from the origin, scale and row count; _longMax is the matching
		/// eastern edge.
		/// </summary>
		private readonly double _latMin;
		private readonly double _longMax;
		private readonly double _latScale;
		private readonly double _longScale;
		private readonly uint _latPixelCount;
		private readonly uint _longPixelCount;
		private readonly FileStream _fs;
		private readonly BinaryReader _br;

		private readonly Dictionary<TiffTagId, TiffTag> _tags = new Dictionary<TiffTagId, TiffTag>();
		private readonly Dictionary<GeoTagId, GeoTiffTag> _geoTags = new Dictionary<GeoTagId, GeoTiffTag>();

		public GeoTiff(string path)
		{
			_filename = path;
			_fs = File.OpenRead(_filename);
			_br = new BinaryReader(_fs);


			// BinaryReader always reads little-endian, so the header and every value below are
			// only read correctly from a little-endian file; byteOrder and tiffVersion are read to
			// move past the header and are not checked.
			var byteOrder = _br.ReadInt16();
			var tiffVersion = _br.ReadInt16();
			var offset = _br.ReadUInt32();
			_fs.Seek(offset, SeekOrigin.Begin);
			// The first directory starts at the header's offset, with a 16-bit entry count
			// followed by 12-byte entries; Add throws if a tag id repeats.
			var tagCount = _br.ReadInt16();
			for (var i = 0; i < tagCount; i++)
			{
				TiffTag tag;
				tag.id = (TiffTagId)_br.ReadUInt16();
				tag.dataType = (TiffDataType)_br.ReadUInt16();
				tag.count = _br.ReadUInt32();
				tag.data = _br.ReadUInt32();
				_tags.Add(tag.id, tag);
			}

			// The offset of a following directory is read but not followed, so only the first
			// image is loaded.
			uint nextTagOffset = _br.ReadUInt32();

			// Get Dimensions of dataset
			_longPixelCount = _tags[TiffTagId.ImageWidth].data;
			_latPixelCount = _tags[TiffTagId.ImageLength].data;

			// ByteCounts is different from StripOffsets, but we only have 1 value in ByteCounts, so we don't really need it

			// Get Offset values for each line
			_stripOffsets = new uint[_tags[TiffTagId.StripOffsets].count];
			// Seek to position specified in tag
			_fs.Seek(_tags[TiffTagId.StripOffsets].data, SeekOrigin.Begin);
			// The tag's data is used as the position of count 32-bit offsets, one per row, which
			// the queries index directly by row.
			for (var iStripOffset = 0; iStripOffset < _stripOffsets.Length; iStripOffset++)
			{
				_stripOffsets[iStripOffset] = _br.ReadUInt32();
			}

			// Get GeoValues
			_fs.Seek(_tags[TiffTagId.GeoKeyDirectoryTag].data, SeekOrigin.Begin);

			// The directory header is four 16-bit values, of which only the key count is used;
			// each key then takes four more 16-bit values.
			var keyDirectoryVersion = _br.ReadUInt16();
			var keyRevision = _br.ReadUInt16();
			var minorRevision = _br.ReadUInt16();
			var numberOfKeys = _br.ReadUInt16();
			for (var i = 0; i < numberOfKeys; i++)
			{
				GeoTiffTag tag;
				tag.id = (GeoTagId)_br.ReadUInt16();
				tag.location = (GeoTagLocation)_br.ReadUInt16();
				tag.count = _br.ReadUInt16();
				tag.offset = _br.ReadUInt16();
				_geoTags.Add(tag.id, tag);
			}

			//Get Geo tie points values
			_tiePoint = new Double[6];
			_fs.Seek(_tags[TiffTagId.GeoTiePoints].data, SeekOrigin.Begin);
			// Reads as many doubles as the tag's count into an array sized for one tie point of
			// six values.
			for (var iTiePoint = 0; iTiePoint < _tags[TiffTagId.GeoTiePoints].count; iTiePoint++)
			{

				_tiePoint[iTiePoint] = _br.ReadDouble();
			}

			//Get Geo pixel scale values
			_pixelScale = new Double[3];
			_fs.Seek(_tags[TiffTagId.GeoPixelScale].data, SeekOrigin.Begin);
			for (var iPixelScale = 0; iPixelScale < _tags[TiffTagId.GeoPixelScale].count; iPixelScale++)
			{

				_pixelScale[iPixelScale] = _br.ReadDouble();
			}

			_latOrigin = _tiePoint[4];
			_longOrigin = _tiePoint[3];

			_latScale = _pixelScale[1];
			_longScale = _pixelScale[0];

			// Example: origin latitude 52.0 and longitude -3.0, scale 0.001 and a 2000 by 1000
			// pixel image give LatMin 52.0 - 0.001*1000 = 51.0 and LongMax -3.0 + 0.001*2000 =
			// -1.0; latitude falls down the rows and longitude rises along them.
			_latMin = _latOrigin - (_latScale * _latPixelCount);
			_longMax = _longOrigin + (_longScale * _longPixelCount);
		}

		/// <summary>
		/// Guards each seek-and-read pair, since all queries move the same stream position.
		/// </summary>
		private object _fileStreamLock = new object();

		public double LatOrigin { get { return _latOrigin; } }

		public double LongOrigin { get { return _longOrigin; } }

		public double LatMin { get { return _latMin; } }

		public double LongMax { get { return _longMax; } }

		public double LongScale { get { return _longScale; } }

		public double LatScale { get { return _latScale; } }

		public uint LatPixelCount { get { return _latPixelCount; } }

		public uint LongPixelCount { get { return _longPixelCount; } }

		/// <summary>
		/// Returns 0 when the row is past the last strip, when the byte position is past the end of
		/// the file, or when the sample is -32767 or -32768. Example: with the origin and scale
		/// above, latitude 51.9 gives row round(0.1/0.001) = 100, and longitude -2.5 gives column
		/// |round(-0.5/0.001)| = 500, read at _stripOffsets[100] + 1000.
		/// </summary>
		public short GetValueAtPoint(Location location)
		{
			uint x = (uint)Math.Abs(Math.Round((LatOrigin - location.Latitude) / _latScale, 0));
			uint y = (uint)Math.Abs(Math.Round((LongOrigin - location.Longitude) / _longScale, 0));

			if (x > _stripOffsets.Length - 1)
				return 0;

			if (_stripOffsets[x] + y * 2 > _fs.Length)
				return 0;
			short value = 0;

			lock (_fileStreamLock)
			{
				_fs.Seek(_stripOffsets[x] + y * 2, SeekOrigin.Begin);
				value = _br.ReadInt16();
			}

			// This line if for smoothing edges
			// saw some -32768's that need to be transformed to 0
			if (value <= -32767)
			{
				value = 0;
			}

			return value;
		}

		/// <summary>
		/// Returns the largest sample in the rows from the top-left latitude to the bottom-right
		/// latitude, inclusive, and the columns from the top-left longitude up to, but not
		/// including, the bottom-right one. Only the bottom-right corner is range-checked.
		/// </summary>
		public short GetHighestValueInRect(Location locTopLeft, Location locBottomRight, Location locCentre = null,
			Distance? maxDistance = null)
		{
			if (locTopLeft == null || locBottomRight == null)
				return 0;

			// These refer to the same objects as the arguments, so the swaps below also change the
			// caller's locations.
			Location tTopLeft = locTopLeft;
			Location tBottomRight = locBottomRight;

			// After both swaps the top-left holds the smaller longitude and the larger latitude,
			// so row and column indices grow from it toward the bottom-right.
			if (tTopLeft.Longitude > tBottomRight.Longitude)
			{
				var longitude = tTopLeft.Longitude;
				tTopLeft.Longitude = tBottomRight.Longitude;
				tBottomRight.Longitude = longitude;
			}

			if (tTopLeft.Latitude < tBottomRight.Latitude)
			{
				var latitude = tTopLeft.Latitude;
				tTopLeft.Latitude = tBottomRight.Latitude;
				tBottomRight.Latitude = latitude;
			}
			uint xTopLeft = (uint)Math.Abs(Math.Round((LatOrigin - tTopLeft.Latitude) / _latScale, 0));
			uint yTopLeft = (uint)Math.Abs(Math.Round((LongOrigin - tTopLeft.Longitude) / _longScale, 0));

			uint xBottomRight = (uint)Math.Abs(Math.Round((LatOrigin - tBottomRight.Latitude) / _latScale, 0));
			uint yBottomRight = (uint)Math.Abs(Math.Round((LongOrigin - tBottomRight.Longitude) / _longScale, 0));
			// Example: columns 500 to 503 give yLength 3, so each row reads columns 500, 501 and
			// 502; equal columns give 0, and one sample is read per row.
			var yLength = yBottomRight - yTopLeft;

			if (xBottomRight > _stripOffsets.Length - 1)
				return 0;

			if (_stripOffsets[xBottomRight] + yBottomRight * 2 > _fs.Length)
				return 0;

			// Because val starts at 0, negative samples, including -32768 values, never win, and
			// an area without a positive sample returns 0.
			short val = 0;

			lock (_fileStreamLock)
			{
				for (var x = xTopLeft; x <= xBottomRight; x++)
				{
					_fs.Seek(_stripOffsets[x] + yTopLeft * 2, SeekOrigin.Begin);
					if (yLength > 0)
					{

						for (var i = 0; i < yLength; i++)
						{
							short value = _br.ReadInt16();
							if (value > val)
							{
									val = value;
							}
						}
					}
					else
					{
						var value = _br.ReadInt16();
						if (value > val)
						{
								val = value;
						}
					}

				}
			}

			return val;
		}

		/// <summary>
		/// Scans the square that bounds the circle, so its corners beyond the radius are included.
		/// A radius under half a pixel's diagonal reads only the centre sample through
		/// GetValueAtPoint.
		/// </summary>
		public short GetHighestValueInCircle(Location locCentre, Distance radius)
		{

			if (locCentre == null)
				return 0;

			// Measures one pixel as the distance from the centre to the point one latitude step
			// and one longitude step away.
			var pixelDiagonal = CalculationService.DistanceBetween(locCentre,
				new Location(locCentre.Latitude + LatScale, locCentre.Longitude + LongScale));

			if (radius < new Distance((float)(pixelDiagonal.Metres * .5), DistanceUnit.Metres))
			{
				var val = GetValueAtPoint(locCentre);

				return val;
			}

			var north = CalculationService.PointAtBearingFrom(locCentre, new Bearing(0), radius);
			var east = CalculationService.PointAtBearingFrom(locCentre, new Bearing(90), radius);
			var south = CalculationService.PointAtBearingFrom(locCentre, new Bearing(180), radius);
			var west = CalculationService.PointAtBearingFrom(locCentre, new Bearing(270), radius);

			// North and south give the square's latitudes, and west and east give its longitudes.
			var topLeft = new Location(north.Latitude, west.Longitude);
			var bottomRight = new Location(south.Latitude, east.Longitude);



			return GetHighestValueInRect(topLeft, bottomRight, locCentre, radius);
		}



		/// <summary>
		/// Bresenham's Algorithm
		/// </summary>
		private List<Point> GetPoints(Point start, Point end)
		{
			// Traces the pixels between two points using integer steps only. Points come out in
			// increasing X along the possibly swapped axes, so the list may run from end to start;
			// Profile puts it back in order. Example: (0,0) to (4,2) is not steep, with deltaX 4,
			// deltaY 2 and error starting at 2, and yields (0,0), (1,0), (2,1), (3,1), (4,2).
			List<Point> line = new List<Point>(32);

			// A steep line swaps X and Y so the loop walks the longer axis and gives one point per
			// step without gaps; points are swapped back as they are added.
			bool steep = Math.Abs(end.Y - start.Y) > Math.Abs(end.X - start.X);
			if (steep)
			{
				int temp = start.X;
				start.X = start.Y;
				start.Y = temp;

				temp = end.X;
				end.X = end.Y;
				end.Y = temp;
			}

			if (start.X > end.X)
			{

				int temp = start.X;
				start.X = end.X;
				end.X = temp;

				temp = start.Y;
				start.Y = end.Y;
				end.Y = temp;
			}

			int deltaX = end.X - start.X;
			int deltaY = Math.Abs(end.Y - start.Y);
			// Each step subtracts deltaY from error; when error drops below 0, Y moves one step
			// and deltaX is added back.
			int error = deltaX / 2;

			int currentY = start.Y;
			int ystep;
			if (start.Y < end.Y)
			{
				ystep = 1;
			}
			else
			{
				ystep = -1;
			}

			for (int x = start.X; x <= end.X; x++)
			{
				// point(currentY, currentX)
				if (steep)
				{
					line.Add(new Point(currentY, x));
				}
				// point(currentX, currentY)
				else
				{
					line.Add(new Point(x, currentY));
				}

				error = error - deltaY;
				if (error < 0)
				{
					currentY = currentY + ystep;
					error = error + deltaX;
				}
			}

			return line;
		}

		/// <summary>
		/// Returns one sample per pixel on the line from start to end, in that order, where Point X
		/// is the column and Y the row. Pixels outside the grid give 0, and negative values are
		/// returned as read, unlike GetValueAtPoint.
		/// </summary>
		public IList<short> Profile(Location start, Location end)
		{
			uint startX = (uint)Math.Abs(Math.Round((LatOrigin - start.Latitude) / _latScale, 0));
			uint startY = (uint)Math.Abs(Math.Round((LongOrigin - start.Longitude) / _longScale, 0));

			uint endX = (uint)Math.Abs(Math.Round((LatOrigin - end.Latitude) / _latScale, 0));
			uint endY = (uint)Math.Abs(Math.Round((LongOrigin - end.Longitude) / _longScale, 0));

			var points = GetPoints(new Point((int)startY, (int)startX), new Point((int)endY, (int)endX));

			List<short> vals = new List<short>(points.Count);
			Point currentPoint = Point.Empty;
			try
			{
				lock (_fileStreamLock)
				{
					foreach (var p in points)
					{
						currentPoint = p;

						// A 0 stands in for each out-of-range pixel so the result keeps one value
						// per point.
						if (p.Y >= _stripOffsets.Length || p.X >= _longPixelCount)
						{
							vals.Add(0);
							continue;
						}

						_fs.Seek(_stripOffsets[p.Y] + (p.X * 2), SeekOrigin.Begin);

						short val = _br.ReadInt16();

						vals.Add(val);
					}
				}
			}
			catch (Exception e)
			{
				// Writes the failing pixel and the point count to the console, then rethrows the
				// exception unchanged.
				Console.WriteLine("Failed to read geotiff point {0}", e.Message);
				Console.WriteLine("Points count {0}", points.Count);
				Console.WriteLine("p.X {0}, p.Y {1}", currentPoint.X, currentPoint.Y);
				throw;
			}

			if (points.Count > 0)
			{
				// Over here we are checking if we trace the line from start or from end
				if (points[0].X != startY || points[0].Y != startX)
				{
					// Reversing makes the first value belong to the start location.
					vals.Reverse();
				}
			}

			return vals;
		}
	}
}
