/*
 * Represents chart image tiles with their geographic corners, tile descriptors keyed by index
 * within a series, and a list of tiles that can check whether a rectangle is fully covered.
 * MapTile equality rests only on the image path. MapTileList.Find matches by Id, and
 * FindTileByFilename matches by file name alone, so these three lookups can pick different tiles.
 * MapTileInfo compares by index and series id and hashes the same pair, which lets it serve as a
 * dictionary key.
 */
using System;
using System.Collections.Generic;
using Garvelin.Components.Common;
using System.Drawing;
using System.IO;
using Point = System.Drawing.Point;
using Region = Garvelin.Components.Common.Region;

namespace PRITEDEX.Freedom.Domain
{
	public class MapTile
	{
		#region Fields
		private int _id;
		private string _imagePath;
		private Location _location;
		private Point _drawPosition;
		private Bitmap _image;
		private Location _bottomRightLocation;
		private int _groupId;
        private Location _outerTopLeftLocation;
        private Location _outerBottomRightLocation;
        private Location _innerTopLeftLocation;
        private Location _innerBottomRightLocation;
        private byte[] _bytes;

		/// <summary>
		/// GroupId stays 0, and the outer and inner corners are left at their defaults.
		/// </summary>
		public MapTile(int id, string imagePath, Location location, Location bottomRightLocation)
		{
			_id = id;
			_imagePath = imagePath;
			_location = location;
			_drawPosition = new Point(0,0);
		    _bottomRightLocation = bottomRightLocation;
		}

		public MapTile(int id, string imagePath, Location location, Location bottomRightLocation, int groupId)
		{
			_id = id;
			_imagePath = imagePath;
			_location = location;
			_drawPosition = new Point(0,0);
			_bottomRightLocation = bottomRightLocation;
			_groupId = groupId;
		}
		#endregion

        /// <summary>
        /// There is no id parameter, so Id stays 0 until it is set.
        /// </summary>
        public MapTile(string imagePath, Location location, Location bottomRightLocation, Location outerTopLeftLocation, Location outerBottomRightLocation, Location innerTopLeftLocation, Location innerBottomRightLocation, int groupId)
        {
            _imagePath = imagePath;
            _location = location;
            _drawPosition = new Point(0, 0);
            _bottomRightLocation = bottomRightLocation;
            _groupId = groupId;
            _outerTopLeftLocation = outerTopLeftLocation;
            _outerBottomRightLocation = outerBottomRightLocation;
            _innerTopLeftLocation = innerTopLeftLocation;
            _innerBottomRightLocation = innerBottomRightLocation;
        }
		#region Properties
		public int Id
		{
			get { return _id; }
		    set { _id = value; }
		}

        public byte[] bytes
        {
            get { return _bytes; }
            set { _bytes = value; }
        }

		public Bitmap Image
		{
			get { return _image; }
			set { _image = value; }
		}

		public Point DrawPosition
		{
			get { return _drawPosition; }
			set { _drawPosition = value; }
		}

		public Location Location
		{
			get { return _location; }
			set { _location = value; }
		}

		public Location BottomRightLocation
		{
			get { return _bottomRightLocation; }
			set { _bottomRightLocation = value; }
		}

		public int GroupId
		{
			get { return _groupId; }
			set { _groupId = value; }
		}

		public string ImagePath
		{
			get { return _imagePath; }
			set { _imagePath = value; }
		}

        public Location OuterTopLeftLocation
        {
            get { return _outerTopLeftLocation; }
            set { _outerTopLeftLocation = value; }
        }

        public Location OuterBottomRightLocation
        {
            get { return _outerBottomRightLocation; }
            set { _outerBottomRightLocation = value; }
        }

        public Location InnerTopLeftLocation
        {
            get { return _innerTopLeftLocation; }
            set { _innerTopLeftLocation = value; }
        }

        public Location InnerBottomRightLocation
        {
            get { return _innerBottomRightLocation; }
            set { _innerBottomRightLocation = value; }
        }

        /// <summary>
        /// Built fresh from Location and BottomRightLocation on each read, so changes to either
        /// corner show up at once.
        /// </summary>
        public Region Extent
	    {
	        get { return new Region(Location, BottomRightLocation); }
	    }

		#endregion

		#region Method Overrides

		public override string ToString()
		{
			return _imagePath;
		}

		public override bool Equals(object obj)
		{
			if (obj == null)
			{
				return false;
			}

			MapTile mapTile = obj as MapTile;

			if (mapTile == null)
			{
				return false;
			}

			// Two tiles with the same path are equal even when their ids, corners or images
			// differ.
			return _imagePath == mapTile._imagePath;
		}

		public override int GetHashCode()
		{
			// Hashes the same field that Equals compares, which keeps the two consistent for
			// hash-based collections.
			return _imagePath.GetHashCode();
		}

		#endregion
	}

    public class MapTileInfo
    {
        private readonly Int64 _index;
        public readonly float ProjectionX;
        public readonly float ProjectionY;
        public readonly float ProjectionWidth;
        public readonly float ProjectionHeight;
        public readonly string Filename;
        public readonly Int32 MapSeriesId;
        public Boolean DrawTransparent;

        public readonly int TileSize;
        public readonly double ScaleFactor;

        public MapTileInfo(Int32 mapseriesId, Int64 index, float projectionX, float projectionY, float projectionWidth, float projectionHeight, string filename, bool drawTransparent, int tileSize, double scaleFactor)
        {
            MapSeriesId = mapseriesId;
            DrawTransparent = drawTransparent;
            TileSize = tileSize;
            ScaleFactor = scaleFactor;
			_index = index;
			ProjectionX = projectionX;
			ProjectionY = projectionY;
			ProjectionWidth = projectionWidth;
			ProjectionHeight = projectionHeight;
			Filename = filename;
		}
		
        public Int64 Index
		{
			get { return _index; }
		}

        public PrecisionRectangle Extent
        {
            get { return new PrecisionRectangle(ProjectionX, ProjectionY, ProjectionWidth, ProjectionHeight); }
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // Requires the exact type, so an instance of a subclass never equals a MapTileInfo.
            if (obj.GetType() != typeof(MapTileInfo)) return false;
            return Equals((MapTileInfo)obj);
        }

        public bool Equals(MapTileInfo other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            // An index alone does not identify a tile: the same index in two series gives two
            // different tiles.
            return other._index == _index && other.MapSeriesId == MapSeriesId;
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Example: index 2 in series 5 gives (2*397)^5 = 794^5 = 799. The unchecked block
                // lets large products wrap around instead of throwing.
                return (_index.GetHashCode() * 397) ^ MapSeriesId;
            }
        }
    }

	public class MapTileList : List<MapTile>
	{
		public void Add(MapTileList tiles)
		{
			if (tiles.Count > 0)
			{
				this.AddRange(tiles);
			}
		}

		public MapTile FindTileByFilename(string filename)
		{
			// Both sides are reduced to the file name, so tiles with the same name in different
			// folders match; the first one found wins.
			filename = Path.GetFileName(filename);

			return base.Find(map => Path.GetFileName(map.ImagePath) == filename);
		}

        public MapTile Find(MapTile compareMap)
        {
            // Matches by Id, not by path as Equals does. Tiles built without an id all share 0, so
            // the first such tile is returned for any of them.
            return Find(map => compareMap.Id == map.Id);
        }

        public Boolean Covers(PrecisionRectangle extent)
        {
            Boolean coversTopLeft = false;
            Boolean coversTopRight = false;
            Boolean coversBottomLeft = false;
            Boolean coversBottomRight = false;

            // Builds the two corners the rectangle does not store, so that all four can be tested.
            PrecisionPoint bottomLeft = new PrecisionPoint(extent.TopLeft.X, extent.BottomRight.Y);
            PrecisionPoint topRight = new PrecisionPoint(extent.BottomRight.X, extent.TopLeft.Y);

            foreach (MapTile zoomImage in this)
            {
                // A corner counts only when it lies strictly inside one tile: X between
                // Location.Latitude and BottomRightLocation.Latitude, and Y between
                // BottomRightLocation.Longitude and Location.Longitude. A point on a tile edge
                // does not count.
                if (topRight.X < zoomImage.BottomRightLocation.Latitude && topRight.X > zoomImage.Location.Latitude
                && topRight.Y > zoomImage.BottomRightLocation.Longitude && topRight.Y < zoomImage.Location.Longitude)
                    coversTopRight = true;

                if (extent.BottomRight.X < zoomImage.BottomRightLocation.Latitude && extent.BottomRight.X > zoomImage.Location.Latitude
                && extent.BottomRight.Y > zoomImage.BottomRightLocation.Longitude && extent.BottomRight.Y < zoomImage.Location.Longitude)
                    coversBottomRight = true;

                if (extent.TopLeft.X < zoomImage.BottomRightLocation.Latitude && extent.TopLeft.X > zoomImage.Location.Latitude
                && extent.TopLeft.Y > zoomImage.BottomRightLocation.Longitude && extent.TopLeft.Y < zoomImage.Location.Longitude)
                    coversTopLeft = true;

                if (bottomLeft.X < zoomImage.BottomRightLocation.Latitude && bottomLeft.X > zoomImage.Location.Latitude
                && bottomLeft.Y > zoomImage.BottomRightLocation.Longitude && bottomLeft.Y < zoomImage.Location.Longitude)
                    coversBottomLeft = true;
            }
            // Each corner may be covered by a different tile, so two adjacent tiles can cover a
            // rectangle that spans their shared edge. An empty list returns false.
            return coversTopLeft && coversBottomLeft && coversTopRight && coversBottomRight;
        }

        private bool PointInBetweenLocations(PrecisionPoint point, Location topLeft, Location bottomRight)
        {
            return (point.X < topLeft.Latitude && point.X > bottomRight.Latitude && point.Y < bottomRight.Longitude && point.Y > topLeft.Longitude);
        }
    }
}
