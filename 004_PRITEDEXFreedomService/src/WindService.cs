/*
 * Supplies interpolated wind vectors in two ways. The singleton uses its Grib2Service base to look
 * up GRIB2 u and v wind fields by pressure level, downloading a missing level either blocking or
 * in the background, and GetPoint interpolates across the one-degree grid and then between the two
 * levels around the altitude. Instances made by FromArchiveInfo or the public constructor instead
 * read per-altitude category files from a WindPointReader, caching each one on first use, and
 * GetPointAt interpolates across the grid and then between neighbouring altitudes in feet.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using PRITEDEX.Freedom.DataAccess.WeatherTypes;
using PRITEDEX.Freedom.Settings;
using Garvelin.Common.SystemReporter;
using Garvelin.Components.Common;
using Garvelin.Weather;
using Garvelin.Weather.Grib2;

namespace PRITEDEX.Freedom.Service
{
    public class WindService : Grib2Service<IList<Grib2Entry>>
    {
        static readonly string s_weatherPath = SystemSettings.Current.WindDataUrl;

        /// <summary>
        /// Null on the singleton, which the private constructor builds without a reader;
        /// GetPointAt, LoadCategoriesForAltitude and GeneratedDate need an instance built with one.
        /// </summary>
        readonly WindPointReader _windPointReader;
        readonly IDictionary<string, WindPointCategoryReader> _cachedCategories;
        readonly int[] _altitudes;

        static readonly object s_instanceLock = new object();
        static WindService s_instance;

        /// <summary>
        /// The wind of the GFS forecasts, downloaded per pressure level on first use, which the
        /// map and the route briefing read through <see cref="GetPoint"/>.
        /// </summary>
        public static WindService Instance
        {
            get
            {
                lock (s_instanceLock)
                {
                    return s_instance ?? (s_instance = new WindService());
                }
            }
        }

        WindService()
        {
            _cachedCategories = new Dictionary<string, WindPointCategoryReader>();
            _altitudes = new int[0];
        }

        protected override string[] GetRequiredGribParameters()
        {
            // GRIB2 short names of the eastward (u) and northward (v) wind components, which
            // TryGetPointOnLevel later picks out by parameter number.
            return new[] { "UGRD", "VGRD" };
        }

        /// <summary>
        /// The forecast wind at a point and altitude: bilinear on the one-degree grid of each of the
        /// two pressure levels around the altitude's standard-atmosphere pressure, then linear in
        /// pressure between them. Without waitForWind a level not yet downloaded is fetched in the
        /// background and the wind is calm until it is in.
        /// </summary>
        public WindPoint GetPoint(float lat, float lon, Distance altitude, bool waitForWind)
        {
            float millibars = (float)Pressure.FromAltitude(altitude).MilliBar;
            int below = GetPressureCategoryBelow((int)millibars);
            int above = GetPressureCategoryAbove((int)millibars);

            WindPoint one, two;
            // If the lower level is missing, the || stops there, so without waitForWind only that
            // level's download starts on this call; either failure yields a calm WindPoint.
            if (!TryGetPointOnLevel(below, lat, lon, waitForWind, out one) ||
                !TryGetPointOnLevel(above, lat, lon, waitForWind, out two))
            {
                return new WindPoint();
            }

            // A lower level of 9999 is weighted as if it were 1000 mb.
            float belowMillibars = below == 9999 ? 1000 : below;
            // Pressure falls with height, so frac runs from 0 at the lower level to 1 at the upper
            // one; e.g. 775 mb between 800 and 750 gives (800 - 775) / (800 - 750) = 0.5. Equal
            // levels give 0, which avoids a division by zero, and the clamp holds out-of-range
            // pressures at the nearer level.
            float frac = belowMillibars == above ? 0 : Math.Max(0, Math.Min(1, (belowMillibars - millibars) / (belowMillibars - above)));
            return new WindPoint(
                one.SouthToNorth * (1 - frac) + two.SouthToNorth * frac,
                one.WestToEast * (1 - frac) + two.WestToEast * frac);
        }

        bool TryGetPointOnLevel(int millibars, float lat, float lon, bool waitForWind, out WindPoint point)
        {
            point = new WindPoint();
            IList<Grib2Entry> entries;
            lock (PressureEntries)
            {
                PressureEntries.TryGetValue(millibars, out entries);
            }
            if (entries == null)
            {
                if (waitForWind)
                {
                    entries = GetEntries(millibars, true).Result;
                    lock (PressureEntries) PressureEntries[millibars] = entries;
                }
                else
                {
                    // The dispatch set admits one background download per level; a repeated call
                    // while it runs returns false at once instead of starting another.
                    lock (_locker_4dispatchingPressureEntriesDownload)
                    {
                        if (DispatchingPressureEntriesDownload.Contains(millibars)) return false;
                        DispatchingPressureEntriesDownload.Add(millibars);
                    }
                    // Fire-and-forget: this call still returns false, and the caller sees calm
                    // wind until the task stores the entries and clears the level's flag.
                    Task.Run(async () =>
                    {
                        var downloaded = await GetEntries(millibars, false).ConfigureAwait(false);
                        lock (PressureEntries) PressureEntries[millibars] = downloaded;
                        RemoveFlag(millibars);
                    });
                    return false;
                }
            }

            Grib2Entry u = null, v = null;
            // In the GRIB2 momentum category, parameter 2 is the u (eastward) and 3 the v
            // (northward) wind component; when several entries match, the last one wins, and a
            // level lacking either gives false.
            foreach (var entry in entries)
            {
                if (entry.ProductDefinitionTemplate4_0.ParameterCategory != CodeTable4_1.Momentum) continue;
                if (entry.ProductDefinitionTemplate4_0.ParameterNumber == 2) u = entry;
                if (entry.ProductDefinitionTemplate4_0.ParameterNumber == 3) v = entry;
            }
            if (u == null || v == null) return false;

            // Floor keeps both fractions in [0, 1) for negative coordinates too, e.g. lat -12.3
            // gives x = -13 and fractionX 0.7.
            int x = (int)Math.Floor(lat);
            int y = (int)Math.Floor(lon);
            float fractionX = lat - x;
            float fractionY = lon - y;
            // The northern neighbour is capped at 90, so at the pole the same row is used twice;
            // the eastern neighbour wraps past 179, e.g. lon 179.4 gives y = 179, y2 = -180 and
            // fractionY 0.4.
            int x2 = Math.Min(x + 1, 90);
            int y2 = y + 1 > 179 ? y + 1 - 360 : y + 1;

            point.WestToEast = Bilinear(u, x, y, x2, y2, fractionX, fractionY);
            point.SouthToNorth = Bilinear(v, x, y, x2, y2, fractionX, fractionY);
            return true;
        }

        static float Bilinear(Grib2Entry entry, int x, int y, int x2, int y2, float fractionX, float fractionY)
        {
            // Interpolates along longitude on rows x and x2, then between the two rows by the
            // latitude fraction.
            float one = entry.GetValueF(x, y) * (1 - fractionY) + entry.GetValueF(x, y2) * fractionY;
            float two = entry.GetValueF(x2, y) * (1 - fractionY) + entry.GetValueF(x2, y2) * fractionY;
            return one * (1 - fractionX) + two * fractionX;
        }

        public static IList<WeatherDataArchive> GetAvailableWindDataAtUrl(String url)
        {
            IList<WeatherDataArchive> archive = new List<WeatherDataArchive>();
            using (AvailableWeatherDataReader reader = AvailableWeatherDataReader.FromUrl(url))
            {
                if (reader != null)
                {
                    archive = reader.GetAvailableWeatherDataArchives();
                }
            }
            return archive;
        }

        public static IList<WeatherDataArchive> GetAvailableWindDataFromFile(string path)
        {
            using (AvailableWeatherDataReader weatherDataReader =
                AvailableWeatherDataReader.FromFile(path))
            {
                return weatherDataReader.GetAvailableWeatherDataArchives();
            }
        }

        public static int GetHoursRelativeToUtc()
        {
            // The cast truncates toward zero, so offsets of +5:30 and -3:30 give 5 and -3.
            return (int)TimeZoneInfo.Local.GetUtcOffset(DateTime.Now).TotalHours;
        }

        public static bool IsWindDataAvailable()
        {
            return NetworkInfo.IsConnectedToTheInternet();
        }
        public static IList<WeatherDataArchive> GetAvailableWindData(bool shouldOnlyGetFutureData)
        {
            return new List<WeatherDataArchive>();
        }

        public static WindService FromArchiveInfo(WeatherDataArchive archiveInfo)
        {
            return new WindService(WindPointReader.FromUrl(s_weatherPath + archiveInfo.Filename));
        }

        public WindService(WindPointReader windPointReader)
        {
            _windPointReader = windPointReader;
            _cachedCategories = new Dictionary<string, WindPointCategoryReader>();

            List<int> altitudes = new List<int>();
            // Keys starting with an underscore, such as _DATEGENERATED, hold metadata; every other
            // key must parse as an integer altitude, or int.Parse throws.
            for (int index = 0; index < _windPointReader.UnorderedKeys.Length; index++)
            {
                string key = _windPointReader.UnorderedKeys[index];
                if(!key.StartsWith("_")) {
                    altitudes.Add(int.Parse(key));
                }
            }
            _altitudes = altitudes.ToArray();
            // GetPointAt's clamp and level search and the two category helpers rely on this
            // ascending order, and they need at least one altitude or they index an empty array.
            Array.Sort(_altitudes, (x, y) => x.CompareTo(y));
        }

        WindPointCategoryReader GetCategory(string name)
        {
            if (!_cachedCategories.ContainsKey(name))
            {
                _cachedCategories.Add(name, _windPointReader.GetCategory(name));
            }
            return _cachedCategories[name];
        }

        public WindPoint GetPointAt(
            float lat,
            float lon,
            string categoryId)
        {
            //Load relevant category file
            WindPointCategoryReader category = GetCategory(categoryId);

            //Get indexes of four surrounding wind data points                        

            int x = (int)Math.Floor(lat);
            int y = (int)Math.Floor(lon);

            // E.g. lat 51.25, lon -0.5 gives x = 51, y = -1, fractionX 0.25 and fractionY 0.5; the
            // four corners use x + 1 and y + 1 with no wrap or cap.
            float fractionX = Math.Abs(lat - x);
            float fractionY = Math.Abs(lon - y);

            WindPoint point11 = category.GetPoint(x,     y);
            WindPoint point12 = category.GetPoint(x,     y + 1);
            WindPoint point21 = category.GetPoint(x + 1, y);
            WindPoint point22 = category.GetPoint(x + 1, y + 1);

            //Interpolate between incrementing point values

            float westToEastOne = point11.WestToEast * (1.0f - fractionY) + point12.WestToEast * fractionY;
            float westToEastTwo = point21.WestToEast * (1.0f - fractionY) + point22.WestToEast * fractionY;

            float totalWestToEast = westToEastOne * (1.0f - fractionX) + westToEastTwo * fractionX;

            float southToNorthOne = point11.SouthToNorth * (1.0f - fractionX) + point21.SouthToNorth * fractionX;
            float southToNorthTwo = point12.SouthToNorth * (1.0f - fractionX) + point22.SouthToNorth * fractionX;

            float totalSouthToNorth = southToNorthOne * (1.0f - fractionY) + southToNorthTwo * fractionY;

            WindPoint total = new WindPoint();
            total.SouthToNorth = totalSouthToNorth;
            total.WestToEast = totalWestToEast;

            return total;
        }

        public WindPoint GetPointAt(float lat, float lon, Distance altitude)
        {
            // Feet are clamped into the available range, so altitudes above the top level or below
            // the bottom level take that level's wind.
            float feet = Math.Max(_altitudes[0], Math.Min(_altitudes[_altitudes.Length - 1], altitude.GetValue(DistanceUnit.Feet)));

            //Altitudes available in the category files
            int index = 0;
            while (index < _altitudes.Length - 2 && _altitudes[index + 1] <= feet) index++;
            // The loop stops at Length - 2, so index + 1 is a valid level whenever there are two
            // or more; e.g. levels 0, 3000, 6000, 9000 with 4500 ft give below 3000, above 6000
            // and frac 0.5, while 9000 ft gives 6000, 9000 and frac 1. With one level, both are
            // the same and frac is 0.
            int below = _altitudes[index];
            WindPoint one = GetPointAt(lat, lon, below.ToString());

            int above = _altitudes[Math.Min(index + 1, _altitudes.Length - 1)];
            WindPoint two = GetPointAt(lat, lon, above.ToString());

            float alt = (float)(above - below);
            float frac = alt > 0 ? (feet - below) / alt : 0f;

            WindPoint summary = new WindPoint(
                one.SouthToNorth * (1 - frac) + two.SouthToNorth * frac,
                one.WestToEast * (1 - frac) + two.WestToEast * frac);

            return summary;
        }

        public void LoadCategoriesForAltitude(Distance altitude)
        {
            // The cast drops fractions of a foot; because both helpers compare strictly, a height
            // exactly on a level loads its neighbours, e.g. 3000 among 0, 3000, 6000 loads 0 and
            // 6000.
            int feet = (int)altitude.GetValue(DistanceUnit.Feet);

            GetCategory(GetAltitudeCategoryAbove(feet).ToString());
            GetCategory(GetAltitudeCategoryBelow(feet).ToString());
        }

        /// <summary>
        /// Smallest level strictly above feet, or the highest level when none is.
        /// </summary>
        int GetAltitudeCategoryAbove(float feet)
        {
            int above = _altitudes[_altitudes.Length - 1];
            for (int index = _altitudes.Length - 1; index >= 0; index--)
            {
                int altitude = _altitudes[index];
                if (altitude <= feet) break;
                above = altitude;
            }
            return above;
        }

        /// <summary>
        /// Largest level strictly below feet, or the lowest level when none is.
        /// </summary>
        int GetAltitudeCategoryBelow(float feet)
        {
            int below = _altitudes[0];
            for (int index = 0; index < _altitudes.Length; index++)
            {
                int altitude = _altitudes[index];
                if (altitude >= feet) break;
                below = altitude;
            }
            return below;
        }

        public DateTime GeneratedDate
        {
            get
            {
                // The metadata stream must hold exactly fourteen digits, year through seconds, or
                // ParseExact throws FormatException; the result's Kind is Unspecified.
                return DateTime.ParseExact(_windPointReader.GetStream("_DATEGENERATED").GetString(), "yyyyMMddHHmmss", System.Globalization.CultureInfo.InvariantCulture);
            }
        }
    }
}
