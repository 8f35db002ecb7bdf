/*
 * Holds one flight log entry, built in one of two ways. It is either built from stored route data
 * with IDs, aircraft, creation date and a deletion flag, or from a log file name with only times,
 * distance and endpoints. Display properties derive their text from the take-off flag and from
 * whether the end time follows the start, so one instance can render as a take-off row or as a
 * landing row. The static helper computes the bounding box of a GPS track.
 */
using System;
using Garvelin.Components.Common;

namespace PRITEDEX.Freedom.Domain
{
    public class FlightLog
    {
        private readonly int _aircraftId;
        private readonly DateTime _creationDate;
        private readonly Distance _distance;
        private readonly int _routeId;
        private DateTime _endDate;
        private string _from;
        private bool _isTakeOff;
        private DateTime _startDate;
        private string _to;
        private bool _validEndDate;
        private readonly bool _isDeleted;
        private string _logFileName;

        /// <summary>
        /// Always starts as a take-off entry with no Relative; the end date counts as valid when it
        /// is not earlier than the start.
        /// </summary>
        public FlightLog(int routeId, DateTime creationDate, DateTime startDate, DateTime endDate, int aircraftId,
            Distance distance, string takeOffLandingIndicator, string from, string to, int id, bool isDeleted)
        {
            _routeId = routeId;
            _creationDate = creationDate;
            _startDate = startDate;
            _endDate = endDate;
            _aircraftId = aircraftId;
            _distance = distance;
            TakeOffLanding = takeOffLandingIndicator;
            _isTakeOff = true;
            _from = from;
            _to = to;
            Id = id;
            _isDeleted = isDeleted;
            _validEndDate = _endDate >= _startDate;
            Relative = null;
        }

        /// <summary>
        /// Leaves IDs, aircraft, creation date and TakeOffLanding at their defaults, the take-off
        /// flag false and the end date marked invalid, so the display properties show the landing
        /// view with "-" until EndDate is assigned.
        /// </summary>
        public FlightLog(String fileName, DateTime startDate, DateTime endDate, Distance distance, String from, String to)
        {
            _logFileName = fileName;
            _startDate = startDate;
            _endDate = endDate;
            _distance = distance;
            _from = from;
            _to = to;
        }

        public int Id { get; set; }
        public DateTime CreationDate { get { return _creationDate; } }
        public string Name { get { return _from + " - " + _to; } }
        public int RouteId { get { return _routeId; } }
        public DateTime StartDate { get { return _startDate; } }
        /// <summary>
        /// The setter recomputes validity with a strict comparison, so an end equal to the start
        /// counts as valid after construction but invalid after assignment.
        /// </summary>
        public DateTime EndDate { get { return _endDate; } set { _endDate = value; _validEndDate = _endDate > _startDate; } }
        public int MinutesLogged
        {
            // Whole minutes, truncated: start 10:00:00 and end 11:30:45 give 90; an end before the
            // start gives 0.
            get { return _endDate < _startDate ? 0 : (int)_endDate.Subtract(_startDate).TotalMinutes; }
        }
        public int AircraftId { get { return _aircraftId; } }
        public string From { get { return _from; } set { _from = value; } }
        public string To { get { return _to; } set { _to = value; } }
        public Distance DistanceValue { get { return _distance; } }
        public bool IsTakeOff { get { return _isTakeOff; } set { _isTakeOff = value; } }
        public string TakeOffLanding { get; set; }
        /// <summary>
        /// Take-off rows show the start; landing rows show the end, or "-" when the end is not
        /// valid.
        /// </summary>
        public string TakeOffLandingDates { get { return _isTakeOff ? _startDate.ToString("dd.MM.yyyy") : (_validEndDate ? _endDate.ToString("dd.MM.yyyy") : "-"); } }
        public string TakeOffLandingTimes { get { return _isTakeOff ? _startDate.ToString("HH:mm:ss") : (_validEndDate ? _endDate.ToString("HH:mm:ss") : "-"); } }
        public string ToFrom { get { return _isTakeOff ? _from : _to; } }
        /// <summary>
        /// A landing duration uses TimeSpan text, e.g. one and a half hours gives "01:30:00".
        /// </summary>
        public string Duration { get { return _isTakeOff ? "0" : (_validEndDate ? (_endDate - _startDate).ToString() : "-"); } }
        public FlightLog Relative { get; set; }
        public bool IsDeleted { get { return _isDeleted; } }
        public string LogFileName { get { return _logFileName; } set { _logFileName = value; } }

        public override string ToString()
        {
            return string.Format(
                "[FlightLog: Id={0}, CreationDate={1}, Name={2}, RouteId={3}, StartDate={4}, EndDate={5}, MinutesLogged={6}, AircraftId={7}, From={8}, To={9}, DistanceValue={10}, IsTakeOff={11}, TakeOffLanding={12}, TakeOffLandingDates={13}, TakeOffLandingTimes={14}, ToFrom={15}, Duration={16}, Relative={17}, IsDeleted={18}, LogFileName={19}]",
                Id, CreationDate, Name, RouteId, StartDate, EndDate, MinutesLogged, AircraftId, From, To, DistanceValue,
                IsTakeOff, TakeOffLanding, TakeOffLandingDates, TakeOffLandingTimes, ToFrom, Duration, Relative,
                IsDeleted, LogFileName);
        }

        /// <summary>
        /// Returns null for an empty array.
        /// </summary>
        [CanBeNull]
        public static Region GetFlightLogBoundingRegion([NotNull] GpsData[] dataItems)
        {
            if (dataItems.Length == 0)
                return null;
            // Seeding all four edges from the first point lets the loop use else-if, since a value
            // above the north edge cannot also be below the south edge.
            var loc = dataItems[0];
            var northEdge = loc.Latitude;
            var southEdge = loc.Latitude;
            var eastEdge = loc.Longitude;
            var westEdge = loc.Longitude;

            for (var i = 1; i < dataItems.Length; i++)
            {
                var current = dataItems[i];

                if (current.Latitude > northEdge)
                    northEdge = current.Latitude;
                else if (current.Latitude < southEdge)
                    southEdge = current.Latitude;

                if (current.Longitude > eastEdge)
                    eastEdge = current.Longitude;
                else if (current.Longitude < westEdge)
                    westEdge = current.Longitude;
            }
            // Example: points (lat 10, lon 5), (12, 3) and (9, 7) give west 3, north 12, east 7
            // and south 9, passed in that order.
            return new Region(westEdge, northEdge, eastEdge, southEdge);
        }

    }
}
