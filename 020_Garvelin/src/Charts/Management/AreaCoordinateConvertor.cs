/*
 * Converts between points on a drawing canvas and map positions for one fixed view, which is
 * described by a global pixel rectangle, a scale, a rotation and a canvas size. Going from canvas
 * to location divides by the scale, adds the rectangle's origin and passes the resulting global
 * pixel to ChartManager.PixelToLatitudeLongitude. Going from location to canvas runs the other
 * way: SphericalMercator projects latitude and longitude, ChartManager.ProjectedToPixel maps that
 * to global pixels, and GlobalPixelSpaceToCanvasCoordinate subtracts the origin, multiplies by the
 * scale and may shift x by one world width. VectorSystemCoordinateConvertor wraps an instance so
 * the projected-to-canvas path can be used through ICoordinateConverter.
 */
using System;
using System.Drawing;
using Garvelin.Components.Common;
using PRITEDEX.Freedom.Drawing;

namespace Garvelin.Charts.Management
{
    using Location = Garvelin.Components.Common.Location;
    using RectangleF = System.Drawing.RectangleF;

    public sealed class AreaCoordinateConvertor
    {
        /// <summary>
        /// Static, so it affects every instance at once; when true,
        /// GlobalPixelSpaceToCanvasCoordinate shifts points by GpcWorldWidth so that a view
        /// crossing the left or right edge of the pixel world still shows points from the other
        /// side.
        /// </summary>
        public static bool AllowScrollingOver180 { get; set; }    

        /// <summary>
        /// All view parameters are fixed here in readonly fields, so a changed pan, zoom or canvas
        /// needs a new instance.
        /// </summary>
        public AreaCoordinateConvertor(ChartManager chartManager, RectangleF globalPixelBounds, float scale,
            float rotationRadians, SizeF canvasSize)
        {
            _chartManager = chartManager;
            _globalPixelBounds = globalPixelBounds;
            _scale = scale;
            _rotationRadians = rotationRadians;
            _canvasSize = canvasSize;
        }

        /// <summary>
        /// Inverse of GlobalPixelSpaceToCanvasCoordinate, without the wrap shift: with scale 2 and
        /// bounds origin (500, 300), canvas point (100, 40) becomes global pixel (550, 320) before
        /// ChartManager turns it into a Location.
        /// </summary>
        public Location ToLocation(float canvasX, float canvasY)
        {
            var x = canvasX / _scale + _globalPixelBounds.X;
            var y = canvasY / _scale + _globalPixelBounds.Y;
            return _chartManager.PixelToLatitudeLongitude(x, y);
        }

        public Location ToLocation(PointF canvasPoint)
        {
            var x = canvasPoint.X / _scale + _globalPixelBounds.X;
            var y = canvasPoint.Y / _scale + _globalPixelBounds.Y;
            return _chartManager.PixelToLatitudeLongitude(x, y);
        }

        public PointF ToCanvasCoordinate(double latitude, double longitude)
        {
            var pmc = SphericalMercator.LatLonToProjection(latitude, longitude);
            return ToCanvasCoordinate(pmc);
        }

        public PointF ToCanvasCoordinate(Location location)
        {
            var pmc = SphericalMercator.LatLonToProjection(location.Latitude, location.Longitude);
            return ToCanvasCoordinate(pmc);
        }

        /// <summary>
        /// First to Fourth return, in that order, the canvas positions of the corners (0,0),
        /// (0,2^18), (2^18,2^18) and (2^18,0) of the projected square.
        /// </summary>
        public PointF First()
        {
            var pmc = new PrecisionPoint(0,0);
            return ToCanvasCoordinate(pmc);
        }

        public PointF Second()
        {
            var pmc = new PrecisionPoint(0, Math.Pow(2, 18));
            return ToCanvasCoordinate(pmc);
        }

        public PointF Third()
        {
            var pmc = new PrecisionPoint(Math.Pow(2, 18), Math.Pow(2, 18));
            return ToCanvasCoordinate(pmc);
        }

        public PointF Fourth()
        {
            var pmc = new PrecisionPoint(Math.Pow(2, 18), 0);
            return ToCanvasCoordinate(pmc);
        }

        /// <summary>
        /// isNegativePoint becomes true when either projected coordinate lies outside 0 to 2^18;
        /// the canvas point is still computed and returned, and the caller decides whether to use
        /// it.
        /// </summary>
        public PointF ToCanvasCoordinateRingsRight(Location location, out bool isNegativePoint)
        {
            isNegativePoint = false;
            var pmc = SphericalMercator.LatLonToProjection(location.Latitude, location.Longitude, true);
            if (pmc.X < 0 || pmc.X > Math.Pow(2, 18))
            {
                isNegativePoint = true;
            }
            if (pmc.Y < 0 || pmc.Y > Math.Pow(2, 18))
            {
                isNegativePoint = true;
            }
            return ToCanvasCoordinate(pmc);
        }

        /// <summary>
        /// The location overloads, the corner methods and ToCanvasCoordinateRingsRight all end
        /// here: ChartManager maps projected coordinates to global pixels, then the view's offset,
        /// scale and wrap shift are applied.
        /// </summary>
        public PointF ToCanvasCoordinate(PrecisionPoint projectionCoordinate)
        {
            var pixelSpacePoint = _chartManager.ProjectedToPixel(projectionCoordinate);
            return GlobalPixelSpaceToCanvasCoordinate(pixelSpacePoint);
        }

        public PointF GlobalPixelSpaceToCanvasCoordinate(PointF pixelSpacePoint)
        {
            float displaceXForScrolling = 0;
            if (AllowScrollingOver180)
            {
                // The view runs past the right edge, so points in the left half of the world move
                // one world width to the right. Example: bounds X 268435000 with width 1000 gives
                // Right 268436000, which is more than 268435456, so a point at x 200 lands at (200
                // - 268435000 + 268435456) * scale = 656 * scale.
                if (_globalPixelBounds.Right > GpcWorldWidth)
                {
                    if (pixelSpacePoint.X < GpcWorldWidth / 2 )
                    {
                        displaceXForScrolling = GpcWorldWidth;
                    }
                }
                else if(_globalPixelBounds.X < 0)
                {
                    // Mirror case for a view that starts left of zero: points in the right half
                    // move one world width to the left.
                    if (pixelSpacePoint.X > GpcWorldWidth / 2)
                    {
                        displaceXForScrolling = -(GpcWorldWidth);
                    }
                }
            }
            return new PointF(
                    (pixelSpacePoint.X - _globalPixelBounds.X + displaceXForScrolling) * _scale,
                    (pixelSpacePoint.Y - _globalPixelBounds.Y) * _scale);
        }

        public PointF ToCanvasCoordinate(PointF projectionCoordinate)
        {
            var pixelSpacePoint = _chartManager.ProjectedToPixel(projectionCoordinate);
            return GlobalPixelSpaceToCanvasCoordinate(pixelSpacePoint);
        }

        public RectangleF GlobalPixelBounds
        {
            get { return _globalPixelBounds; }
        }

        public float Scale
        {
            get { return _scale; }
        }

        public float RotationRadians
        {
            get { return _rotationRadians; }
        }

        public SizeF CanvasSize
        {
            get { return _canvasSize; }
        }

        /// <summary>
        /// Both this conversion and the VectorSystemCoordinateConvertor property create a new
        /// wrapper on each use, and the wrapper keeps a reference to this instance.
        /// </summary>
        public static implicit operator VectorSystemCoordinateConvertor(AreaCoordinateConvertor acc)
        {
            return new VectorSystemCoordinateConvertor(acc);
        }

        public VectorSystemCoordinateConvertor VectorSystemCoordinateConvertor
        {
            get { return new VectorSystemCoordinateConvertor(this); }
        }

        /// <summary>
        /// OBSOLETE , don't use this, use on line with tollerance version
        /// </summary>
        /// <param name="pt"></param>
        /// <returns></returns>
        public bool IsPointOnCanvas(PointF pt)
        {
            return (pt.X >= 0) && (pt.Y >= 0) && (pt.X <= _canvasSize.Width) && (pt.Y <= _canvasSize.Height);
        }
      
        /// <summary>
        /// Accepts points up to tollerance units outside each edge; a tollerance of 0 gives the
        /// same test as the single-argument overload.
        /// </summary>
        public bool IsPointOnCanvas(PointF pt, float tollerance)
        {
            return (pt.X >= -tollerance) && (pt.Y >= -tollerance) && (pt.X <= _canvasSize.Width + tollerance) && (pt.Y <= _canvasSize.Height + tollerance);
        }

        /// <summary>
        /// Width of the global pixel world used for wrapping; half of it, 134217728, splits points
        /// into a left half and a right half.
        /// </summary>
        const float GpcWorldWidth = 268435456; //2^28
        private readonly ChartManager _chartManager;
        private readonly float _scale;
        private readonly RectangleF _globalPixelBounds;
        private readonly float _rotationRadians;
        private readonly SizeF _canvasSize;

        public RectangleF ProjectedBounds { get; set; }
    }

    /// <summary>
    /// A coordinate system converter for use with {Vector Library}-style vector data.
    /// </summary>
    public sealed class VectorSystemCoordinateConvertor : ICoordinateConverter
    {
        /// <summary>
        /// Internal, so instances come only from AreaCoordinateConvertor's implicit conversion or
        /// from its VectorSystemCoordinateConvertor property.
        /// </summary>
        internal VectorSystemCoordinateConvertor(AreaCoordinateConvertor areaCoordinateConvertor)
        {
            _areaCoordinateConvertor = areaCoordinateConvertor;
        }

        public PointF ToCanvasCoordinate(PrecisionPoint projectionCoordinate)
        {
            return _areaCoordinateConvertor.ToCanvasCoordinate(projectionCoordinate);
        }

        public PointF ToProjectedCoordinate(float latitude, float longitude)
        {
            throw new NotImplementedException("Not required for iOS");
        }

        public Point ToCanvasCoordinate(Location location)
        {
            throw new NotImplementedException("Not required for iOS");
        }

        public Point ToCanvasCoordinate(double lat, double lon)
        {
            throw new NotImplementedException("Not required for iOS");
        }

        public Location ToWorldCoordinate(Point canvasCoordinate)
        {
            throw new NotImplementedException("Not required for iOS");
        }

        public int ProjectionId
        {
            get { return Int32.MinValue; }
        }

        /// <summary>
        /// Returns x and y unchanged, so the incoming values are used directly as projected
        /// coordinates.
        /// </summary>
        public PrecisionPoint ToProjectedCoordFromSphericalMercator(double x, double y)
        {
            return new PrecisionPoint(x, y);
        }

        public float RotationRadians { get { return _areaCoordinateConvertor.RotationRadians; } }

        public SizeF CanvasSize { get { return _areaCoordinateConvertor.CanvasSize; } }

        private readonly AreaCoordinateConvertor _areaCoordinateConvertor;
    }
}
