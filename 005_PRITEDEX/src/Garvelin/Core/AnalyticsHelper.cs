/*
 * Supplies an app label picked from the configured product and the entry assembly's version
 * string.
 */
using System;
using System.Reflection;
using Garvelin.Components.Common;

namespace Garvelin.Core
{
    public static class AnalyticsHelper
    {
        public static string AppName
        {
            get
            {
                // Uses equality, so a combined flag value that includes FastPlan still gets the
                // second label.
                return SettingsManager.Product == Product.FastPlan ? "FastPlan" : "MissionControl";
            }
        }

        public static string AppVersion => Assembly.GetEntryAssembly().GetName().Version.ToString();
    }
}
