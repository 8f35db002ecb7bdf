/*
 * Turns a timestamp into a short label in local time. A date today or in the future shows only the
 * time, yesterday is shown as "Yesterday", two to six days back shows the weekday name, and
 * anything older shows an absolute date. Both methods share this logic and differ only in wording,
 * in whether seconds appear and in the format used for older dates.
 */
using System;

namespace Garvelin.Common
{
    public static class FancyDateFormatter 
    {
        public static string GetFormattedDate1(DateTime date)
        {
            // ToLocalTime treats an Unspecified value as UTC and leaves a Local one unchanged; a
            // UTC value is then converted again below through TimeZoneInfo.
            DateTime localDate = date.ToLocalTime();
            if (date.Kind == DateTimeKind.Utc)
            {
                localDate = TimeZoneInfo.ConvertTimeFromUtc(date, TimeZoneInfo.Local);
            }
            string time = localDate.ToString("HH:mm");

            var text = time;
            // Counts whole calendar days and ignores the time of day, so 23:50 yesterday gives 1
            // even when only minutes have passed; zero or a negative value (future) keeps the bare
            // time.
            var dayDiff = (DateTime.Now.Date - localDate.Date).TotalDays;
            if (dayDiff == 1)
            {
                text = $"Yesterday {time}";
            }
            else if (dayDiff > 1)
            {
                // Two to six days back gives the weekday name, e.g. "Monday 09:30"; seven or more
                // uses day-month and time.
                if (dayDiff < 7)
                {
                    var day = localDate.DayOfWeek.ToString();
                    text = $"{day} {time}";
                }
                else
                {
                    text = localDate.ToString("dd-MM HH:mm");
                }
            }

            return text;
        }

        public static string GetFormattedDate2(DateTime date, bool includeSeconds = true) 
        {
            DateTime localDate = date.ToLocalTime();
            if (date.Kind == DateTimeKind.Utc)
            {
                localDate = TimeZoneInfo.ConvertTimeFromUtc(date, TimeZoneInfo.Local);
            }

            var format = "HH:mm";
            if (includeSeconds)
            {
                format = "HH:mm:ss";
            }
           
            string time = localDate.ToString(format);

            // Default for today and for future dates, whose dayDiff is zero or less.
            var text = $"Today at {time}";
            var dayDiff = (DateTime.Now.Date - localDate.Date).TotalDays;
            if (dayDiff == 1)
            {
                text = $"Yesterday at {time}";
            }
            else if (dayDiff > 1)
            {
                if (dayDiff < 7)
                {
                    var day = localDate.DayOfWeek.ToString();
                    text = $"{day} at {time}";
                }
                else
                {
                    // A week or more back uses the current culture's short date followed by the
                    // same time format.
                    text = $"{localDate.ToShortDateString()} {localDate.ToString(format)}";
                }
            }

            return text;
        }
    }
}
