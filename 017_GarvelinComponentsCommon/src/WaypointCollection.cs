/*
 * A serialisable list of waypoints whose copying constructor copies references, so both lists
 * share the same Waypoint objects.
 */
using System;
using System.Collections.Generic;

namespace Garvelin.Components.Common
{
    [Serializable]
    public class WaypointCollection : List<Waypoint>
    {
        #region ctors

        public WaypointCollection()
        {
        }

        public WaypointCollection(IEnumerable<Waypoint> baseList) : base(baseList)
        {
        }

        #endregion
    }
}
