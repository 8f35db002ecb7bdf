/*
 * Region bounds an area with two Location corners. The north-west corner holds the upper latitude,
 * lower longitude and higher altitude; the south-east corner holds the opposite. Containment and
 * overlap tests compare these corners either through Latitude, Longitude and AltitudeMetres or
 * through their X and Y as PrecisionPoint, and the code pairs X with longitude and Y with
 * latitude. ExtendToCoverPoint is the only member that changes the corners after construction.
 * DoesCross180, GetCentreWithWrapping and the two Mercator corners handle the 180 meridian, while
 * Width, Center and the comparisons take longitudes as plain numbers.
 */
using System.Drawing;
using Garvelin.Components.Common;
using Garvelin.Components.Common.Utilities;

namespace Garvelin.Components.Common
{
    /// <summary>
    ///     A delimitation of locations, or routes into a simple bounding box
    /// </summary>

    public class Region
    {

        #region Private

        /// <summary>
        /// Expected to hold the largest latitude, smallest longitude and largest altitude;
        /// ExtendToCoverPoint keeps that order, and the constructors take it as given.
        /// </summary>
        private Location _topNorthWest;
        /// <summary>
        /// Counterpart of _topNorthWest, holding the smallest latitude, largest longitude and
        /// smallest altitude.
        /// </summary>
        private Location _bottomSouthEast;

        #endregion


        /// <summary>
        /// Creates a region which bounds for north-west latitude and longitude to south-east latitude and longitude
        /// </summary>
        /// <param name="topNorthWest"></param>
        public Region(Location topNorthWest, Location bottomSouthEast)
        {
            _topNorthWest = topNorthWest;
            _bottomSouthEast = bottomSouthEast;
        }

        /// <summary>
        /// Creates a region which bounds west longitude to east longitude and north latitude to south latitude
        /// </summary>
        /// <param name="west"></param>
        /// <param name="north"></param>
        /// <param name="east"></param>
        /// <param name="south"></param>
        public Region(double west, double north, double east, double south)
            : this(new Location(north, west, 0), new Location(south, east, 0))
        {

        }

        /// <summary>
        /// The latitude and longitude and altitude recorded for the 2 northwesternmost points being spanned
        /// </summary>
        public Location TopNorthWest
        {
            get
            {
                return _topNorthWest;
            }
        }

        /// <summary>
        /// The latitude and longitude and altitude recorded for the 2 southeasternmost points being spanned
        /// </summary>
        public Location BottomSouthEast
        {
            get
            {
                return _bottomSouthEast;
            }
        }

        /// <summary>
        /// True when the east edge lies numerically west of the west edge. For example, left 170
        /// and right -170 gives true, and left -10 and right 20 gives false. A positive left X with
        /// any negative right X also counts as crossing.
        /// </summary>
        public bool DoesCross180
        {
            get
            {
                if (TopLeft.X <= 0)
                {
                    return BottomRight.X < TopLeft.X;
                }
                else
                {
                    return BottomRight.X < 0 || BottomRight.X < TopLeft.X;
                }
            }
        }

        /// <summary>
        /// When the region crosses 180 and its wrapped centre lies at a negative X, the west corner
        /// is moved down by the same constant that BottomRightMercator adds. This keeps both
        /// corners in one continuous span.
        /// </summary>
        public PointF TopLeftMercator
        {
            get
            {
                PointF result = FastMapMaths.ToMercatorWorld((PrecisionPoint)_topNorthWest);
                if (DoesCross180 && GetCentreWithWrapping().X < 0)
                {
                    result.X -= 262144f;
                }
                return result;
            }
        }

        /// <summary>
        /// This mirrors TopLeftMercator. For a crossing region whose wrapped centre is positive,
        /// the east corner is moved up instead, so only one corner is ever shifted for a given
        /// centre.
        /// </summary>
        public PointF BottomRightMercator
        {
            get
            {
                PointF result = FastMapMaths.ToMercatorWorld((PrecisionPoint)_bottomSouthEast);
                if (DoesCross180 && GetCentreWithWrapping().X > 0)
                {
                    result.X += 262144f;
                }
                return result;
            }
        }

        #region Regionister Modifiers

        /// <summary>
        /// Returns a copy of this instance
        /// </summary>
        /// <returns></returns>
        public Region Copy()
        {
            // The copy gets new Location objects for both corners and keeps their altitudes.
            return new Region(
                new Location(TopNorthWest.Latitude, TopNorthWest.Longitude, TopNorthWest.AltitudeMetres),
                new Location(BottomSouthEast.Latitude, BottomSouthEast.Longitude, BottomSouthEast.AltitudeMetres));
        }

        #region contains

        /// <summary>
        /// Tests if a point lies within this region
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        public bool Contains(Location point, bool ignoreAltitude)
        {
            // All bounds are inclusive, so a point on an edge counts as inside. Altitude must fall
            // between the south-east (lower) and north-west (upper) altitudes unless
            // ignoreAltitude is set.
            return (point.Latitude <= TopNorthWest.Latitude && point.Latitude >= BottomSouthEast.Latitude
                    && point.Longitude >= TopNorthWest.Longitude && point.Longitude <= BottomSouthEast.Longitude
                    && (ignoreAltitude || (point.AltitudeMetres <= TopNorthWest.AltitudeMetres && point.AltitudeMetres >= BottomSouthEast.AltitudeMetres)));
        }

        public bool Contains(Region overlappingRegion, bool ignoreAltitude)
        {
            // The other region must fit inside on every side, with equal edges allowed.
            return (overlappingRegion.TopNorthWest.Latitude <= TopNorthWest.Latitude
                    && overlappingRegion.TopNorthWest.Longitude >= TopNorthWest.Longitude
                    && overlappingRegion.BottomSouthEast.Latitude >= BottomSouthEast.Latitude
                    && overlappingRegion.BottomSouthEast.Longitude <= BottomSouthEast.Longitude
                    && (ignoreAltitude || (overlappingRegion.TopNorthWest.AltitudeMetres <= TopNorthWest.AltitudeMetres && overlappingRegion.BottomSouthEast.AltitudeMetres >= BottomSouthEast.AltitudeMetres)));
        }

        public bool Intersects(Region overlappingRegion, bool ignoreAltitude)
        {
            // The comparisons are strict, so regions that only share an edge do not intersect.
            return (overlappingRegion.TopNorthWest.Latitude > BottomSouthEast.Latitude
                    && overlappingRegion.BottomSouthEast.Latitude < TopNorthWest.Latitude
                    && overlappingRegion.TopNorthWest.Longitude < BottomSouthEast.Longitude
                    && overlappingRegion.BottomSouthEast.Longitude > TopNorthWest.Longitude
                    && (ignoreAltitude || (overlappingRegion.BottomSouthEast.AltitudeMetres < TopNorthWest.AltitudeMetres && overlappingRegion.TopNorthWest.AltitudeMetres > BottomSouthEast.AltitudeMetres)));
        }

        #endregion

        /// <summary>
        /// Unlike the overload taking ignoreAltitude, every comparison here is strict. A region
        /// therefore does not contain itself, and it does not contain one that shares an edge with
        /// it. The single &amp; evaluates all four terms.
        /// </summary>
        public bool Contains(Region overlappingRegion)
        {
            return ((TopNorthWest.X < overlappingRegion.TopLeft.X)
                   & (TopNorthWest.Y > overlappingRegion.TopLeft.Y)
                   & (BottomSouthEast.X > overlappingRegion.BottomRight.X)
                   & (BottomSouthEast.Y < overlappingRegion.BottomRight.Y));
        }

        /// <summary>
        /// Extends this region's latitude, longitude and altitude to cover the given point
        /// </summary>
        /// <param name="loc"></param>
        public void ExtendToCoverPoint(Location loc)
        {
            // Each bound is widened on its own, and the corner is rebuilt with the other two
            // values unchanged. With NW (10, 20, 0), SE (0, 30, 0) and point (15, 35, 5), the
            // result is NW (15, 20, 5) and SE (0, 35, 0).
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

        #endregion

        #region Accessors

        /// <summary>
        /// Gets the width of the area. NOTE: This may fail for 180-crossing regions
        /// </summary>
        public double Width
        {
            get
            {
                // This is negative when the east X is below the west X, as it is for a region that
                // crosses 180.
                return _bottomSouthEast.X - _topNorthWest.X;
            }
        }

        /// <summary>
        /// Gets the height of the area.
        /// </summary>
        public double Height
        {
            get
            {
                return _topNorthWest.Y - _bottomSouthEast.Y;
            }
        }

        /// <summary>
        /// The TopNorthWest location replacing with the equivalent longitude or latitude values of the given point
        /// </summary>
        public PrecisionPoint TopLeft
        {
            get
            {
                return _topNorthWest;
            }
        }

        /// <summary>
        /// The BottomSouthEast location replacing with the equivalent longitude or latitude values of the given point
        /// </summary>
        public PrecisionPoint BottomRight
        {
            get
            {
                return _bottomSouthEast;
            }
        }

        /// <summary>
        /// This is a plain average of latitude, longitude and altitude, without the wrapping that
        /// GetCentreWithWrapping applies.
        /// </summary>
        public PrecisionPoint Center
        {
            get { return new Location((_topNorthWest.Latitude + _bottomSouthEast.Latitude) / 2, (_topNorthWest.Longitude + _bottomSouthEast.Longitude) / 2, (_topNorthWest.AltitudeMetres + _bottomSouthEast.AltitudeMetres) / 2); }
        }

        /// <summary>
        /// Returns the midpoint with altitude 0. The longitude midpoint is measured eastward from
        /// the left edge even when that path passes through 180.
        /// </summary>
        public Location GetCentreWithWrapping()
        {
            var centreY = ((TopLeft.Y + BottomRight.Y) / 2);

            var originalLeftX = TopLeft.X;
            var originalRightX = BottomRight.X;

            var centreX = ((originalLeftX + originalRightX) / 2);

            // Left 160 and right -170 gives (160 - 170 + 360) / 2 = 175.
            if (originalLeftX > 0 && originalRightX < 0) // special case for an area crossing the -180/180 boundary
            {
                centreX = ((originalLeftX + originalRightX + 360) / 2);
            }
            else if (originalRightX < originalLeftX) // flipped so the right point is less than the left
            {
                // Left 170 and right 10 gives segment 370 - 170 = 200, so the centre is 170 + 100
                // = 270, which becomes -90.
                if (originalLeftX > 0 && originalRightX > 0)
                {
                    double segment = (360 + originalRightX) - originalLeftX;
                    centreX = originalLeftX + (segment / 2d);
                    if (centreX > 180)
                    {
                        centreX -= 360;
                    }
                }
                // Left -10 and right -170 gives segment 190 + 10 = 200, so the centre is -10 + 100
                // = 90.
                if (originalLeftX < 0 && originalRightX < 0)
                {
                    double segment = (360 + originalRightX) - originalLeftX;
                    centreX = originalLeftX + (segment / 2d);
                }
            }

            // The result is passed through FastMaths.Constrain with the bounds -180 and 180.
            centreX = FastMaths.Constrain(centreX, -180, 180);

            return new Location(centreY, centreX, 0);
        }

        #endregion

        /// <summary>
        /// This uses inclusive bounds on X and Y, with no altitude test and no wrapping.
        /// </summary>
        public bool Contains(PrecisionPoint point)
        {
            return (point.Y <= TopNorthWest.Y) && (point.Y >= BottomSouthEast.Y)
                && (point.X >= TopNorthWest.X) && (point.X <= BottomSouthEast.X);
        }

        public double Area2D
        {
            get
            {
                return (Width * Height);
            }
        }

        /// <summary>
        /// Returns the overlap, or null. It keeps the lower top, the greater left, the greater
        /// bottom and the lesser right. With this region spanning X 0–10, Y 0–10 and the other
        /// spanning X 5–15, Y 5–20, the result is left 5, top 10, right 10, bottom 5. Touching
        /// edges return null, and the new region has altitude 0.
        /// </summary>
        public Region Intersects(Region other)
        {
            // Vertical lines

            double top = (TopLeft.Y > other.TopLeft.Y) ? other.TopLeft.Y : TopLeft.Y;
            double left = (TopLeft.X < other.TopLeft.X) ? other.TopLeft.X : TopLeft.X;
            double bottom = (BottomRight.Y < other.BottomRight.Y) ? other.BottomRight.Y : BottomRight.Y;
            double right = (BottomRight.X > other.BottomRight.X) ? other.BottomRight.X : BottomRight.X;


            if (top > bottom & right > left)
            {
                return new Region(left, top, right, bottom);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Returns the bounding box of both regions. If other is null, the result is a copy of this
        /// region's X and Y. Altitudes are not carried into the result.
        /// </summary>
        public Region LargestOf(Region other)
        {
            if (other == null && this != null)
            {
                return new Region(TopLeft.X, TopLeft.Y, BottomRight.X, BottomRight.Y);
            }
            else if (other != null && this == null)
            {
                return new Region(other.TopLeft.X, other.TopLeft.Y, other.BottomRight.X, other.BottomRight.Y);
            }

            double top = TopLeft.Y;
            double left = TopLeft.X;
            double bottom = BottomRight.Y;
            double right = BottomRight.X;

            if (other.TopLeft.Y > top)
            {
                top = other.TopLeft.Y;
            }
            if (other.TopLeft.X < left)
            {
                left = other.TopLeft.X;
            }
            if (other.BottomRight.Y < bottom)
            {
                bottom = other.BottomRight.Y;
            }
            if (other.BottomRight.X > right)
            {
                right = other.BottomRight.X;
            }

            return new Region(left, top, right, bottom);
        }

        /// <summary>
        /// Determines if this region is a single point (has no extent)
        /// </summary>
        public bool IsPoint
        {
            get
            {
                // Altitude is not compared, so corners at different heights over the same spot
                // still count as a point.
                return (_topNorthWest.Latitude == _bottomSouthEast.Latitude
                    && _topNorthWest.Longitude == _bottomSouthEast.Longitude);
            }
        }

        /// <summary>
        /// The rectangle's TopLeft takes the north-west X with the south-east Y, and its
        /// BottomRight takes the reverse.
        /// </summary>
        public PrecisionRectangle ToSphericalMercatorRect()
        {
            PrecisionPoint tl = _topNorthWest.ToSphericalMercator();
            PrecisionPoint br = _bottomSouthEast.ToSphericalMercator();

            return new PrecisionRectangle(tl.X, br.Y, br.X, tl.Y);
        }

        public override string ToString()
        {
            // Reads every computed property, including Center and Area2D, each time it is called.
            return $"[Region: TopNorthWest={TopNorthWest}, BottomSouthEast={BottomSouthEast}, Width={Width}, Height={Height}, TopLeft={TopLeft}, BottomRight={BottomRight}, Center={Center}, Area2D={Area2D}]";
        }
    }
}
