/*
 * Turns a wrapped vector entity into display data: its description, its id, each point converted
 * from projected coordinates to latitude and longitude, and a center taken as the plain mean of
 * those points. ToWaypoint turns that center and description into a marker waypoint.
 */
using System.Collections.Generic;
using Garvelin.Components.Common;

// ReSharper disable once CheckNamespace

namespace Garvelin.Vector.Domain
{
    public class VectorEntity<T> where T : IVectorDefinition
    {
        [NotNull] private readonly string _description;
        private readonly uint _entityId;
        [NotNull] private readonly List<Location> _points;
        [NotNull] private readonly Location _centerLocation;

        /// <summary>
        /// Adds each converted point's Y to Latitude and its X to Longitude, then divides by the
        /// point count; points at latitude 50 and 52 give 51. The mean is over points rather than
        /// area, so densely drawn stretches pull the center toward them.
        /// </summary>
        protected VectorEntity([NotNull] VectorWrapper<T> vectorWrapper)
        {
            _description = vectorWrapper.WrappedEntity.GetDescription();
            _entityId = vectorWrapper.EntityId;
            _points = new List<Location>(vectorWrapper.Points.Length);
            _centerLocation = new Location();
            for (var i = 0; i < vectorWrapper.Points.Length; i++)
            {
                var point = vectorWrapper.Points[i];
                var location = SphericalMercator.ProjectionToLatLon(point.X, point.Y, true);
                Points.Add(location);
                CenterLocation.Latitude += location.Y;
                CenterLocation.Longitude += location.X;
            }
            CenterLocation.Latitude /= vectorWrapper.Points.Length;
            CenterLocation.Longitude /= vectorWrapper.Points.Length;
        }

        [NotNull]
        public string Description
        {
            get { return _description; }
        }

        [NotNull]
        public List<Location> Points
        {
            get { return _points; }
        }

        [NotNull]
        public Location CenterLocation
        {
            get { return _centerLocation; }
        }

        public uint EntityId
        {
            get { return _entityId; }
        }

        public virtual Waypoint ToWaypoint()
        {
            return new Waypoint(-1, Description, CenterLocation.Latitude, CenterLocation.Longitude, 0, 0, WaypointType.Marker);
        }
    }
}
