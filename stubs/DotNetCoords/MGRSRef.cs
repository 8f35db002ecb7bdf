// Stand-in for the DotNetCoords library (not served by NuGet): its Military Grid Reference System
// reference (the UTM part of it, 80°S to 84°N).
using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace DotNetCoords
{
    /// <summary>
    /// An MGRS reference: UTM zone and band, the two letters of the 100 km square, and easting and
    /// northing figures within it, e.g. "30UXC9931610164".
    /// </summary>
    public class MGRSRef
    {
        // Column letters repeat every three zones; row letters cycle every 2,000 km of northing
        // and start five letters on in even zones.
        private static readonly string[] s_columnSets = { "STUVWXYZ", "ABCDEFGH", "JKLMNPQR" };
        private const string RowLetters = "ABCDEFGHJKLMNPQRSTUV";
        private static readonly Regex s_pattern = new Regex(@"^(\d{1,2})([C-HJ-NP-X])([A-HJ-NP-Z])([A-HJ-NP-V])(\d{0,10})$");

        private readonly int _zone;
        private readonly char _band;
        private readonly char _column;
        private readonly char _row;
        private readonly int _easting;
        private readonly int _northing;
        private readonly int _figures;

        internal MGRSRef(UTMRef utm)
        {
            _zone = utm.LngZone;
            _band = utm.LatZone;
            _column = s_columnSets[_zone % 3][(int)Math.Floor(utm.Easting / 100000) - 1];
            _row = RowLetters[((int)Math.Floor(utm.Northing / 100000) + (_zone % 2 == 0 ? 5 : 0)) % 20];
            _easting = (int)Math.Floor(utm.Easting % 100000);
            _northing = (int)Math.Floor(utm.Northing % 100000);
            _figures = 5;
        }

        /// <summary>
        /// Reads a reference such as "30UXC9931610164" (spaces allowed, 0 to 10 figures); throws
        /// ArgumentException for text that is not one.
        /// </summary>
        public MGRSRef(string reference)
        {
            Match match = s_pattern.Match(Regex.Replace(reference ?? string.Empty, @"\s", string.Empty).ToUpperInvariant());
            if (!match.Success || match.Groups[5].Length % 2 != 0)
            {
                throw new ArgumentException("Not an MGRS reference: " + reference);
            }
            _zone = int.Parse(match.Groups[1].Value, CultureInfo.InvariantCulture);
            _band = match.Groups[2].Value[0];
            _column = match.Groups[3].Value[0];
            _row = match.Groups[4].Value[0];
            string figures = match.Groups[5].Value;
            _figures = figures.Length / 2;
            if (_zone < 1 || _zone > 60 || s_columnSets[_zone % 3].IndexOf(_column) < 0)
            {
                throw new ArgumentException("Not an MGRS reference: " + reference);
            }
            int unit = (int)Math.Pow(10, 5 - _figures);
            _easting = _figures == 0 ? 0 : int.Parse(figures.Substring(0, _figures), CultureInfo.InvariantCulture) * unit;
            _northing = _figures == 0 ? 0 : int.Parse(figures.Substring(_figures), CultureInfo.InvariantCulture) * unit;
        }

        /// <summary>The UTM reference of the square's south-west corner.</summary>
        public UTMRef ToUTMRef()
        {
            double easting = (s_columnSets[_zone % 3].IndexOf(_column) + 1) * 100000 + _easting;
            int row = (RowLetters.IndexOf(_row) - (_zone % 2 == 0 ? 5 : 0) + 20) % 20;
            double northing = row * 100000 + _northing;

            // The letters give the northing modulo 2,000 km; the band says which cycle. The lowest
            // northing of the band (at the central meridian, less a margin for the curve of the
            // parallel) picks the cycle.
            double bandLatitude = -80 + 8 * UTMRef.LatitudeBands.IndexOf(_band);
            double longitude = -183 + 6 * _zone;
            double bandNorthing = Projection.ToGrid(Datum.WGS84Datum.Instance.GeographicWkt, UTMRef.ProjectedWkt(_zone, _band), bandLatitude, longitude)[1] - 100000;
            northing += 2000000 * Math.Ceiling((bandNorthing - northing) / 2000000);

            return new UTMRef(_zone, _band, easting, northing);
        }

        /// <summary>The WGS84 latitude and longitude of the square's south-west corner.</summary>
        public LatLng ToLatLng()
        {
            return ToUTMRef().ToLatLng();
        }

        public override string ToString()
        {
            string format = new string('0', _figures);
            int unit = (int)Math.Pow(10, 5 - _figures);
            return string.Format(CultureInfo.InvariantCulture, "{0}{1}{2}{3}", _zone, _band, _column, _row)
                   + (_figures == 0 ? string.Empty : (_easting / unit).ToString(format, CultureInfo.InvariantCulture) + (_northing / unit).ToString(format, CultureInfo.InvariantCulture));
        }
    }
}
