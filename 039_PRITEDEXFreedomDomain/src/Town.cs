/*
 * Describes a named waypoint that also records its country id. The base is given zeros for its two
 * further values and the standard waypoint type.
 */
using Garvelin.Components.Common;

namespace PRITEDEX.Freedom.Domain
{
    public class Town : Waypoint
    {
        private readonly int _countryId;

        public Town(int id, string name, double latitude, double longitude, int countryId) : base(id, name, latitude, longitude, 0, 0, WaypointType.Standard)
        {
            _countryId = countryId;
        }

        public int CountryId
        {
            get { return _countryId; }
        }
    }
}
