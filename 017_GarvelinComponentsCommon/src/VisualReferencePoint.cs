/*
 * A waypoint with an identity and an effective-from date; its Name shows the identity appended to
 * the stored name, and Clone copies both extra fields.
 */
using System;

namespace Garvelin.Components.Common
{
    /// <summary>
    /// Represents an official Visual Reference Point, examples are VRP, ENR and COMP waypoint types
    /// </summary>
    [Serializable]
    public class VisualReferencePoint : Waypoint, IVisualReferencePoint, ICloneable
    {
        #region fields

        private string _identity;
        private DateTime _effectiveFrom;

        #endregion

        #region ctors

        /// <summary>
        /// Used by Clone, which fills the fields afterwards.
        /// </summary>
        internal VisualReferencePoint()
        {
        }

        public VisualReferencePoint(
            int id,
            string name,
            double latitude,
            double longitude,
            float altitude,
            int pathOrder,
            WaypointType type,
            string identity,
            DateTime effectiveFrom) : base(id, name, latitude, longitude, altitude, pathOrder, type)
        {
            _identity = identity;
            _effectiveFrom = effectiveFrom;
        }

        #endregion

        #region methods

        public override object Clone()
        {
            var waypoint = new VisualReferencePoint();
            CopyValues(waypoint);

            // CopyValues copies the raw _name, not the decorated Name, so the clone's name is not
            // decorated twice.
            waypoint._identity = _identity;
            waypoint._effectiveFrom = _effectiveFrom;

            return waypoint;
        }

        #endregion

        #region properties

        public string Identity => _identity;

        public DateTime EffectiveFrom => _effectiveFrom;

        public override string Name
        {
            // Reading decorates the stored name and writing stores it as given: name ALPHA with
            // identity X1 reads as "ALPHA ( X1 )", and a null identity leaves empty parentheses.
            // ToString returns this decorated form.
            get => $"{base.Name} ( {Identity} )";
            set => _name = value;
        }

        public string WaypointName => _name;

        #endregion
    }
}
