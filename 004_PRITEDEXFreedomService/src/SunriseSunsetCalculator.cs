using System;
using Garvelin.Components.Common;

namespace PRITEDEX.Freedom.Service
{
    /// <summary>
    /// Times of sunrise and sunset at a place on a date, by the sunrise equation of the Almanac
    /// for Computers (official zenith 90 degrees 50 minutes: the sun's upper limb on the horizon,
    /// with refraction). Accurate to a minute or two between the polar circles.
    /// </summary>
    public class SunriseSunsetCalculator
    {
        private const double ZENITH_DEGREES = 90.833;

        public static readonly SunriseSunsetCalculator Instance = new SunriseSunsetCalculator();

        private SunriseSunsetCalculator()
        {
        }

        /// <summary>
        /// Rise and set on the calendar day of date, in local time. Where the sun does not rise
        /// (or set) that day, IsSunrise (or IsSunset) is false and the time is the day's start.
        /// </summary>
        public SunriseSunsetInfo CalculateTimes(double latitude, double longitude, DateTime date)
        {
            var day = DateTime.SpecifyKind(date.Date, DateTimeKind.Utc);
            double? rise = UniversalTimeHours(day.DayOfYear, latitude, longitude, true);
            double? set = UniversalTimeHours(day.DayOfYear, latitude, longitude, false);
            return new SunriseSunsetInfo(
                rise.HasValue ? day.AddHours(rise.Value).ToLocalTime() : date.Date,
                set.HasValue ? day.AddHours(set.Value).ToLocalTime() : date.Date,
                rise.HasValue, set.HasValue);
        }

        /// <summary>
        /// The hour (UTC, from the start of the day's UTC date) of the rise or set, or null when
        /// there is none that day. East or west of Greenwich it can fall on the UTC day before or after.
        /// </summary>
        private static double? UniversalTimeHours(int dayOfYear, double latitude, double longitude, bool rising)
        {
            double longitudeHours = longitude / 15;
            double t = dayOfYear + ((rising ? 6 : 18) - longitudeHours) / 24;

            // The sun's mean anomaly and true longitude
            double meanAnomaly = 0.9856 * t - 3.289;
            double trueLongitude = Normalise(meanAnomaly + 1.916 * Sin(meanAnomaly) + 0.020 * Sin(2 * meanAnomaly) + 282.634, 360);

            // Right ascension, in the same quadrant as the true longitude, in hours
            double rightAscension = Normalise(CalculationService.ToDegrees(Math.Atan(0.91764 * Tan(trueLongitude))), 360);
            rightAscension += Math.Floor(trueLongitude / 90) * 90 - Math.Floor(rightAscension / 90) * 90;
            rightAscension /= 15;

            double sinDeclination = 0.39782 * Sin(trueLongitude);
            double cosDeclination = Math.Cos(Math.Asin(sinDeclination));

            double cosHourAngle = (Cos(ZENITH_DEGREES) - sinDeclination * Sin(latitude)) / (cosDeclination * Cos(latitude));
            if (cosHourAngle > 1 || cosHourAngle < -1)
            {
                return null;
            }

            double hourAngle = CalculationService.ToDegrees(Math.Acos(cosHourAngle));
            if (rising)
            {
                hourAngle = 360 - hourAngle;
            }
            hourAngle /= 15;

            double localMeanTime = hourAngle + rightAscension - 0.06571 * t - 6.622;
            return Normalise(localMeanTime, 24) - longitudeHours;
        }

        private static double Normalise(double value, double range)
        {
            value %= range;
            return value < 0 ? value + range : value;
        }

        private static double Sin(double degrees)
        {
            return Math.Sin(CalculationService.ToRadians(degrees));
        }

        private static double Cos(double degrees)
        {
            return Math.Cos(CalculationService.ToRadians(degrees));
        }

        private static double Tan(double degrees)
        {
            return Math.Tan(CalculationService.ToRadians(degrees));
        }
    }
}
