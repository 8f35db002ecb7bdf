/*
 * Models a latitude/longitude box held as two Location corners. The north-west corner is taken as
 * the bound with the larger latitude and smaller longitude, and the south-east corner as the
 * opposite bound. One set of members works in latitude, longitude and optional altitude:
 * containment, overlap, growing the box to take in a point, and copying. A second set works in X/Y
 * terms, reading the corners as PrecisionPoint through TopLeft and BottomRight to compute sizes,
 * overlaps and unions. The constructors never check or reorder the corners, so every test relies
 * on callers keeping them in that orientation.
 */
using Garvelin.Imagery.Utils;


namespace Garvelin.Components.Common
{
    /// <summary>
    /// Rectangular geographic region bounded by a north-west and a south-east location
    /// </summary>
    public class Region
    {
        private Location _topNorthWest;
        private Location _bottomSouthEast;

        /// <summary>
        /// Stores the given Location references as they are, with no check that the first is
        /// north-west of the second.
        /// </summary>
        public Region(Location topNorthWest, Location bottomSouthEast)
        {
            _topNorthWest = topNorthWest;
            _bottomSouthEast = bottomSouthEast;
        }

        /// <summary>
        /// The arguments are ordered west, north, east, south, while Location takes latitude before
        /// longitude. The X/Y members below call this overload with an X value as west or east and
        /// a Y value as north or south.
        /// </summary>
        public Region(double west, double north, double east, double south)
            : this(new Location(north, west), new Location(south, east))
        {
        }


        public Location TopNorthWest
        {
            get { return _topNorthWest; }
        }

        public Location BottomSouthEast
        {
            get { return _bottomSouthEast; }
        }

        public Region Copy()
        {
            // Rebuilds both corners from their latitude, longitude and altitude so the copy keeps
            // the altitude bounds.
            return new Region(
                new Location(this.TopNorthWest.Latitude, this.TopNorthWest.Longitude, this.TopNorthWest.AltitudeMetres),
                new Location(this.BottomSouthEast.Latitude, this.BottomSouthEast.Longitude, this.BottomSouthEast.AltitudeMetres)
                );
        }

        public bool Contains(Location point, bool ignoreAltitude)
        {
            // Every bound is inclusive, so points on an edge count as inside. The altitude test
            // treats the north-west corner's altitude as the upper limit and the south-east
            // corner's as the lower limit, the same order ExtendToCoverPoint maintains.
            return point.Latitude <= this.TopNorthWest.Latitude && point.Latitude >= this.BottomSouthEast.Latitude && point.Longitude >= this.TopNorthWest.Longitude && point.Longitude <= this.BottomSouthEast.Longitude &&
                (ignoreAltitude || (point.AltitudeMetres <= this.TopNorthWest.AltitudeMetres && point.AltitudeMetres >= this.BottomSouthEast.AltitudeMetres));
        }

        /// <summary>
        /// Tests to see if an overlappingRegion is IN (borders may touch) this Region; 
        /// Altitude is checked unless ignoreAltitude is set.
        /// </summary>
        /// <param name="overlappingRegion"></param>
        /// <returns></returns>
        public bool Contains(Region overlappingRegion, bool ignoreAltitude)
        {
            return overlappingRegion.TopNorthWest.Latitude <= this.TopNorthWest.Latitude &&
                   overlappingRegion.TopNorthWest.Longitude >= this.TopNorthWest.Longitude &&
                   overlappingRegion.BottomSouthEast.Latitude >= this.BottomSouthEast.Latitude &&
                   overlappingRegion.BottomSouthEast.Longitude <= this.BottomSouthEast.Longitude &&
                (ignoreAltitude || (overlappingRegion.TopNorthWest.AltitudeMetres <= this.TopNorthWest.AltitudeMetres && overlappingRegion.BottomSouthEast.AltitudeMetres >= this.BottomSouthEast.AltitudeMetres));
        }

        /// <summary>
        /// Uses strict comparisons, so two regions that only share an edge do not intersect, even
        /// though Contains would accept such edges.
        /// </summary>
        public bool Intersects(Region overlappingRegion, bool ignoreAltitude)
        {
            //There is an overlap in longitude as well as latitude (and optionally altitude)
            return overlappingRegion.TopNorthWest.Latitude > this.BottomSouthEast.Latitude &&
                   overlappingRegion.BottomSouthEast.Latitude < this.TopNorthWest.Latitude &&
                   overlappingRegion.TopNorthWest.Longitude < this.BottomSouthEast.Longitude &&
                   overlappingRegion.BottomSouthEast.Longitude > this.TopNorthWest.Longitude &&
                (ignoreAltitude || (overlappingRegion.BottomSouthEast.AltitudeMetres < this.TopNorthWest.AltitudeMetres && overlappingRegion.TopNorthWest.AltitudeMetres > this.BottomSouthEast.AltitudeMetres));
        }

        //Helper function to replace PrecisionRectangle functionality
        public bool Contains(Region overlappingRegion)
        {
            // The comparisons are strict, so a region that shares any edge with this one is not
            // contained. The single & evaluates all four tests rather than stopping at the first
            // false one.
            return (this.TopNorthWest.X < overlappingRegion.TopLeft.X) &
                   (this.TopNorthWest.Y > overlappingRegion.TopLeft.Y) &
                   (this.BottomSouthEast.X > overlappingRegion.BottomRight.X) &
                   (this.BottomSouthEast.Y < overlappingRegion.BottomRight.Y);
        }

        /// <summary>
        /// Each bound moves on its own, and each move builds a new Location that carries over the
        /// other two components. Example: with north 10 and west 0, a point at latitude 12,
        /// longitude -3 leaves north 12 and west -3. The north-west altitude holds the maximum and
        /// the south-east altitude the minimum.
        /// </summary>
        public void ExtendToCoverPoint(Location loc)
        {
            if (loc.Latitude > _topNorthWest.Latitude)
            {
                _topNorthWest = new Location(loc.Latitude, _topNorthWest.Longitude, _topNorthWest.AltitudeMetres);
            }
            if (loc.Longitude < _topNorthWest.Longitude)
            {
                _topNorthWest = new Location(_topNorthWest.Latitude, loc.Longitude, _topNorthWest.AltitudeMetres);
            }
            if (loc.AltitudeMetres > _topNorthWest.AltitudeMetres)
            {
                _topNorthWest = new Location(_topNorthWest.Latitude, _topNorthWest.Longitude, loc.AltitudeMetres);
            }

            if (loc.Latitude < _bottomSouthEast.Latitude)
            {
                _bottomSouthEast = new Location(loc.Latitude, _bottomSouthEast.Longitude, _bottomSouthEast.AltitudeMetres);
            }
            if (loc.Longitude > _bottomSouthEast.Longitude)
            {
                _bottomSouthEast = new Location(_bottomSouthEast.Latitude, loc.Longitude, _bottomSouthEast.AltitudeMetres);
            }
            if (loc.AltitudeMetres < _bottomSouthEast.AltitudeMetres)
            {
                _bottomSouthEast = new Location(_bottomSouthEast.Latitude, _bottomSouthEast.Longitude, loc.AltitudeMetres);
            }

        }
        #region Port from Precisionrectangle
        /// <summary>
        /// Gets the width of this region.
        /// </summary>
        /// <returns>The width of this region.</returns>
        public double Width
        {
            get
            {
                // The corners are subtracted directly instead of through Min/Max, so the result is
                // negative if the corners are given in the wrong order.
                return (_bottomSouthEast.X - _topNorthWest.X);
            }
        }

        /// <summary>
        /// Gets the height of this region.
        /// </summary>
        /// <returns>The height of this region.</returns>
        public double Height
        {
            get
            {

                // As with Width, this relies on the north-west corner having the larger Y.
                return (_topNorthWest.Y - _bottomSouthEast.Y);
            }
        }

        /// <summary>
        /// Returns the top left corner of this region
        /// </summary>
        public PrecisionPoint TopLeft
        {
            // Returns the stored Location itself, converted to PrecisionPoint, so the X/Y members
            // below read the same corner objects.
            get { return _topNorthWest; }
        }


        /// <summary>
        /// Returns the bottom right corner of this region
        /// </summary>
        public PrecisionPoint BottomRight
        {
            get { return _bottomSouthEast; }
        }

        /// <summary>
        /// Returns a point that is the center of this region
        /// </summary>
        public PrecisionPoint Center
        {
            // Averages latitude, longitude and altitude separately and returns the new Location as
            // a PrecisionPoint.
            get { return new Location((_topNorthWest.Latitude + _bottomSouthEast.Latitude) / 2, (_topNorthWest.Longitude + _bottomSouthEast.Longitude) / 2, (_topNorthWest.AltitudeMetres + _bottomSouthEast.AltitudeMetres) / 2); }
        }

        /// <summary>
        /// Determines if this region contains a point.
        /// </summary>
        /// <param name="point">The point which may be contained within</param>
        /// <returns>true if this region contains the point; false if not.</returns>
        public bool Contains(PrecisionPoint point)
        {
            // Applies the same inclusive bounds as the Location overload, but on X/Y, without
            // altitude.
            return (point.Y <= (this.TopNorthWest.Y)) &&
                       (point.Y >= (this.BottomSouthEast.Y)) &&
                       (point.X >= (this.TopNorthWest.X)) &&
                       (point.X <= (this.BottomSouthEast.X));
        }

        public double Area2D
        {
            get
            {
                return this.Width * this.Height;
            }
        }

        /// <summary>
        /// Overlap takes the lower top, the larger left, the higher bottom and the smaller right.
        /// Example: this (0,10)-(10,0) and other (5,15)-(15,5) give (5,10)-(10,5). Strict
        /// comparisons return null when the regions only touch. The result is built from four
        /// doubles, so it carries no altitude.
        /// </summary>
        public Region Intersects(Region other)
        {
            //Determine overlapping rectangle if one exists
            double overlap_top_left_Y;
            if (TopLeft.Y > other.TopLeft.Y)
                overlap_top_left_Y = other.TopLeft.Y;
            else
                overlap_top_left_Y = TopLeft.Y;

            double overlap_top_left_X;
            if (TopLeft.X < other.TopLeft.X)
                overlap_top_left_X = other.TopLeft.X;
            else
                overlap_top_left_X = TopLeft.X;

            double overlap_bottom_right_Y;
            if (BottomRight.Y < other.BottomRight.Y)
                overlap_bottom_right_Y = other.BottomRight.Y;
            else
                overlap_bottom_right_Y = BottomRight.Y;

            double overlap_bottom_right_X;
            if (BottomRight.X > other.BottomRight.X)
                overlap_bottom_right_X = other.BottomRight.X;
            else
                overlap_bottom_right_X = BottomRight.X;

            if (overlap_top_left_Y > overlap_bottom_right_Y && overlap_bottom_right_X > overlap_top_left_X)
            { //intersection
                return new Region(overlap_top_left_X, overlap_top_left_Y, overlap_bottom_right_X, overlap_bottom_right_Y);
            }
            return null;
        }

        /// <summary>
        /// Returns the smallest box that covers both regions, or a copy of this region when other
        /// is null. Results are built through the four-double constructor, so altitude is not
        /// carried into the new corners.
        /// </summary>
        public Region LargestOf(Region other)
        {
            if (other == null && this != null)
            {
                return new Region(this.TopLeft.X, this.TopLeft.Y, this.BottomRight.X, this.BottomRight.Y);
            }
            else if (other != null && this == null)
            {
                return new Region(other.TopLeft.X, other.TopLeft.Y, other.BottomRight.X, other.BottomRight.Y);
            }

            double topLeftY = this.TopLeft.Y;
            double topLeftX = this.TopLeft.X;
            double bottomRightY = this.BottomRight.Y;
            double bottomRightX = this.BottomRight.X;

            // Keeps whichever top is higher, left is smaller, bottom is lower and right is larger.
            if (other.TopLeft.Y > topLeftY)
                topLeftY = other.TopLeft.Y;

            if (other.TopLeft.X < topLeftX)
                topLeftX = other.TopLeft.X;
            if (other.BottomRight.Y < bottomRightY)
                bottomRightY = other.BottomRight.Y;
            if (other.BottomRight.X > bottomRightX)
                bottomRightX = other.BottomRight.X;
           
            return new Region(topLeftX, topLeftY, bottomRightX, bottomRightY);

        }

        public bool IsPoint
        {
            // Compares only latitude and longitude, so corners that differ only in altitude still
            // count as a point.
            get { return _topNorthWest.Latitude == _bottomSouthEast.Latitude && _topNorthWest.Longitude == _bottomSouthEast.Longitude; }
        }


        #endregion
        /// <summary>
        /// Projects each corner with Location.ToSphericalMercator, then swaps the Y values. The
        /// rectangle's TopLeft therefore takes the south-east corner's projected Y, and its
        /// BottomRight takes the north-west corner's projected Y.
        /// </summary>
        public PrecisionRectangle ToSphericalMercatorRect()
        {
            PrecisionPoint topLeft = _topNorthWest.ToSphericalMercator();
            PrecisionPoint bottomRight = _bottomSouthEast.ToSphericalMercator();

            return new PrecisionRectangle(topLeft.X, bottomRight.Y, bottomRight.X, topLeft.Y);
        }

        public override string ToString()
        {
            // Reads every derived property, including Center and Area2D, so each call recomputes
            // them.
            return string.Format("[Region: TopNorthWest={0}, BottomSouthEast={1}, Width={2}, Height={3}, TopLeft={4}, BottomRight={5}, Center={6}, Area2D={7}]", TopNorthWest, BottomSouthEast, Width, Height, TopLeft, BottomRight, Center, Area2D);
        }
    }
}
