using System;
using System.Text;
using System.Text.RegularExpressions;
using Garvelin.Components.Common;

namespace PRITEDEX.Freedom.Service.Formatting
{
    /// <summary>
    /// Converts between WGS84 latitude/longitude and Ordnance Survey National Grid references
    /// (letters plus figures, for example TG5140913177). The datum shift to and from OSGB36 is the
    /// seven-parameter Helmert transform, good to a few metres; the grid is the National Grid
    /// transverse Mercator on the Airy 1830 ellipsoid.
    /// </summary>
    public static class OrdnanceSurveyGridConvertor
    {
        #region Constants
        // National Grid projection: scale on the central meridian, true origin 49°N 2°W, and the
        // false origin offsets in metres.
        const double F0 = 0.9996012717;
        const double LAT0 = 49.0;
        const double LON0 = -2.0;
        const double E0 = 400000;
        const double N0 = -100000;

        // Two letters (the first of the 500 km squares in use, I is never used) then an even number
        // of figures, half easting and half northing.
        static readonly Regex s_gridRefPattern = new Regex(@"^[HJNOST][A-HJ-Z](\d\d){1,5}$", RegexOptions.IgnoreCase);
        #endregion

        #region Public methods
        /// <summary>
        /// Grid reference for a WGS84 position with the given total number of figures (6, 8 or 10,
        /// i.e. 100 m, 10 m or 1 m squares), without spaces. A position outside the grid gives an
        /// empty string.
        /// </summary>
        public static string OsGridRefFromWgs84LatLon(double latitude, double longitude, int digits)
        {
            double osgbLat, osgbLon;
            ShiftDatum(latitude, longitude, EllipseConstants.Wgs84, HelmertTransformConstants.Wgs84ToOsgb36, EllipseConstants.Airy1830, out osgbLat, out osgbLon);

            double easting, northing;
            ToEastingNorthing(osgbLat, osgbLon, out easting, out northing);

            int e100k = (int)Math.Floor(easting / 100000);
            int n100k = (int)Math.Floor(northing / 100000);
            if (e100k < 0 || e100k > 6 || n100k < 0 || n100k > 12)
            {
                return string.Empty;
            }

            // Letter indices over the 5 x 5 letter grid (A-Z without I), counted from the top
            // left; the first letter names the 500 km square, the second the 100 km square in it.
            int l1 = (19 - n100k) - (19 - n100k) % 5 + (e100k + 10) / 5;
            int l2 = (19 - n100k) * 5 % 25 + e100k % 5;
            if (l1 > 7) l1++;
            if (l2 > 7) l2++;

            int figures = digits / 2;
            double unit = Math.Pow(10, 5 - figures);
            long e = (long)Math.Floor((easting % 100000) / unit);
            long n = (long)Math.Floor((northing % 100000) / unit);

            var builder = new StringBuilder();
            builder.Append((char)('A' + l1));
            builder.Append((char)('A' + l2));
            builder.Append(e.ToString().PadLeft(figures, '0'));
            builder.Append(n.ToString().PadLeft(figures, '0'));
            return builder.ToString();
        }

        /// <summary>
        /// WGS84 position of the south-west corner of the square a grid reference names. Spaces
        /// are ignored and letters may be in either case; anything else throws FormatException.
        /// </summary>
        public static Location Wgs84LatLonFromOsGridRef(string gridRef)
        {
            string text = gridRef == null ? string.Empty : Regex.Replace(gridRef, @"\s", string.Empty).ToUpperInvariant();
            if (!s_gridRefPattern.IsMatch(text))
            {
                throw new FormatException("Not an Ordnance Survey grid reference: " + gridRef);
            }

            int l1 = text[0] - 'A';
            int l2 = text[1] - 'A';
            if (l1 > 7) l1--;
            if (l2 > 7) l2--;

            int e100k = ((l1 + 3) % 5) * 5 + (l2 % 5);
            int n100k = (19 - (l1 / 5) * 5) - (l2 / 5);

            int figures = (text.Length - 2) / 2;
            double unit = Math.Pow(10, 5 - figures);
            double easting = e100k * 100000 + long.Parse(text.Substring(2, figures)) * unit;
            double northing = n100k * 100000 + long.Parse(text.Substring(2 + figures, figures)) * unit;

            double osgbLat, osgbLon;
            ToLatitudeLongitude(easting, northing, out osgbLat, out osgbLon);

            double latitude, longitude;
            ShiftDatum(osgbLat, osgbLon, EllipseConstants.Airy1830, HelmertTransformConstants.Osgb36ToWgs84, EllipseConstants.Wgs84, out latitude, out longitude);
            return new Location(latitude, longitude, 0);
        }

        /// <summary>
        /// True when the text reads as a grid reference (two grid letters and an even number of
        /// figures, spaces allowed).
        /// </summary>
        public static bool IsOsGridRef(string text)
        {
            return text != null && s_gridRefPattern.IsMatch(Regex.Replace(text, @"\s", string.Empty));
        }
        #endregion

        #region Datum shift
        /// <summary>
        /// Moves a position from one datum to another through earth-centred coordinates: onto the
        /// source ellipsoid (height 0), Helmert transform, back off the target ellipsoid.
        /// </summary>
        static void ShiftDatum(double latitude, double longitude, EllipseConstants from, HelmertTransformConstants transform, EllipseConstants to, out double newLatitude, out double newLongitude)
        {
            double phi = CalculationService.ToRadians(latitude);
            double lambda = CalculationService.ToRadians(longitude);

            double e2 = 1 - (from.B * from.B) / (from.A * from.A);
            double nu = from.A / Math.Sqrt(1 - e2 * Math.Sin(phi) * Math.Sin(phi));
            double x = nu * Math.Cos(phi) * Math.Cos(lambda);
            double y = nu * Math.Cos(phi) * Math.Sin(lambda);
            double z = (1 - e2) * nu * Math.Sin(phi);

            // Rotations are in arc-seconds and scale in parts per million.
            double rx = CalculationService.ToRadians(transform.Rx / 3600);
            double ry = CalculationService.ToRadians(transform.Ry / 3600);
            double rz = CalculationService.ToRadians(transform.Rz / 3600);
            double s1 = 1 + transform.S / 1e6;
            double x2 = transform.Tx + x * s1 - y * rz + z * ry;
            double y2 = transform.Ty + x * rz + y * s1 - z * rx;
            double z2 = transform.Tz - x * ry + y * rx + z * s1;

            double e2To = 1 - (to.B * to.B) / (to.A * to.A);
            double p = Math.Sqrt(x2 * x2 + y2 * y2);
            double phi2 = Math.Atan2(z2, p * (1 - e2To));
            double previous;
            do
            {
                previous = phi2;
                double nu2 = to.A / Math.Sqrt(1 - e2To * Math.Sin(phi2) * Math.Sin(phi2));
                phi2 = Math.Atan2(z2 + e2To * nu2 * Math.Sin(phi2), p);
            }
            while (Math.Abs(phi2 - previous) > 1e-12);

            newLatitude = CalculationService.ToDegrees(phi2);
            newLongitude = CalculationService.ToDegrees(Math.Atan2(y2, x2));
        }
        #endregion

        #region Projection
        /// <summary>
        /// Meridional arc from the true origin's latitude to phi, scaled by F0.
        /// </summary>
        static double MeridionalArc(double phi)
        {
            EllipseConstants airy = EllipseConstants.Airy1830;
            double n = (airy.A - airy.B) / (airy.A + airy.B);
            double n2 = n * n, n3 = n * n * n;
            double phi0 = CalculationService.ToRadians(LAT0);
            double dPhi = phi - phi0, sPhi = phi + phi0;

            return airy.B * F0 * ((1 + n + 1.25 * n2 + 1.25 * n3) * dPhi
                                  - (3 * n + 3 * n2 + 21.0 / 8 * n3) * Math.Sin(dPhi) * Math.Cos(sPhi)
                                  + (15.0 / 8 * n2 + 15.0 / 8 * n3) * Math.Sin(2 * dPhi) * Math.Cos(2 * sPhi)
                                  - 35.0 / 24 * n3 * Math.Sin(3 * dPhi) * Math.Cos(3 * sPhi));
        }

        /// <summary>
        /// OSGB36 latitude/longitude to National Grid easting and northing in metres.
        /// </summary>
        static void ToEastingNorthing(double latitude, double longitude, out double easting, out double northing)
        {
            EllipseConstants airy = EllipseConstants.Airy1830;
            double phi = CalculationService.ToRadians(latitude);
            double e2 = 1 - (airy.B * airy.B) / (airy.A * airy.A);
            double sinPhi = Math.Sin(phi), cosPhi = Math.Cos(phi), tanPhi = Math.Tan(phi);
            double tan2 = tanPhi * tanPhi, tan4 = tan2 * tan2;

            double nu = airy.A * F0 / Math.Sqrt(1 - e2 * sinPhi * sinPhi);
            double rho = airy.A * F0 * (1 - e2) / Math.Pow(1 - e2 * sinPhi * sinPhi, 1.5);
            double eta2 = nu / rho - 1;

            double cos3 = cosPhi * cosPhi * cosPhi;
            double cos5 = cos3 * cosPhi * cosPhi;
            double i = MeridionalArc(phi) + N0;
            double ii = nu / 2 * sinPhi * cosPhi;
            double iii = nu / 24 * sinPhi * cos3 * (5 - tan2 + 9 * eta2);
            double iiiA = nu / 720 * sinPhi * cos5 * (61 - 58 * tan2 + tan4);
            double iv = nu * cosPhi;
            double v = nu / 6 * cos3 * (nu / rho - tan2);
            double vi = nu / 120 * cos5 * (5 - 18 * tan2 + tan4 + 14 * eta2 - 58 * tan2 * eta2);

            double dL = CalculationService.ToRadians(longitude - LON0);
            double dL2 = dL * dL;
            northing = i + ii * dL2 + iii * dL2 * dL2 + iiiA * dL2 * dL2 * dL2;
            easting = E0 + iv * dL + v * dL2 * dL + vi * dL2 * dL2 * dL;
        }

        /// <summary>
        /// National Grid easting and northing to OSGB36 latitude/longitude.
        /// </summary>
        static void ToLatitudeLongitude(double easting, double northing, out double latitude, out double longitude)
        {
            EllipseConstants airy = EllipseConstants.Airy1830;
            double e2 = 1 - (airy.B * airy.B) / (airy.A * airy.A);

            // Latitude whose meridional arc matches the northing, to 0.01 mm.
            double phi = CalculationService.ToRadians(LAT0);
            double m = 0;
            do
            {
                phi = (northing - N0 - m) / (airy.A * F0) + phi;
                m = MeridionalArc(phi);
            }
            while (Math.Abs(northing - N0 - m) >= 0.00001);

            double sinPhi = Math.Sin(phi), cosPhi = Math.Cos(phi), tanPhi = Math.Tan(phi);
            double tan2 = tanPhi * tanPhi, tan4 = tan2 * tan2, tan6 = tan4 * tan2;
            double secPhi = 1 / cosPhi;

            double nu = airy.A * F0 / Math.Sqrt(1 - e2 * sinPhi * sinPhi);
            double rho = airy.A * F0 * (1 - e2) / Math.Pow(1 - e2 * sinPhi * sinPhi, 1.5);
            double eta2 = nu / rho - 1;
            double nu3 = nu * nu * nu, nu5 = nu3 * nu * nu, nu7 = nu5 * nu * nu;

            double vii = tanPhi / (2 * rho * nu);
            double viii = tanPhi / (24 * rho * nu3) * (5 + 3 * tan2 + eta2 - 9 * tan2 * eta2);
            double ix = tanPhi / (720 * rho * nu5) * (61 + 90 * tan2 + 45 * tan4);
            double x = secPhi / nu;
            double xi = secPhi / (6 * nu3) * (nu / rho + 2 * tan2);
            double xii = secPhi / (120 * nu5) * (5 + 28 * tan2 + 24 * tan4);
            double xiiA = secPhi / (5040 * nu7) * (61 + 662 * tan2 + 1320 * tan4 + 720 * tan6);

            double dE = easting - E0;
            double dE2 = dE * dE;
            latitude = CalculationService.ToDegrees(phi - vii * dE2 + viii * dE2 * dE2 - ix * dE2 * dE2 * dE2);
            longitude = LON0 + CalculationService.ToDegrees(x * dE - xi * dE2 * dE + xii * dE2 * dE2 * dE - xiiA * dE2 * dE2 * dE2 * dE);
        }
        #endregion
    }
}
