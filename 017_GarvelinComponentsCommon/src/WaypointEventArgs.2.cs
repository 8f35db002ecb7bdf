/*
 * Wraps one Waypoint as event data; handlers may read or replace it.
 */
using System;

namespace Garvelin.Components.Common
{
    public class WaypointEventArgs : EventArgs
    {
        public WaypointEventArgs(Waypoint waypoint)
        {
            this.Waypoint = waypoint;
        }

        public Waypoint Waypoint { get; set; }
    }
}
