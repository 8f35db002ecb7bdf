/*
 * Reads appSettings entries through ConfigurationManager and converts them to typed values. A
 * missing key gives null from GetAppSetting, and the typed getters then return the caller's
 * default, as they also do for text that TryParse rejects.
 */
using System.Configuration;

namespace Garvelin.ThunderCloud.General
{
    public static class ConfigHelper
    {
        public static string GetAppSetting(string settingName)
        {
            return ConfigurationManager.AppSettings[settingName];
        }

        public static bool GetAppSettingBool(string settingName, bool defaultValue)
        {
            bool result;

            // Only "true" or "false", in any letter case, parse; "yes" or "1" returns
            // defaultValue.
            return bool.TryParse(GetAppSetting(settingName), out result) ? result : defaultValue;
        }

        public static int GetAppSettingInt(string settingName, int defaultValue)
        {
            int result;

            return int.TryParse(GetAppSetting(settingName), out result) ? result : defaultValue;
        }

        public static float GetAppSettingFloat(string settingName, float defaultValue)
        {
            float result;

            return float.TryParse(GetAppSetting(settingName), out result) ? result : defaultValue;
        }
    }
}
