using System;
using System.Linq;

namespace Garvelin.Components.Common
{
    /// <summary>
    /// A struct, so assigning or passing it copies it; changes to a copy do not reach the original.
    /// </summary>
    public struct ApproachPlateInfo : IComparable
    {
        /// <summary>
        /// ApproachPlateInfo Unique Id
        /// </summary>
        private int _id;

        /// <summary>
        /// character code of the Airfields Approach Plate 
        /// </summary>
        private byte _icaoCode0;
        /// <summary>
        /// The code is kept as four single bytes, so each character is cut down to its low 8 bits.
        /// </summary>
        private byte _icaoCode1;
        private byte _icaoCode2;
        private byte _icaoCode3;

        private int _imageWidth;

        private int _imageHeight;

        private float _topLatitude;

        private float _bottomLatitude;

        private float _leftLongitude;

        private float _rightLongitude;

        public ApproachPlateInfo(int id, string icaoCode, int imageWidth, int imageHeight,
            float topLatitude, float bottomLatitude, float leftLongitude, float rightLongitude )
            {

            _id = id;

            // A null code or one of any length but four leaves all four bytes zero.
            if (icaoCode != null && icaoCode.Length == 4)
            {
                _icaoCode0 = (byte)icaoCode[0];
                _icaoCode1 = (byte)icaoCode[1];
                _icaoCode2 = (byte)icaoCode[2];
                _icaoCode3 = (byte)icaoCode[3];
            }
            else
            {
                // With zero bytes, IcaoCode returns four NUL characters, not null or an empty
                // string.
                _icaoCode0 = _icaoCode1 = _icaoCode2 = _icaoCode3 = 0;
            }

            _imageWidth = imageWidth;
            _imageHeight = imageHeight;

            _topLatitude = topLatitude;
            _bottomLatitude = bottomLatitude;
            _leftLongitude = leftLongitude;
            _rightLongitude = rightLongitude;

        }


        /// <summary>
        /// Gets or sets the ICAO code for the approach plate (e.g. EGGD). 
        /// </summary>
        /// <value>The ICAO code.</value>
        public string IcaoCode
        {
            get
            {
                // Always returns a four-character string, never null.
                return new string(new char[] {(char)_icaoCode0, (char)_icaoCode1, (char)_icaoCode2, (char)_icaoCode3 });
             }
            set
            {
                SetIcaoCode(value);
            }

        }

        /// <summary>
        /// Returns true if this Approach Plate as valid icaoCode
        /// </summary>
        public bool HasValidIcaoCode
        {
            get
            {
                // IcaoCode is never null, so the null check never decides the result; only the one
                // listed code counts as invalid.
                return IcaoCode != null && IcaoCode != "EGZZ";
            }
        }

        /// <summary>
        /// true if this ApprochPlateInfo is valid ( the Top and Left Latitude and Longitude are valid).
        /// </summary>
        public bool IsValid
        {
            get
            {
                // Requires a non-empty box with top north of bottom and left west of right; a box
                // that crosses the antimeridian fails this test.
                return this._topLatitude > this._bottomLatitude && this._leftLongitude < this._rightLongitude;
            }
        }

        /// <summary>
        /// Sets the ICAO code from a four character string.
        /// </summary>
        /// <param name="value">Value.</param>
        private void SetIcaoCode(string value)
        {
            // Unlike the constructor, a value of the wrong length is ignored and the old code
            // kept, and a null value throws NullReferenceException.
            if (value.Length == 4)
            {
                _icaoCode0 = (byte)value[0];
                _icaoCode1 = (byte)value[1];
                _icaoCode2 = (byte)value[2];
                _icaoCode3 = (byte)value[3];
            }
        }

        /// <summary>
        /// Gets or sets the width of the image approach plate in pixels.
        /// </summary>
        /// <value>The width of the image.</value>
        public int ImageWidth
        {
            get
            {
                return _imageWidth;
            }
            set
            {
                _imageWidth = value;
            }
        }

        /// <summary>
        /// Gets or sets the height of the image in pixels.
        /// </summary>
        /// <value>The height of the image.</value>
        public int ImageHeight
        {
            get
            {
                return _imageHeight;
            }
            set
            {
                _imageHeight = value;
            }
        }

        /// <summary>
        /// Gets or sets the top latitude in degrees, using the WGS84 datum.
        /// </summary>
        /// <value>The top latitude in degrees.</value>
        public float TopLatitude
        {
            get
            {
                return _topLatitude;
            }
            set
            {
                _topLatitude = value;
            }
        }

        /// <summary>
        /// Gets or sets the bottom latitude in degrees, using the WGS84 datum.
        /// </summary>
        /// <value>The bottom latitude in degrees.</value>
        public float BottomLatitude
        {
            get
            {
                return _bottomLatitude;
            }
            set
            {
                _bottomLatitude = value;
            }
        }

        /// <summary>
        /// Gets or sets the left longitude in degrees, using the WGS84 datum.
        /// </summary>
        /// <value>The left longitude in degrees.</value>
        public float LeftLongitude
        {
            get
            {
                return _leftLongitude;
            }
            set
            {
                _leftLongitude = value;
            }
        }

        /// <summary>
        /// Gets or sets the right longitude in degrees, using the WGS84 datum.
        /// </summary>
        /// <value>The right longitude in degrees.</value>
        public float RightLongitude
        {
            get
            {
                return _rightLongitude;
            }
            set
            {
                _rightLongitude = value;
            }
        }

        /// <summary>
        /// Gets or sets the identifier for this approach plate info. Ids are specified in the database.
        /// </summary>
        /// <value>The ApproachPlateInfo identifier.</value>
        public int Id
        {
            get
            {
                return _id;
            }
            set
            {
                _id = value;
            }
        }

        /// <summary>
        /// Gets the number of metres in one pixel of the approach plate image file.
        /// </summary>
        /// <param name="xMetersPerPixel">X metres per pixel.</param>
        /// <param name="yMetersPerPixel">Y metres per pixel.</param>
        public void GetImageMetersPerPixel(out float xMetersPerPixel, out float yMetersPerPixel)
        {
           
             // Corners are projected with spherical Mercator first, so the scale is in projected
             // metres, not ground metres.
             PrecisionPoint topLeftPP = SphericalMercator.LatLonToProjection(_topLatitude, _leftLongitude);
            PrecisionPoint bottomRightPP = SphericalMercator.LatLonToProjection(_bottomLatitude, _rightLongitude);
            // A zero image width or height divides by zero in double arithmetic and gives infinity
            // or NaN instead of throwing.
            xMetersPerPixel = (float) ((bottomRightPP.X - topLeftPP.X) / _imageWidth);
            // Projected Y usually grows northward, and bottom is south of top, so this value is
            // usually negative.
            yMetersPerPixel = (float) ((bottomRightPP.Y - topLeftPP.Y) / _imageHeight);
        }

        /// <summary>
        /// Gets the location of the centre of the image file. 
        /// </summary>
        /// <value>The centre point of the image file.</value>
        public Location CentreLocation
        {
            get
            {
                // Midpoint in degrees, not in projected space; e.g. top 52 and bottom 50 give 51.
                float lat = BottomLatitude + (TopLatitude - BottomLatitude) / 2;
                float lon = LeftLongitude + (RightLongitude - LeftLongitude) / 2;
                return new Location(lat, lon);
            }
        }

        /// <summary>
        /// Gets the width of the plate in degrees of longitude.
        /// </summary>
        /// <value>The width of the plate in degrees of longitude.</value>
        public double LongitudeWidth
        {
            get
            {
                return RightLongitude - LeftLongitude;
            }
        }

        /// <summary>
        /// Gets the height of the plate in degrees of latitude.
        /// </summary>
        /// <value>The height of the plate in degrees of latitude.</value>
        public double LatitudeHeight
        {
            get
            {
                return TopLatitude - BottomLatitude;
            }
        }

        /// <summary>
        /// Gets the region enclosed by the approach plate.
        /// </summary>
        /// <value>The approach plate region.</value>
        public Region Extent
        {
            get
            {
                // Region takes left, top, right, bottom in that order.
                return new Region(LeftLongitude, TopLatitude, RightLongitude, BottomLatitude);
            }
        }

        /// <summary>
        /// Compares ApproachPlateInfo
        /// </summary>
        /// <returns>An int value, -1, 1, or 0.</returns>
        /// <param name="obj">Object to compare.</param>
        public int CompareTo(object obj)
        {
            // Ordering is by Id alone; plates with equal Ids compare as 0 whatever their other
            // values.
            if (obj is ApproachPlateInfo)
            {
                int objId = ((ApproachPlateInfo)obj).Id;
                return (_id.CompareTo(objId));
            }
            else
            {
                throw new NotSupportedException("ApproachPlateInfo cannot be compared to other types");
            }
        }

        public override string ToString()
        {
            return string.Format("[ApproachPlateInfo: IcaoCode={0}, HasValidIcaoCode={1}, IsValid={2}, ImageWidth={3}, ImageHeight={4}, TopLatitude={5}, BottomLatitude={6}, LeftLongitude={7}, RightLongitude={8}, Id={9}, CentreLocation={10}, LongitudeWidth={11}, LatitudeHeight={12}, Extent={13}]", IcaoCode, HasValidIcaoCode, IsValid, ImageWidth, ImageHeight, TopLatitude, BottomLatitude, LeftLongitude, RightLongitude, Id, CentreLocation, LongitudeWidth, LatitudeHeight, Extent);
        }
    }
}
