using PRITEDEX.Freedom.Domain;
using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace Garvelin.Weather
{
    /// <summary>
    /// Reads the observation time and the weather of a METAR, e.g. "EGLL 011220Z 24010KT 9999
    /// -RA BKN012 12/09 Q1012".
    /// </summary>
    public static class MetarTafParser
    {
        private static readonly Regex s_time = new Regex(@"\b(\d{2})(\d{2})(\d{2})Z\b");
        private static readonly Regex s_weather = new Regex(@"^(-|\+|VC)?(MI|PR|BC|DR|BL|SH|TS|FZ)?((DZ|RA|SN|SG|IC|PL|GR|GS|UP|BR|FG|FU|VA|DU|SA|HZ|PO|SQ|FC|SS|DS)+)$");
        private static readonly Regex s_cloud = new Regex(@"^(FEW|SCT|BKN|OVC|VV)\d{3}");

        /// <summary>
        /// The METAR of the text (its last line: the first line of a stored report is the time it
        /// was fetched), or null when it has no observation time.
        /// </summary>
        public static Metar ParseMetar(string rawMetar)
        {
            var report = rawMetar.Split('\n').Select(l => l.Trim()).LastOrDefault(l => l.Length > 0);
            if (report == null)
            {
                return null;
            }

            var time = s_time.Match(report);
            if (!time.Success)
            {
                return null;
            }

            return new Metar
            {
                ValidFrom = ObservationTime(int.Parse(time.Groups[1].Value), int.Parse(time.Groups[2].Value), int.Parse(time.Groups[3].Value)),
                Icon = Icon(report.Split(' ').Skip(2))
            };
        }

        /// <summary>
        /// The day of the month is this month's, or last month's when that lies in the future.
        /// </summary>
        private static DateTime ObservationTime(int day, int hour, int minute)
        {
            var now = DateTime.UtcNow;
            var month = new DateTime(now.Year, now.Month, 1, 0, 0, 0, DateTimeKind.Utc);
            if (day > now.Day)
            {
                month = month.AddMonths(-1);
            }
            day = Math.Min(day, DateTime.DaysInMonth(month.Year, month.Month));
            return month.AddDays(day - 1).AddHours(hour).AddMinutes(minute).ToLocalTime();
        }

        /// <summary>
        /// The worst weather reported decides; without any, the cloud cover.
        /// </summary>
        private static WeatherIconType Icon(System.Collections.Generic.IEnumerable<string> groups)
        {
            WeatherIconType? weather = null;
            WeatherIconType clouds = WeatherIconType.Sunny;
            foreach (var group in groups.TakeWhile(g => g != "RMK" && g != "TEMPO" && g != "BECMG"))
            {
                var weatherMatch = s_weather.Match(group);
                if (weatherMatch.Success && weatherMatch.Groups[1].Value != "VC")
                {
                    var icon = WeatherIcon(weatherMatch.Groups[1].Value, weatherMatch.Groups[2].Value, weatherMatch.Groups[3].Value);
                    if (weather == null || Severity(icon) > Severity(weather.Value))
                    {
                        weather = icon;
                    }
                }

                var cloudMatch = s_cloud.Match(group);
                if (cloudMatch.Success)
                {
                    var cover = cloudMatch.Groups[1].Value == "FEW" || cloudMatch.Groups[1].Value == "SCT" ? WeatherIconType.SunnySpells : WeatherIconType.Overcast;
                    if (cover == WeatherIconType.Overcast || clouds == WeatherIconType.Sunny)
                    {
                        clouds = cover;
                    }
                }
            }
            return weather ?? clouds;
        }

        private static WeatherIconType WeatherIcon(string intensity, string descriptor, string phenomena)
        {
            if (descriptor == "TS")
                return WeatherIconType.Thunderstorm;
            if (phenomena.Contains("FC") || phenomena.Contains("SS") || phenomena.Contains("DS") || phenomena.Contains("VA") || phenomena.Contains("SQ"))
                return WeatherIconType.Danger;
            if (phenomena.Contains("SN") || phenomena.Contains("SG") || phenomena.Contains("PL") || phenomena.Contains("GR") || phenomena.Contains("GS"))
                return intensity == "+" ? WeatherIconType.HeavySnow : WeatherIconType.Snow;
            if (phenomena.Contains("RA") || phenomena.Contains("DZ") || phenomena.Contains("UP"))
                return intensity == "+" ? WeatherIconType.HeavyRain : intensity == "-" || phenomena.Contains("DZ") ? WeatherIconType.LightRain : WeatherIconType.MediumRain;
            return WeatherIconType.Fog;
        }

        /// <summary>
        /// How bad the weather of an icon is, to pick the worst of several groups.
        /// </summary>
        private static int Severity(WeatherIconType icon)
        {
            switch (icon)
            {
                case WeatherIconType.Fog: return 1;
                case WeatherIconType.LightRain: return 2;
                case WeatherIconType.MediumRain: return 3;
                case WeatherIconType.Snow: return 4;
                case WeatherIconType.HeavyRain: return 5;
                case WeatherIconType.HeavySnow: return 6;
                case WeatherIconType.Thunderstorm: return 7;
                default: return 8;
            }
        }
    }
}
