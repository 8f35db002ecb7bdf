/*
 * Wraps a Waypoint with per-leg route data: distance, bearing, estimated time and total distance
 * remaining. The Waypoint members forward each read and write to the wrapped instance. Only the
 * leg data, Icon and UniqueIdentifier are stored on the wrapper itself. Everything else reads from
 * or writes into the wrapped waypoint, so a change made through a RouteInformation is a change to
 * that waypoint.
 */
using System;
using Garvelin.Components.Common;

namespace PRITEDEX.Freedom.Domain {
    public class RouteInformation : Waypoint {
        /// <summary>
        /// Each instance gets a fresh value from this initializer, clones included, so identifiers
        /// differ unless the setter overrides them.
        /// </summary>
        private Guid _uniqueIdentifier = Guid.NewGuid();
        private Distance _distance;
        private Bearing _bearing;
        private TimeSpan _estimatedTime;
        private Distance _totalDistanceRemaining;
        /// <summary>
        /// Held by reference and never replaced. Every forwarding member below dereferences it, so
        /// a null waypoint makes those members throw.
        /// </summary>
        private readonly Waypoint _waypoint;

        /// <summary>
        /// Stores the arguments as given; no value is checked or derived.
        /// </summary>
        public RouteInformation(Waypoint waypoint, Distance distance, Bearing bearing, TimeSpan estimatedTime, Distance totalRemainingDistance) {
            _waypoint = waypoint;
            _distance = distance;
            _bearing = bearing;
            _estimatedTime = estimatedTime;
            _totalDistanceRemaining = totalRemainingDistance;
        }

        public Distance Distance {
            get { return _distance; }
            set { _distance = value; }
        }

        public Bearing Bearing {
            get { return _bearing; }
            set { _bearing = value; }
        }

        public TimeSpan EstimatedTime {
            get { return _estimatedTime; }
            set { _estimatedTime = value; }
        }


        public Distance TotalDistanceRemaining {
            get { return _totalDistanceRemaining; }
            set { _totalDistanceRemaining = value; }
        }


        public Location Location {
            get {
                return _waypoint.Location;
            }
        }

        #region Waypoint overrides
        public int Id {
            get { return _waypoint.Id; }
            set {
                _waypoint.Id = value;
            }
        }
        public int PathOrder {
            get { return _waypoint.PathOrder; }
            set {
                _waypoint.PathOrder = value;
            }
        }
        public string Name {
            get { return _waypoint.Name; }
            set {
                _waypoint.Name = value;
            }
        }

        public string Identification {
            get { return _waypoint.Identification; }
            set {
                _waypoint.Identification = value;
            }
        }


        public decimal Frequency {
            get { return _waypoint.Frequency; }
            set {
                _waypoint.Frequency = value;
            }
        }
        public WaypointType Type {
            get { return _waypoint.Type; }
            set {
                _waypoint.Type = value;
            }
        }

        /// <summary>
        /// Not forwarded. Unlike the other Waypoint members, the icon is kept on the wrapper and
        /// starts at its type's default.
        /// </summary>
        public WaypointIcon Icon { get; set; }


        /// <summary>
        /// Coordinate members pass through the wrapped waypoint's Location property, reading and
        /// writing the object that property returns.
        /// </summary>
        public double Latitude {
            get { return _waypoint.Location.Latitude; }
            set {
                _waypoint.Location.Latitude = value;
            }
        }
        public double Longitude {
            get { return _waypoint.Location.Longitude; }
            set {
                _waypoint.Location.Longitude = value;
            }
        }
        public float Altitude {
            get { return _waypoint.Location.AltitudeMetres; }
            set {
                _waypoint.Location.AltitudeMetres = value;
            }
        }
        public double X {
            get { return _waypoint.Location.X; }
            set {
                _waypoint.Location.X = value;
            }
        }
        public double Y {
            get { return _waypoint.Location.Y; }
            set {
                _waypoint.Location.Y = value;
            }
        }

        #endregion
        /// <summary>
        /// The copy shares the same wrapped waypoint, so a forwarded setter on either object
        /// affects both. The copy gets a new UniqueIdentifier and does not carry over Icon.
        /// </summary>
        public object Clone() {
            return new RouteInformation(_waypoint, _distance, _bearing, _estimatedTime, _totalDistanceRemaining);
        }

        public bool SearchMatchedPrimaryField {
            get { return _waypoint.SearchMatchedPrimaryField; }
            set {
                _waypoint.SearchMatchedPrimaryField = value;
            }
        }

        public string SearchDisplayMember {
            get { return _waypoint.SearchDisplayMember; }
        }

        public Guid UniqueIdentifier {
            get { return _uniqueIdentifier; }
            set { _uniqueIdentifier = value; }
        }
    }
}
