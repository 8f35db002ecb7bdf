/*
 * Extends a Location, created at altitude zero, with the id of its airspace plus a boundary
 * character, a radius and start and end bearings. All of these are fixed at construction and
 * exposed read-only. The Location property returns the point itself, so it can be passed wherever
 * a plain Location is expected.
 */
using Garvelin.Components.Common;

namespace PRITEDEX.Freedom.Domain
{
    public class AirspacePoint : Location, IAirspacePoint
    {
        private int _airspaceId;
        private char _boundary;
        private double _radius;
        private Bearing _bearingStart;
        private Bearing _bearingEnd;

        public AirspacePoint(int airspaceId, double latitude, double longitude, double radius, Bearing bearingStart, Bearing bearingEnd, char boundary)
            : base(latitude, longitude, 0)
        {
            _airspaceId = airspaceId;
            _boundary = boundary;
            _radius = radius;
            _bearingStart = bearingStart;
            _bearingEnd= bearingEnd;

        }

        public Location Location
        {
            get { return this; }
        }

        public int AirspaceId
        {
            get { return _airspaceId; }
        }

        public char Boundary
        {
            get { return _boundary; }
        }
        public double Radius
        {
            get { return _radius; }
        }
        public Bearing BearingStart
        {
            get { return _bearingStart; }
        }
        public Bearing BearingEnd
        {
            get { return _bearingEnd; }
        }
    }
}
