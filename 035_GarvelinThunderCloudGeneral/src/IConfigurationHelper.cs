/*
 * Declares access to named application settings, read as a string or as a bool, int or float with
 * a supplied default.
 */
namespace Garvelin.ThunderCloud.General
{
    public interface IConfigurationHelper
    {
        string GetAppSetting(string settingName);

        bool GetAppSettingBool(string settingName, bool defaultValue);

        int GetAppSettingInt(string settingName, int defaultValue);

        float GetAppSettingFloat(string settingName, float defaultValue);
    }
}
