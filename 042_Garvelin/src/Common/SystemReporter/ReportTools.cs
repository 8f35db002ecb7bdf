/*
 * Joins address lists into one comma-separated string for the report and splits that string back
 * into lines.
 */
using System;
using System.Collections.Generic;

namespace Garvelin.Common.SystemReporter
{
    public static class ReportTools
    {
        public static string GetCommaSeparatedList(List<string> items)
        {
            return items == null ? string.Empty : string.Join(",", items);
        }

        /// <summary>
        /// One item per line, for the printable report.
        /// </summary>
        public static string SplitCommaSeparatedList(string list)
        {
            // A null list throws. Empty entries are dropped, so ",," gives no blank lines.
            return string.Join("\r\n", list.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries));
        }
    }
}
