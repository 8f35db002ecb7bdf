/*
 * Instance implementation of IConfigurationHelper that passes every call straight to the static
 * ConfigHelper, so code taking the interface, such as EmailHelper, reads the same appSettings with
 * the same null and default behaviour.
 */
namespace Garvelin.ThunderCloud.General
{
    public class ConfigurationHelper : IConfigurationHelper
    {
        public string GetAppSetting(string settingName)
        {
            return ConfigHelper.GetAppSetting(settingName);
        }

        public bool GetAppSettingBool(string settingName, bool defaultValue)
        {
            return ConfigHelper.GetAppSettingBool(settingName, defaultValue);
        }

        public int GetAppSettingInt(string settingName, int defaultValue)
        {
            return ConfigHelper.GetAppSettingInt(settingName, defaultValue);
        }

        public float GetAppSettingFloat(string settingName, float defaultValue)
        {
            return ConfigHelper.GetAppSettingFloat(settingName, defaultValue);
        }
    }
}
