using System;

namespace Garvelin.Components.Common
{
    /// <summary>
    /// Event data carrying a waypoint.
    /// </summary>
    public class WaypointEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="WaypointEventArgs"/> class.
        /// </summary>
        /// <param name="waypoint">The waypoint.</param>
        public WaypointEventArgs(Waypoint waypoint)
        {
            // Stored as given, with no null check. The public setter lets handlers replace it.
            Waypoint = waypoint;
        }

        /// <summary>
        /// Gets or sets the waypoint.
        /// </summary>
        public Waypoint Waypoint { get; set; }
    }
}
