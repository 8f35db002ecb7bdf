using System;

namespace Garvelin.Components.Common
{
    /// <summary>
    /// A Location that carries identity, route order, and fuel and timing data.
    /// </summary>
    [Serializable]
    public class Waypoint : Location, ICloneable, IWaypoint
    {
        #region static members

        public bool ForceDrawCircle;

        #endregion

        #region static methods

        /// <summary>
        /// This gives id 0, unlike the Waypoint(Location) constructor, which uses id -1.
        /// </summary>
        public static Waypoint FromLocation(Location location)
        {
            return new Waypoint(
                0,
                "",
                location.Latitude,
                location.Longitude,
                location.AltitudeMetres,
                0,
                WaypointType.Standard);
        }

        #endregion

        #region fields

        #region protected fields

        protected int _id;
        protected int _pathOrder;
        protected string _name;
        protected WaypointType _type;
        protected decimal _frequency;
        protected string _identification;
        /// <summary>
        /// Each instance gets a fresh Guid. CopyValues does not copy it, so clones get their own
        /// identifier.
        /// </summary>
        private Guid _uniqueIdentifier = Guid.NewGuid();
        /// <summary>
        /// True by default, so SearchDisplayMember puts the name first.
        /// </summary>
        protected bool _searchIsNameMatched = true;

        #endregion

        #endregion

        #region ctors

        /// <summary>
        /// Id 0, with name and identification left null; the other constructors give empty strings.
        /// </summary>
        public Waypoint() : base(0, 0)
        {
        }

        /// <summary>
        /// Id -1 with an empty name; latitude, longitude and altitude come from the location.
        /// </summary>
        public Waypoint(Location location)
            : this(-1, "", string.Empty, 0, location.Latitude, location.Longitude, location.AltitudeMetres, 0,
                WaypointType.Standard)
        {
        }

        public Waypoint(double latitude, double longitude, Distance altitude)
            : this(
                -1, "", string.Empty, 0, latitude, longitude, altitude.Metres, 0, WaypointType.Standard)
        {
        }


        public Waypoint(int id, string name, double latitude, double longitude, float altitude, int pathOrder,
            WaypointType type = WaypointType.Standard) : this(id, name, string.Empty, 0, latitude, longitude, altitude, pathOrder, type)
        {
        }

        public Waypoint(int id, string name, string identification, decimal frequency, double latitude,
            double longitude, float altitude, int pathOrder, WaypointType type) : base(latitude, longitude, altitude)
        {
            _id = id;
            _pathOrder = pathOrder;
            _name = name;
            _type = type;

            _frequency = frequency;
            _identification = identification;
        }

        #endregion

        #region properites

        /// <summary>
        /// Returns this same instance, so changes made through it change the waypoint.
        /// </summary>
        public Location Location => this;

        public int Id
        {
            get => _id;
            set => _id = value;
        }

        public int PathOrder
        {
            get => _pathOrder;
            set => _pathOrder = value;
        }

        public WaypointType Type
        {
            get => _type;
            set => _type = value;
        }

        /// <summary>
        /// Takes longitude first, unlike the constructors. A null altitude leaves the current one
        /// in place.
        /// </summary>
        public void SetPosition(double longitude, double latitude, float? altitudeMetres = null)
        {
            Longitude = longitude;
            Latitude = latitude;
            if (altitudeMetres != null)
                AltitudeMetres = altitudeMetres.Value;
        }

        /// Unique Identifier to Get Location on Map View for any Location
        public Guid UniqueIdentifier
        {
            get => _uniqueIdentifier;
            set => _uniqueIdentifier = value;
        }

        public WaypointIcon Icon { get; set; }

        #endregion

        #region properites

        public virtual string Name
        {
            get => _name;
            set => _name = value;
        }

        public virtual string Identification
        {
            get => _identification;
            set => _identification = value;
        }

        public virtual decimal Frequency
        {
            get => _frequency;
            set => _frequency = value;
        }

        #region Search

        [System.Xml.Serialization.XmlIgnore]
        public bool SearchMatchedPrimaryField
        {
            get => _searchIsNameMatched;
            set => _searchIsNameMatched = value;
        }

        [System.Xml.Serialization.XmlIgnore]
        public string SearchDisplayMember
        {
            get
            {
                // The matched field comes first and the other goes in brackets; an empty other
                // field is left out. Example: name "Kilo" and identification "K1" give "Kilo
                // (K1)", or "K1 (Kilo)" when the match was on identification.
                if (_searchIsNameMatched)
                {
                    if (string.IsNullOrEmpty(_identification))
                    {
                        return _name;
                    }

                    return string.Format("{0} ({1})", _name, _identification);
                }

                if (string.IsNullOrEmpty(_name))
                {
                    return _identification;
                }

                // The placeholders are swapped so that identification comes first.
                return string.Format("{1} ({0})", _name, _identification);
            }
        }

        #endregion

        #endregion

        #region methods

        // copy to a waypoint
        protected void CopyValues(Waypoint toWaypoint)
        {
            // Not copied: the Guid, Icon, IsTarget, IsDisplayPoint, WaypointTime, TargetTime,
            // ForceDrawCircle and the search flag. These keep the destination's values.
            toWaypoint._id = _id;
            toWaypoint._name = _name;
            toWaypoint._identification = _identification;
            toWaypoint._frequency = _frequency;
            toWaypoint.Latitude = Latitude;
            toWaypoint.Longitude = Longitude;
            toWaypoint.AltitudeMetres = AltitudeMetres;
            toWaypoint._pathOrder = _pathOrder;
            toWaypoint._type = _type;
            toWaypoint.HourlyFuelBurn = HourlyFuelBurn;
            toWaypoint.Speed = Speed;
            toWaypoint.HoldTime = HoldTime;
            toWaypoint.HoldHourlyFuelBurn = HoldHourlyFuelBurn;
            toWaypoint.HideFuelCircle = HideFuelCircle;
        }

        public virtual object Clone()
        {
            var waypoint = new Waypoint();
            CopyValues(waypoint);

            return waypoint;
        }

        /// <summary>
        /// Overwrites only the fields CopyValues sets; the destination keeps its own identifier and
        /// everything else.
        /// </summary>
        public void CloneTo(Waypoint destinationWaypoint)
        {
            CopyValues(destinationWaypoint);
        }

        public override string ToString()
        {
            // Name is virtual, so a VisualReferencePoint prints with its identity.
            return Name;
        }

        public Volume? HourlyFuelBurn { get; set; }
        public Speed? Speed { get; set; }
        public TimeSpan HoldTime { get; set; }
        public Volume HoldHourlyFuelBurn { get; set; }

        public bool HideFuelCircle { get; set; } = false;

        public bool IsTarget { get; set; } = false;

        public bool IsDisplayPoint { get; set; } = false;

        /// <summary>
        /// XmlSerializer does not write this, so it is lost on an XML round trip.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore] public WaypointTime WaypointTime { get; set; }

        public DateTime? TargetTime { get; set; }

        #endregion
    }

    /// <summary>
    /// Represents a time related to a <see cref="Waypoint"/>. The time is a combination of a base time (typically the passage
    /// time at the first waypoint on the route) and the cumulative <see cref="TimeSpan"/> since that base time.
    /// The base time can be adjusted, in which case either a new <see cref="TimeSpan"/> offset is calculated, or the existing
    /// <see cref="TimeSpan"/> is preserved.
    /// </summary>
    public class WaypointTime
    {
        /// <summary>
        /// Gets or sets the base <see cref="DateTime"/> for the <see cref="Waypoint"/>.
        /// </summary>
        public DateTime BaseTime { get; set; }

        /// <summary>
        /// Gets or sets an optional <see cref="TimeSpan"/> offset from <see cref="BaseTime"/> for the <see cref="Waypoint"/>.
        /// </summary>
        public TimeSpan? Offset { get; set; }

        /// <summary>
        /// Gets the calculated <see cref="DateTime"/> of this instance.
        /// </summary>
        public DateTime Time => Offset.HasValue ? BaseTime + Offset.Value : BaseTime;

        /// <summary>
        /// Creates a new instance of <see cref="WaypointTime"/> from a specified base <see cref="DateTime"/> and offset <see cref="TimeSpan"/>.
        /// </summary>
        /// <param name="time">A <see cref="DateTime"/> used as the base time for this instance.</param>
        /// <param name="offset">A <see cref="TimeSpan"/> used as an offset from the base time for this instance.</param>
        public WaypointTime(DateTime time, TimeSpan? offset)
        {
            BaseTime = time;
            Offset = offset;
        }

        /// <summary>
        /// Updates the base <see cref="DateTime"/> of this instance.
        /// </summary>
        /// <param name="time">A <see cref="DateTime"/> to set the base time for this instance.</param>
        /// <param name="shiftOffset">Indicates whether the offset should be recalculated or if the existing offset should be preserved.</param>
        public void UpdateTime(DateTime time, bool shiftOffset = false)
        {
            // With shiftOffset, the offset is recomputed so that Time stays where it was. Example:
            // base 10:00 with offset 30 min gives Time 10:30; UpdateTime(10:10, true) gives offset
            // 20 min and Time is still 10:30. Without the flag, Time becomes 10:40. With no
            // offset, Time follows the base either way.
            if (shiftOffset)
            {
                // If the user has shifted this time at a waypoint, we need to shift the offsets and times for every waypoint accordingly
                if (Offset != null)
                {
                    // Must be read before BaseTime changes, because Time depends on BaseTime.
                    var timeRemoved = Time - time;

                    // Set our offset correctly
                    Offset = timeRemoved;
                }
            }

            // Update the base time in both cases in any event
            BaseTime = time;
        }

        /// <summary>
        /// Updates the base <see cref="DateTime"/> and <see cref="TimeSpan"/> offset of this instance.
        /// </summary>
        /// <param name="time">A <see cref="DateTime"/> to set the base time for this instance.</param>
        /// <param name="offset">
        /// A <see cref="TimeSpan"/> to set the offset base from the base time for this instance (or <see langword="null" /> to clear).
        /// </param>
        public void FixTime(DateTime time, TimeSpan? offset)
        {
            // Directly update the data, ignoring the offsets
            BaseTime = time;
            // A null offset makes Time equal the base time.
            Offset = offset;
        }
    }
}
