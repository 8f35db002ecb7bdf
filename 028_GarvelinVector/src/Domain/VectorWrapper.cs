/*
 * Pairs an entity with its id and projected points, and gives the points in the forms other code
 * uses. They come as latitude and longitude, in full or thinned for a zoom level, as precision
 * points, as a polygon for containment tests, or as a bounding extent with a point count for
 * compilation.
 */
using System.Collections.Generic;
using System.Drawing;
using PRITEDEX.Freedom.Drawing;
using Garvelin.Components.Common;
using PointF = System.Drawing.PointF;
using RectangleF = PRITEDEX.Freedom.Drawing.RectangleF;

// ReSharper disable once CheckNamespace
namespace Garvelin.Vector.Domain
{
    public class VectorWrapper<T> where T : IVectorDefinition
    {
        private readonly uint _entityId;
        #region Field: WrappedEntity

        [NotNull] private readonly T _wrappedEntity;

        #endregion
        #region Field: Points

        /// <summary>
        /// The setter replaces the array, which changes every later result drawn from it.
        /// </summary>
        [NotNull] private VectorPoint[] _points;

        #endregion

        public VectorWrapper(uint entityId, [NotNull] T wrappedEntity, [NotNull] VectorPoint[] points)
        {
            _entityId = entityId;
            _points = points;
            _wrappedEntity = wrappedEntity;
        }

        #region Explicit properties
        public int StyleId
        {
            get { return WrappedEntity.GetStyleId(); }
        }

        #endregion
        #region Entity properties

        [NotNull]
        public VectorPoint[] Points
        {
            get { return _points; }
            set { _points = value; }
        }

        public T WrappedEntity
        {
            get { return _wrappedEntity; }
        }

        public uint EntityId
        {
            get { return _entityId; }
        }
        #endregion

        [NotNull]
        public List<Location> GetPointsInterpolated(int zoomLevel)
        {
            // Increase for a better match
            zoomLevel += 2;

            // The capacity is only an estimate, but it divides by 21 minus the raised level. Input
            // levels must therefore stay below 19: level 19 divides by zero, and higher levels
            // give a negative capacity whenever there are points.
            var locations = new List<Location>(_points.Length / (21 - zoomLevel));
            for (var i = 0; i < _points.Length; i++)
            {
                var point = _points[i];
                // A point is kept when its rating is at or below the raised level. A point rated
                // exactly at the level also skips the next InterpolationOffset - 1 points: at i 5
                // with offset 3, i becomes 7 and the loop's increment moves it to 8, so points 6
                // and 7 are left out.
                if (point.InterpolationRating <= zoomLevel)
                {
                    var location = SphericalMercator.ProjectionToLatLon(point.X, point.Y, true);
                    locations.Add(location);
                    if (point.InterpolationRating == zoomLevel)
                    {
                        i += point.InterpolationOffset-1;
                    }
                }
            }
            return locations;
        }

        [NotNull]
        public List<Location> GetAllPoints()
        {
            var locations = new List<Location>(_points.Length);
            for (var i = 0; i < _points.Length; i++)
            {
                var point = _points[i];
                var location = SphericalMercator.ProjectionToLatLon(point.X, point.Y, true);
                locations.Add(location);
            }
            return locations;
        }

        [NotNull]
        public List<PrecisionPoint> GetSmcPoints()
        {
            var points = new List<PrecisionPoint>(_points.Length);
            for (var i = 0; i < _points.Length; i++)
            {
                var point = _points[i];
                points.Add(new PrecisionPoint(point.X, point.Y));
            }
            return points;
        }

        public bool Contains(PointF point)
        {
            return ShapeHelper.PolygonContains(point, _points);
        }

        public bool Contains( [NotNull] Location point)
        {
            // The location is projected as the points are, then tested against them.
            var projected = SphericalMercator.LatLonToProjection(point.Latitude, point.Longitude, true);
            return Contains(new PointF((float)projected.X, (float)projected.Y));
        }

        public EntityCompilationData GetCompilationData()
        {
            // With no points the result is an empty extent and a count of 0; otherwise a zero-size
            // rectangle at the first point grows to take in each later point.
            if (_points.Length == 0) return new EntityCompilationData(_entityId, RectangleF.Empty, (uint)_points.Length);
            var extent = new RectangleF((float)_points[0].X, (float)_points[0].Y, 0, 0);
            for (var i = 1; i < _points.Length; i++)
                extent.ExpandTo((float)_points[i].X, (float)_points[i].Y);
            return new EntityCompilationData(_entityId, extent, (uint)_points.Length);
        }

        public VectorWrapper<IVectorDefinition> ToNonGeneric()
        {
            // The new wrapper shares this points array instead of copying it.
            return new VectorWrapper<IVectorDefinition>(EntityId, WrappedEntity, Points);
        }
    }
}
