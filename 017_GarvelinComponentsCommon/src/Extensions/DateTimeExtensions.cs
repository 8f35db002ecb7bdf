/*
 * Rounding and formatting helpers for TimeSpan and DateTime, each returning a new value.
 */
using System;

namespace Garvelin.Components.Common.Extensions
{
    public static class DateTimeExtensions
    {
        public static TimeSpan RoundSeconds(this TimeSpan tsOriginal)
        {
            // Math.Round defaults to banker's rounding, so 2.5 s becomes 2 s while 3.5 s becomes
            // 4.
            return TimeSpan.FromSeconds(Math.Round(tsOriginal.TotalSeconds));
        }

        public static String ToFormattedString(this TimeSpan span, Boolean showHours, Boolean showSign = false)
        {
            var sign = span.Ticks < 0 ? "-" : (showSign ? "+" : "");
            // The sign is taken first, so the parts are read from the absolute span: -00:01:05
            // prints as "-01:05".
            var positiveSpan = TimeSpan.FromTicks(Math.Abs(span.Ticks));
            if (showHours || span.Hours >= 1)
                return String.Format("{3}{0:0}:{1:00}:{2:00}", positiveSpan.Hours, positiveSpan.Minutes, positiveSpan.Seconds, sign);

            return String.Format("{2}{0:00}:{1:00}", positiveSpan.Minutes, positiveSpan.Seconds, sign);
        }

        public static DateTime RoundSeconds(this DateTime dtOriginal)
        {
            // Adding half a second before truncation rounds to the nearest second: 10:00:00.600
            // becomes 10:00:01.
            var dt = dtOriginal.AddMilliseconds(500);
            DateTime.SpecifyKind(dt, dtOriginal.Kind);
            return new DateTime(dt.Year, dt.Month, dt.Day, dt.Hour, dt.Minute, dt.Second, dtOriginal.Kind);
        }
    }
}
