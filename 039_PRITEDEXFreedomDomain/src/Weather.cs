/*
 * Immutable weather report that is itself a Location. It holds station, validity, wind,
 * visibility, ceiling, pressure, temperatures, cloud layers and weather flags. The colour score is
 * always derived from ceiling and visibility by GenerateColour, and FlightRules classifies the
 * report from visibility and cloud layers. The second constructor accepts clouds and weather as
 * delimited strings; after delegating to the main constructor it parses them into lists. ToString
 * builds a multi-line text dump.
 */
using Garvelin.Components.Common;

using System;
using System.Collections.Generic;

namespace PRITEDEX.Freedom.Domain {
    public class Weather : Location {
        private readonly int _id;
        private readonly string _countryCode;
        private readonly string _stationId;
        private readonly DateTime _issued;
        private readonly DateTime _validFrom;
        private readonly DateTime _validTo;
        private readonly WeatherForecastType _type;
        private readonly Int16 _probability;
        private readonly bool _isAutomatic;
        private readonly bool _isCorrected;
        private readonly Bearing _windDirection;
        private readonly Speed _windSpeed;
        private readonly Speed _windGustSpeed;
        private readonly Distance _visibility;
        private readonly Distance _ceiling;
        private readonly Pressure _pressure;
        private readonly Temperature _temperature;
        private readonly Temperature _dewPoint;
        private readonly bool _isThunderStorm;
        private readonly IList<IWeatherCloud> _clouds;
        private readonly IList<WeatherType> _weather;
        private readonly WeatherMilitaryColour _score;
        private readonly WeatherIconType _icon;
        private readonly string _raw;

        /// <summary>
        /// The score argument is not stored. _score comes from GenerateColour, using the ceiling in
        /// feet and the visibility in metres. The cloud and weather lists are kept by reference.
        /// </summary>
        public Weather(int id, string countryCode, double lat, double lon, float altitude, string stationId, DateTime issued, DateTime validFrom, DateTime validTo, WeatherForecastType type, int probability, bool isAutomatic, bool isCorrected, Bearing windDirection, Speed windSpeed, Speed windGustSpeed, Distance visibility, Distance ceiling, Pressure pressure, Temperature temperature, Temperature dewPoint, bool isThunderStorm, IList<IWeatherCloud> clouds, IList<WeatherType> weather, WeatherMilitaryColour score, WeatherIconType icon, string raw) : base(lat, lon, altitude) {
            _id = id;
            _countryCode = countryCode;
            _stationId = stationId;
            _issued = issued;
            _validFrom = validFrom;
            _validTo = validTo;
            _type = type;
            // The int is narrowed by an explicit cast, so only values within Int16's range are
            // kept as given.
            _probability = (Int16) probability;
            _isAutomatic = isAutomatic;
            _isCorrected = isCorrected;
            _windDirection = windDirection;
            _windSpeed = windSpeed;
            _windGustSpeed = windGustSpeed;
            _visibility = visibility;
            _ceiling = ceiling;
            _pressure = pressure;
            _temperature = temperature;
            _dewPoint = dewPoint;
            _isThunderStorm = isThunderStorm;
            _clouds = clouds;
            _weather = weather;
            _score = GenerateColour(ceiling.Feet, visibility.Metres);
            _icon = icon;
            _raw = raw;
        }

        public Weather(int id, string countryCode, double lat, double lon, float altitude, string stationId, DateTime issued, DateTime validFrom, DateTime validTo, WeatherForecastType type, int probability, bool isAutomatic, bool isCorrected, Bearing windDirection, Speed windSpeed, Speed windGustSpeed, Distance visibility, Distance ceiling, Pressure pressure, Temperature temperature, Temperature dewPoint, bool isThunderStorm, String clouds, String weather, WeatherMilitaryColour score, WeatherIconType icon, string raw)
            : this(id, countryCode, lat, lon, altitude, stationId, issued, validFrom, validTo, type, probability, isAutomatic, isCorrected, windDirection, windSpeed, windGustSpeed, visibility,
                ceiling, pressure, temperature, dewPoint, isThunderStorm, null, new List<WeatherType>(), score, icon, raw) {
            // The delegated constructor ran first with a null cloud list. Both lists are replaced
            // here by parsing, which throws on a null string or on a non-numeric entry.
            _clouds = ParseClouds(clouds);
            _weather = ParseWeathers(weather);
        }

        /// <summary>
        /// Row of the ceiling table: the minimum ceiling in feet and the score it earns.
        /// </summary>
        private struct Wx {
            public int Score;
            public int Ceiling;
        }

        /// <summary>
        /// Row of the visibility table: the minimum visibility in metres and its score.
        /// </summary>
        private struct Vis {
            public int Score;
            public int Visibility;
        }

        /// <summary>
        /// Scores ceiling and visibility separately from threshold tables. Each table is scanned
        /// from the highest threshold down, and the first threshold met gives the score. The
        /// Int32.MinValue row matches every remaining number, so the starting score of 1 survives
        /// only for NaN, which fails every comparison.
        /// </summary>
        private static WeatherMilitaryColour GenerateColour(float ceilingFeet, float visibilityMetres) {
            var cScore = 1;
            Wx[] ceilingTable = {new Wx() {Score=1,Ceiling=2500}, new Wx() {Score=2,Ceiling=1500}, new Wx() {Score=3,Ceiling=700},new Wx() {Score=4,Ceiling=500},new Wx() {Score=5,Ceiling=300},new Wx() {Score=6,Ceiling=200},new Wx() {Score=7,Ceiling=Int32.MinValue}
            };
            for (int i = 0; i < ceilingTable.Length; i++) {
                if (ceilingFeet >= ceilingTable[i].Ceiling) {
                    cScore = ceilingTable[i].Score; break;
                }
            }
            var vScore = 1;
            Vis[] visibilityTable = {new Vis() {Score=1,Visibility=8000}, new Vis() {Score=2,Visibility=5000}, new Vis() {Score=3,Visibility=3700},new Vis() {Score=4,Visibility=2500},new Vis() {Score=5,Visibility=1600},new Vis() {Score=6,Visibility=800},new Vis() {Score=7,Visibility=Int32.MinValue}
            };
            for (int i = 0; i < visibilityTable.Length; i++) {
                if (visibilityMetres >= visibilityTable[i].Visibility) {
                    vScore = visibilityTable[i].Score; break;
                }
            }

            // The higher score is returned. Ceiling 800 ft meets 700 for score 3, and visibility
            // 1000 m meets 800 for score 6, so the result is 6.
            if (vScore <= cScore) return (WeatherMilitaryColour) cScore;
            return (WeatherMilitaryColour) vScore;
        }

        /// <summary>
        /// Returns the report itself, since Weather is its own Location.
        /// </summary>
        public Location Location {
            get { return this; }
        }

        /// <summary>
        /// Expects semicolon-separated layers of the form coverage[,heightMetres], with coverage as
        /// an integer. For example, "3,450;5" gives one layer at 450 m and one at the default 9999
        /// m. Empty entries are dropped, so an empty string gives an empty list.
        /// </summary>
        private IList<IWeatherCloud> ParseClouds(string cloud) {
            var ret = new List<IWeatherCloud>();
            foreach (var cl in mySplit(cloud, new[] {';'})) {
                var items = mySplit(cl, new[] {','});
                var coverage = (WeatherCloudCoverage) int.Parse(items[0]);
                var height = new Distance(9999, DistanceUnit.Metres);
                if (items.Length > 1) {
                    height = new Distance((float) double.Parse(items[1]), DistanceUnit.Metres);
                }
                ret.Add(new WeatherCloud(coverage, height));
            }
            return ret;
        }

        /// <summary>
        /// Each semicolon-separated entry is parsed as an int and reinterpreted as uint before the
        /// cast, so a negative number keeps its bit pattern as a WeatherType value.
        /// </summary>
        private IList<WeatherType> ParseWeathers(string weather) {
            var ret = new List<WeatherType>();
            foreach (var wx in mySplit(weather, new[] {';'})) {
                ret.Add((WeatherType) (uint) int.Parse(wx));
            }
            return ret;
        }

        public override string ToString() {
            var res = String.Format(@"{0} Issued {1} ValidFrom: {2} ValidTo: {3} 
                A: {4} C: {5}", _stationId ?? "", _issued, _validFrom,
                _validTo, _isAutomatic, _isCorrected);
            // The wind and gust parts are only appended when the speed is above zero.
            if (_windSpeed > Speed.Zero) res += String.Format("  Wind: {0} {1}", _windDirection, _windSpeed.Knots);
            if (_windGustSpeed > Speed.Zero) res += String.Format("  Gusts: {0}", _windGustSpeed.Knots);
            res += "\n";
            res += String.Format("Visibility: {0}m", _visibility.GetValue(DistanceUnit.Metres));
            res += String.Format(@"
                Ceiling {0}m
                Temperature: {1}C/{2}C
                Pressure: {3}mb
                ThunderStorm: {4}
                Score: {5}
                Icon: {6}
                 ", _ceiling.Metres, _temperature.Celsius, _dewPoint.Celsius, _pressure.MilliBar, _isThunderStorm, _score, _icon);
            // Each layer is cast to the concrete WeatherCloud, so any other IWeatherCloud
            // implementation in the list throws InvalidCastException here.
            foreach (WeatherCloud c in _clouds) {
                res += string.Format("{0}, {1}ft", c.Coverage, c.Height.GetValue(DistanceUnit.Feet));
                if (c.Cumulonimbus) res += " Cumulonimbus";
                res += "\n";
            }

            // Each stored value is treated as a set of flags. Every non-zero WeatherType member
            // whose bits are all present is listed, and a Vicinity: prefix goes before each member
            // that itself includes the Vicinity bits. The output has one line per stored value.
            foreach (var w in _weather) {
                foreach (WeatherType wt in Enum.GetValues(typeof(WeatherType))) {
                    if (wt == 0) continue;
                    if ((w & wt) != wt) continue;
                    if ((wt & WeatherType.Vicinity) == WeatherType.Vicinity) res += "Vicinity: ";
                    res += wt + " ";
                }
                res += "\n";
            }

            return res;
        }


        /// <summary>
        /// Drops empty entries, so a trailing or doubled separator adds nothing. A null string
        /// throws.
        /// </summary>
        public string[] mySplit(string s, char[] c) {
            return s.Split(c, StringSplitOptions.RemoveEmptyEntries);
        }

        /// <summary>
        /// Builds an array typed as the enum from its public static fields, in the order reflection
        /// returns them. A non-enum type throws InvalidOperationException. The created instance is
        /// passed to GetValue, but static fields ignore it.
        /// </summary>
        public static Array GetEnumValues(Type enumerationType) {
            if (enumerationType.IsEnum == false) {
                throw new InvalidOperationException("GetEnumValues(enumerationType)" + enumerationType);
            }
            // Tricky bit, enums are static type fields
            var instance = Activator.CreateInstance(enumerationType);
            var enumerationTypeFields = enumerationType.GetFields(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public);
            Array enums = Array.CreateInstance(enumerationType, enumerationTypeFields.Length);
            for (int i = 0; i < enums.Length; i++) {
                enums.SetValue(enumerationTypeFields[i].GetValue(instance), i);
            }
            return enums;
        }

        public int Id {
            get { return _id; }
        }

        public string CountryCode {
            get { return _countryCode; }
        }

        public string StationId {
            get { return _stationId; }
        }

        public DateTime Issued {
            get { return _issued; }
        }

        public DateTime ValidFrom {
            get { return _validFrom; }
        }

        public DateTime ValidTo {
            get { return _validTo; }
        }

        public WeatherForecastType Type {
            get { return _type; }
        }

        public Int16 Probability {
            get { return _probability; }
        }

        public bool IsAutomatic {
            get { return _isAutomatic; }
        }

        public bool IsCorrected {
            get { return _isCorrected; }
        }

        public Bearing WindDirection {
            get { return _windDirection; }
        }

        public Speed WindSpeed {
            get { return _windSpeed; }
        }

        public Speed WindGustSpeed {
            get { return _windGustSpeed; }
        }

        public Distance Visibility {
            get { return _visibility; }
        }

        public Distance Ceiling {
            get { return _ceiling; }
        }

        public Pressure Pressure {
            get { return _pressure; }
        }

        public Temperature Temperature {
            get { return _temperature; }
        }

        public Temperature DewPoint {
            get { return _dewPoint; }
        }

        public bool IsThunderStorm {
            get { return _isThunderStorm; }
        }

        public IList<IWeatherCloud> Clouds {
            get { return _clouds; }
        }

        public IList<WeatherType> Weathers {
            get { return _weather; }
        }

        public WeatherMilitaryColour Score {
            get { return _score; }
        }

        public WeatherIconType Icon {
            get { return _icon; }
        }

        public string Raw {
            get { return _raw; }
        }

        /// <summary>
        /// The ceiling counts as 10000 ft when there are no layers or only one NoSignificantCloud
        /// layer; otherwise Ceiling is used. Visibility under 3 statute miles or a ceiling under
        /// 1000 ft gives instrument rules. Under 5 miles or under 3000 ft gives marginal visual
        /// rules. For example, 4 miles with a 2500 ft ceiling is marginal. The cloud list must not
        /// be null.
        /// </summary>
        public WeatherFlightRules FlightRules {
            get {
                var ceiling = ((_clouds.Count == 0) || (_clouds.Count == 1) && (_clouds[0].Coverage == WeatherCloudCoverage.NoSignificantCloud)) ? 10000 : Ceiling.Feet;
                if ((Visibility.GetValue(DistanceUnit.StatuteMiles) < 3f) || (ceiling < 1000)) return WeatherFlightRules.InstrumentFlightRules;
                else if ((Visibility.GetValue(DistanceUnit.StatuteMiles) < 5) || (ceiling < 3000)) return WeatherFlightRules.MarginalVisualFlightRules;
                return WeatherFlightRules.VisualFlightRules;
            }
        }
    }
}
