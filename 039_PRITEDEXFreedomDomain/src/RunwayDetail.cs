using Garvelin.Components.Common;

namespace PRITEDEX.Freedom.Domain
{
    /// <summary>
    /// RunwayDetail defines the runway of airport element.
    /// </summary>
    public class RunwayDetail : IRunwayDetail
    {
        private string _runwayDetailId;
        private int _runwayId;
        private Location _location;
        private float _bearing;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="runwayDetailId">Runway detail id.</param>
        /// <param name="runwayId">Runway id.</param>
        /// <param name="location">Runway detail location.</param>
        /// <param name="bearing">Runway detail bearing.</param>
        public RunwayDetail(string runwayDetailId, int runwayId, Location location, float bearing)
        {
            // Fields are only set here and exposed through getters, so a runway end does not
            // change after it is built.
            _runwayDetailId = runwayDetailId;
            _runwayId = runwayId;
            _location = location;
            // The bearing is kept as the float passed in, with no rounding or normalising to a 0
            // to 360 range.
            _bearing = bearing;
        }

        /// <summary>
        /// Runway detail id.
        /// </summary>
        public string RunwayDetailId
        {
            get { return _runwayDetailId; }
        }

        /// <summary>
        /// Runway id.
        /// </summary>
        public int RunwayId
        {
            get { return _runwayId; }
        }

        /// <summary>
        /// Runway detail location.
        /// </summary>
        public Location Location
        {
            get { return _location; }
        }

        /// <summary>
        /// Runway detail bearing.
        /// </summary>
        public float Bearing
        {
            get { return _bearing; }
        }
    }
}
