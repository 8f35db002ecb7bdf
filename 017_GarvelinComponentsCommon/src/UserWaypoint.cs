/*
 * A waypoint created with WaypointType.User that also carries a modification date, which Clone
 * copies along with the base fields.
 */
using System;

namespace Garvelin.Components.Common
{
    [Serializable]
    public class UserWaypoint : Waypoint
    {
        #region fields

        private DateTime _modifiedDate;

        public UserWaypoint(
            int id, 
            string name, 
            string identification, 
            decimal frequency, 
            double latitude, 
            double longitude, 
            float altitude, 
            int pathOrder) :
            base(
                id, 
                name, 
                identification, 
                frequency, 
                latitude, 
                longitude, 
                altitude, 
                pathOrder, 
                WaypointType.User)
        {
        }

        /// <summary>
        /// Uses id -1, empty name and identification, and zero frequency, coordinates, altitude and
        /// path order.
        /// </summary>
        public UserWaypoint() 
            : this(-1, string.Empty, string.Empty, 0, 0, 0, 0, 0)
        {
        }

        #region properties

        public DateTime ModifiedDate
        {
            get => _modifiedDate;
            set => _modifiedDate = value;
        }

        #endregion

        #endregion

        #region methods

        public override object Clone()
        {
            // CopyValues fills only Waypoint fields, so the date is copied separately. Fields that
            // CopyValues leaves out, such as UniqueIdentifier, Icon and IsTarget, stay at the new
            // object's defaults, so the clone gets a fresh Guid.
            var waypoint = new UserWaypoint();
            CopyValues(waypoint);
            waypoint._modifiedDate = _modifiedDate;
            return waypoint;
        }

        #endregion
    }
}
