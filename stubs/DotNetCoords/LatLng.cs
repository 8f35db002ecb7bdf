// Stand-in for the DotNetCoords library (not served by NuGet): its latitude/longitude point and
// the conversions to grid references that part 003 calls.
namespace DotNetCoords
{
    /// <summary>
    /// A latitude and longitude in degrees (north and east positive) on a datum (WGS84 unless
    /// given). The height the constructor takes is not kept: no conversion here uses it.
    /// </summary>
    public class LatLng
    {
        public LatLng(double latitude, double longitude)
            : this(latitude, longitude, 0, global::DotNetCoords.Datum.WGS84Datum.Instance)
        {
        }

        public LatLng(double latitude, double longitude, double height, Datum.Datum datum)
        {
            Latitude = latitude;
            Longitude = longitude;
            Datum = datum;
        }

        public double Latitude { get; private set; }

        public double Longitude { get; private set; }

        public Datum.Datum Datum { get; private set; }

        /// <summary>
        /// Moves this point onto another datum (the same place, its latitude and longitude on the
        /// other ellipsoid, through the datums' Helmert shifts to WGS84).
        /// </summary>
        public void ToDatum(Datum.Datum datum)
        {
            if (datum == Datum)
            {
                return;
            }
            double[] latLon = Projection.ToDatum(Datum.GeographicWkt, datum.GeographicWkt, Latitude, Longitude);
            Latitude = latLon[0];
            Longitude = latLon[1];
            Datum = datum;
        }

        /// <summary>Moves this point onto the WGS84 datum.</summary>
        public void ToWGS84()
        {
            ToDatum(global::DotNetCoords.Datum.WGS84Datum.Instance);
        }

        /// <summary>
        /// True where UTM is defined: from 80°S up to (not including) 84°N.
        /// </summary>
        public bool isValidUTMRef()
        {
            return Latitude >= -80 && Latitude < 84 && Longitude >= -180 && Longitude <= 180;
        }

        /// <summary>
        /// The UTM reference of this point; throws ArgumentException outside the UTM grid.
        /// </summary>
        public UTMRef ToUtmRef()
        {
            return new UTMRef(this);
        }

        /// <summary>
        /// The MGRS reference (1 m) of this point; throws ArgumentException outside the UTM grid.
        /// </summary>
        public MGRSRef ToMGRSRef()
        {
            return new MGRSRef(ToUtmRef());
        }

        /// <summary>
        /// The Ordnance Survey National Grid easting and northing of this point, shifted from its
        /// datum to OSGB36.
        /// </summary>
        public OSRef ToOSRef()
        {
            return new OSRef(this);
        }

        public override string ToString()
        {
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, "({0}, {1})", Latitude, Longitude);
        }
    }
}
