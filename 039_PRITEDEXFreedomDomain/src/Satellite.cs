namespace PRITEDEX.Freedom.Domain
{
    /// <summary>
    /// Represents GPS SNR information about current view of a satellite.
    /// </summary>
    public class Satellite
    {
        /// <summary>
        /// Unlike the other fields the id is not readonly, though only the constructor assigns it.
        /// </summary>
        private int _id;
        private readonly int _snr;
        private readonly int _elevation;
        private readonly int _azimuth;
        private readonly bool _active;
        private readonly int _channel;

        /// <summary>
        /// Initializes a new instance of the <see cref="Satellite"/> class.
        /// </summary>
        /// <param name="id">Satellite PRN number</param>
        /// <param name="snr">The SNR.</param>
        /// <param name="elevation">The elevation.</param>
        /// <param name="azimuth">The azimuth.</param>
        /// <param name="active">SNR active.</param>
        /// <param name="channel">The channel.</param>
        public Satellite(int id, int snr, int elevation, int azimuth, bool active, int channel)
        {
            // Every value is copied as given; no range is checked, so SNR, elevation, azimuth and
            // channel may hold whatever the receiver reported, including zero.
            _id = id;
            _snr = snr;
            _elevation = elevation;
            _azimuth = azimuth;
            // Active is stored separately from SNR, so a satellite can carry an SNR value while
            // not being marked active.
            _active = active;
            _channel = channel;
        }
        
        /// <summary>
        /// Gets the id.
        /// </summary>
        /// <value>The id.</value>
        public int Id
        {
            get { return _id; }
        }

        /// <summary>
        /// Gets the SNR.
        /// </summary>
        /// <value>The SNR.</value>
        public int SNR
        {
            get { return _snr; }
        }

        /// <summary>
        /// Gets the elevation.
        /// </summary>
        /// <value>The elevation.</value>
        public int Elevation
        {
            get { return _elevation; }
        }

        /// <summary>
        /// Gets the azimuth.
        /// </summary>
        /// <value>The azimuth.</value>
        public int Azimuth
        {
            get { return _azimuth; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is SNR active.
        /// </summary>
        /// <value><c>true</c> if active; otherwise, <c>false</c>.</value>
        public bool Active
        {
            get { return _active; }
        }

        /// <summary>
        /// Gets the channel.
        /// </summary>
        /// <value>The channel.</value>
        public int Channel
        {
            get { return _channel; }
        }
    }
}
