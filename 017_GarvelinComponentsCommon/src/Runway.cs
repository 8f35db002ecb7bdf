/*
 * Holds the descriptive data of one runway: identifier, width and length, surface, owning airfield
 * id, bearing, the names of both ends and the location of its centre. Values are stored exactly as
 * given, with no validation or unit conversion.
 */
namespace Garvelin.Components.Common
{
    public class Runway
    {
        private string _dimension;
        private string _surface;
        private int _airFieldId;
        private string _endA;
        private string _endB;
        private bool _rnwLights;
        private short _dsplcdthr;
        private char _traffPattern;
        /// <summary>
        /// Width and Length are shorts, so they cannot hold values above 32767.
        /// </summary>
        private short _width;
        private short _length;
        private string _id;
        private Location _centerLoc;
        private float _bearing;

        #region public properties

        /// <summary>
        /// Sets every field except lights, displaced threshold and traffic pattern, which keep
        /// their defaults of false, 0 and '\0' until assigned through their properties.
        /// </summary>
        public Runway(string id, short width, short lenght, string dimension, string surface, int airfieldID, float bearing,
            string endA, string endB, Location center)
        {
            _id = id;
            _width = width;
            _length = lenght;
            _dimension = dimension;
            _surface = surface;
            _airFieldId = airfieldID;
            _bearing = bearing;
            _endA = endA;
            _endB = endB;
            _centerLoc = center;
        }

        /// <summary>
        /// Dimension, AirfieldId and Bearing have no setter, so their values are fixed at
        /// construction.
        /// </summary>
        public string Dimension
        {
            get { return _dimension; }
        }

        public short Width
        {
            get { return _width; }
            set { _width = value; }
        }

        public short Length
        {
            get { return _length; }
            set { _length = value; }
        }

        public string Surface
        {
            get { return _surface; }
            set { _surface = value; }
        }

        public int AirfieldId
        {
            get { return _airFieldId; }
        }

        public string EndA
        {
            get { return _endA; }
            set { _endA = value; }
        }

        public string EndB
        {
            get { return _endB; }
            set { _endB = value; }
        }

        public bool RunwayLights
        {
            get { return _rnwLights; }
            set { _rnwLights = value; }
        }

        public short DisplacedThreshold
        {
            get { return _dsplcdthr; }
            set { _dsplcdthr = value; }
        }

        public char TrafficPatternIndicator
        {
            get { return _traffPattern; }
            set { _traffPattern = value; }
        }

        /// <summary>
        /// Returns the centre point passed to the constructor, not the position of either runway
        /// end.
        /// </summary>
        public Location Location
        {
            get { return _centerLoc; }
            set { _centerLoc = value; }
        }

        /// <summary>
        /// Prefixes the id with "R"; a null id yields just "R" because string concatenation treats
        /// null as empty.
        /// </summary>
        public string UniqueDisplayKey => "R" + _id;

        public string ID
        {
            get { return _id; }
            set { _id = value; }
        }

        public float Bearing
        {
            get { return _bearing; }
        }

        #endregion
    }
}
