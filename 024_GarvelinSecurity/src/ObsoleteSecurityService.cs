/*
 * Decides whether the application is unlocked by comparing a licence file in the application
 * directory with a code derived from a current-user registry value and a device identifier. The
 * same registry-plus-device string is exposed as the database password, and the device part is
 * fetched once and cached in a static field.
 */
using PRITEDEX.Freedom.Settings;
using Garvelin.IO;
using PRITEDEX.Freedom.Domain;
using System.IO;
using System.Management;
using Microsoft.Win32;

namespace Garvelin.Security
{
    public static class ObsoleteSecurityService
    {
        private static readonly string UserTokenPath = @"Software\Garvelin Aerospace Limited\Garvelin Fast Plan";
        private static string _password;

        /// <summary>
        /// The licence file is deleted after reading whether or not it matches, so a later call
        /// returns false until the file is written again.
        /// </summary>
        public static bool IsUnlocked()
        {
            if (string.IsNullOrEmpty(Password))
            {
                return false;
            }
            if (!File.Exists(LicencePath))
            {
                return false;
            }
            string str = FileHelper.ReadAllText(LicencePath);
            FileHelper.DeleteFile(LicencePath);
            return (LicenceInfo == str);
        }

        private static string Password
        {
            get
            {
                // An empty device ID is not cached, so the lookup is retried on the next access.
                if (string.IsNullOrEmpty(_password))
                {
                    _password = DeviceHelper.GetDeviceId();
                }
                return _password;
            }
        }

        private static string LicenceInfo
        {
            get
            {
                return DeviceSecurityInfo.GetFriendlyCode(EncryptionManager.GlobalHash(RegistryValue + Password));
            }
        }

        private static string LicencePath
        {
            get
            {
                return Path.Combine(SystemSettings.Current.ApplicationDirectory, "startup.air");
            }
        }

        private static string RegistryValue
        {
            get
            {
                return GetRegistryValue(UserTokenPath);
            }
        }

        private static string GetRegistryValue(string path)
        {
            string str = string.Empty;
            try
            {
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(path))
                {
                    if (key != null)
                    {
                        // A missing "Name" value makes ToString throw, and the empty catch then
                        // leaves an empty string, as for any other registry error.
                        str = key.GetValue("Name").ToString();
                    }
                }
            }
            catch
            {
            }
            return str;
        }

        public static string DatabasePassword
        {
            get
            {
                return (RegistryValue + Password);
            }
        }
    }

}
