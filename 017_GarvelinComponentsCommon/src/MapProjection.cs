using System;

namespace Garvelin.Components.Common
{
    /// <summary>
    /// Map projection
    /// </summary>
    public abstract class MapProjection : IMapProjection, IListableItem
    {
        /// <summary>
        /// Which fields are filled depends on the constructor used. The rest keep their defaults:
        /// null strings, zero numbers, false flags.
        /// </summary>
        private int _id;
        private string _code;
        private double _originalLatitude, _originalLongitude, _parallelOne, _parallelTwo, _falseEasting, _falseNorthing, _scaleFactor;
        private string _datum;
        private string _type;
        private string _defaultMapSeriesCode;
        private string _mapGroupCode;
        private int _mapGroupId;
        private bool _isUpdated;
        private string _imageSource;
        private bool _isDefault;

        /// <summary>
        /// Converts lat lons to projection coordinates.
        /// Geodetic means: x=>latitude y=>longitude
        /// </summary>
        /// <param name="x">x,east</param>
        /// <param name="y">y,nord</param>
        /// <returns></returns>
        public abstract Location GeodeticToProjection(double x, double y);

        /// <summary>
        /// Converts projection coordinates to lat london
        /// Geodetic means: x=>latitude y=>longitude
        /// </summary>
        /// <param name="lon">Longitude east</param>
        /// <param name="lat">Latitude nord</param>
        /// <returns></returns>
        public abstract PrecisionPoint ProjectionToGeodetic(double lon, double lat);

        /// <summary>
        /// Converts spherical mercator to projection
        /// </summary>
        /// <param name="x">x,east</param>
        /// <param name="y">y,nord</param>
        /// <returns></returns>
        public abstract PrecisionPoint FromSphericalMercator(double x, double y);

        /// <summary>
        /// Initializes a new instance of the <see cref="MapProjection"/> class.
        /// a map group
        /// </summary>
        /// <param name="id">The id.</param>
        /// <param name="mapGroupCode">The map group code.</param>
        /// <param name="mapGroupId">The map group id.</param>
        public MapProjection(int id, string mapGroupCode, int mapGroupId)
        {
            // Map-group form: _code stays null, so Code, Text and ToString give null until Text is
            // set.
            _id = id;
            _mapGroupCode = mapGroupCode;
            _mapGroupId = mapGroupId;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MapProjection"/> class.
        /// used when creating a '-List/AllMosaickMapProjection' projection
        /// </summary>
        /// <param name="id">The id.</param>
        /// <param name="code">The code.</param>
        public MapProjection(int id, string code)
        {
            // Only id and code are set. Projection parameters stay zero and map group fields stay
            // null or zero.
            _id = id;
            _code = code;
        }

        public MapProjection(int id, string code, string imageSource)
        {
            // As the two-argument form, plus an image source. Only this constructor sets
            // ImageSource.
            _id = id;
            _code = code;
            _imageSource = imageSource;
        }


        /// <summary>
        /// Initializes a new instance of the <see cref="MapProjection"/> class.
        /// used for 'Proj_' projection
        /// </summary>
        /// <param name="id">The id.</param>
        /// <param name="code">The code.</param>
        /// <param name="originalLatitude">The original latitude.</param>
        /// <param name="originalLongitude">The original longitude.</param>
        /// <param name="parallelOne">The parallel one.</param>
        /// <param name="parallelTwo">The parallel two.</param>
        /// <param name="falseEasting">The false easting.</param>
        /// <param name="falseNorthing">The false northing.</param>
        /// <param name="scaleFactor">The scale factor.</param>
        /// <param name="datum">The datum.</param>
        /// <param name="type">The type.</param>
        /// <param name="defaultMapSeriesCode">The default map series code.</param>
        public MapProjection(int id, string code, double originalLatitude, double originalLongitude, double parallelOne, double parallelTwo, double falseEasting, double falseNorthing, double scaleFactor,
            string datum, string type, string defaultMapSeriesCode)
        {
            // Full parameter form. Map group code, map group id and image source are not set here.
            _code = code;
            _originalLatitude = originalLatitude;
            _originalLongitude = originalLongitude;
            _parallelOne = parallelOne;
            _parallelTwo = parallelTwo;
            _falseEasting = falseEasting;
            _falseNorthing = falseNorthing;
            _scaleFactor = scaleFactor;
            _datum = datum;
            _type = type;
            _id = id;
            _defaultMapSeriesCode = defaultMapSeriesCode;
        }

        /// <summary>
        /// Gets the id.
        /// </summary>
        /// <value>
        /// The id.
        /// </value>
        public int Id
        {
            get { return _id; }
        }

        /// <summary>
        /// Gets the code.
        /// </summary>
        /// <value>
        /// The code.
        /// </value>
        public string Code
        {
            get { return _code; }
        }

        /// <summary>
        /// Gets the original latitude.
        /// </summary>
        /// <value>
        /// The original latitude.
        /// </value>
        public double OriginalLatitude
        {
            get
            {
                return _originalLatitude;
            }
        }

        /// <summary>
        /// Gets the original longitude.
        /// </summary>
        /// <value>
        /// The original longitude.
        /// </value>
        public double OriginalLongitude
        {
            get
            {
                return _originalLongitude;
            }
        }

        /// <summary>
        /// Gets the parallel one.
        /// </summary>
        /// <value>
        /// The parallel one.
        /// </value>
        public double ParallelOne
        {
            get
            {
                return _parallelOne;
            }
        }

        /// <summary>
        /// Gets the parallel two.
        /// </summary>
        /// <value>
        /// The parallel two.
        /// </value>
        public double ParallelTwo
        {
            get
            {
                return _parallelTwo;
            }
        }

        /// <summary>
        /// Gets the false easting.
        /// </summary>
        /// <value>
        /// The false easting.
        /// </value>
        public double FalseEasting
        {
            get
            {
                return _falseEasting;
            }
        }

        /// <summary>
        /// Gets the false northing.
        /// </summary>
        /// <value>
        /// The false northing.
        /// </value>
        public double FalseNorthing
        {
            get
            {
                return _falseNorthing;
            }
        }

        /// <summary>
        /// Gets the scale factor.
        /// </summary>
        /// <value>
        /// The scale factor.
        /// </value>
        public double ScaleFactor
        {
            get
            {
                return _scaleFactor;
            }
        }

        /// <summary>
        /// Gets the map group code, which map group this 'ProjRequest' type projection belongs too
        /// </summary>
        /// <value>
        /// The map group code.
        /// </value>
        public string MapGroupCode
        {
            get
            {
                return _mapGroupCode;
            }
        }
        /// <summary>
        /// Gets the map group id, mostly used to index back into a sorted list
        /// </summary>
        /// <value>
        /// The map group id.
        /// </value>
        public int MapGroupId
        {
            get
            {
                return _mapGroupId;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is updated.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is updated; otherwise, <c>false</c>.
        /// </value>
        public bool IsUpdated
        {
            get
            {
                // Plain flag; nothing in this class reads or changes it.
                return _isUpdated;
            }
            set
            {
                _isUpdated = value;
            }
        }

        /// <summary>
        /// Gets the datum.
        /// </summary>
        /// <value>
        /// The datum.
        /// </value>
        public string Datum
        {
            get
            {
                return _datum;
            }
        }

        /// <summary>
        /// Gets the type.
        /// </summary>
        /// <value>
        /// The type.
        /// </value>
        public string Type
        {
            get
            {
                return _type;
            }
        }

        /// <summary>
        /// Gets the image source.
        /// </summary>
        /// <value>
        /// The image source.
        /// </value>
        public string ImageSource
        {
            get
            {
                return _imageSource;
            }
        }

        /// <summary>
        /// Gets the default map series code.
        /// </summary>
        /// <value>
        /// The default map series code.
        /// </value>
        public string DefaultMapSeriesCode
        {
            get { return _defaultMapSeriesCode; }
        }

        #region IListableItem Members

        /// <summary>
        /// Gets a value indicating whether this instance is user visible.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is user visible; otherwise, <c>false</c>.
        /// </value>
        public bool IsUserVisible
        {
            // Always true; every projection is listed.
            get { return true; }
        }

        /// <summary>
        /// Gets or sets the text.
        /// </summary>
        /// <value>
        /// The text.
        /// </value>
        public string Text
        {
            get
            {
                // Text shares _code with Code, so setting Text also changes Code and ToString.
                return _code;
            }
            set
            {
                _code = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="MapProjection" /> is state.
        /// </summary>
        /// <value>
        ///   <c>true</c> if state; otherwise, <c>false</c>.
        /// </value>
        public bool State
        {
            // Backed by _isDefault. Nothing else in this class uses it.
            get { return _isDefault; }
            set { _isDefault = value; }
        }

        /// <summary>
        /// Gets or sets the additional text.
        /// </summary>
        /// <value>
        /// The additional text.
        /// </value>
        public string AdditionalText
        {
            get
            {
                // Always empty. The setter throws, so callers must never assign AdditionalText.
                return string.Empty;
            }
            set
            {
                throw new NotImplementedException("MapProjection has no other info");
            }
        }
        #endregion

        /// <summary>
        /// Returns a <see cref="System.String"/> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String"/> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            // May be null for the map-group constructor.
            return _code;
        }
    }
}
