using System;
using System.Diagnostics;

namespace Garvelin.Common.SystemReporter
{
    public static class ApplicationInfo
    {
        /// <summary>
        /// How long this process has been running.
        /// </summary>
        public static TimeSpan UpTime
        {
            get
            {
                using (var process = Process.GetCurrentProcess())
                    return DateTime.Now - process.StartTime;
            }
        }
    }
}
