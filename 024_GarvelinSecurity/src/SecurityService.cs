/*
 * Static entry point to device registration, unlocking and user-key encryption, built on
 * DeviceSecurityInfo, LicenceManager and EncryptionManager. The static constructor loads the user
 * licence once; if that throws, the error is logged, the licence manager stays null and
 * HasUserLicence stays false. Registration saves device info with an empty device ID and returns
 * its code. A valid unlock code saves the info again with the device ID and resets the user
 * licence from the configured email address. User data is encrypted with a key derived from the
 * licence's user key, and global data with the fixed global key.
 */
using System;
using PRITEDEX.Freedom.Settings;
using Garvelin.Common;
using Garvelin.Common.Helpers;
using Garvelin.Components.Common;

namespace Garvelin.Security
{
    public static class SecurityService
    {
        /// <summary>
        /// Shared for the whole process and set to 3 at start; HasAttemptsLeft holds while it is 0
        /// or more, so failures at 3, 2, 1 and 0 are counted and later calls return false.
        /// </summary>
        private static int _unlockAttemptsLeft = 3;

        private static readonly LicenceManager LicenceManager;
        public static readonly bool HasUserLicence;

        static SecurityService()
        {
            try
            {
                LicenceManager = new LicenceManager(SystemSettings.Current.UserLicencePath);
                HasUserLicence = !string.IsNullOrEmpty(LicenceManager.UserEncryptionKey);
            }
            catch (Exception e)
            {
                Logging.Instance.LogError("Failed to initialise Security Service", e);
            }
        }

        public static bool HasAttemptsLeft
        {
            get { return _unlockAttemptsLeft >= 0; }
        }

        /// <summary>
        /// Gets the device ID.
        /// </summary>
        public static string DeviceId
        {
            // Reads the licence file on every access and returns its hash; a missing or unreadable
            // file gives the hash of three empty fields.
            get { return DeviceSecurityInfo.Load().Hash; }
        }

        /// <summary>
        /// Gets the password that is used on the users database to uniquely identify their account.
        /// </summary>
        public static string UsersServerPassword
        {
            get { return LicenceManager.UsersServerPassword; }
        }

        /// <summary>
        /// Generates and saves new device security information.
        /// </summary>
        /// <returns>The registration code of the device.</returns>
        [NotNull]
        public static string GetRegistrationCode()
        {
            // false leaves DeviceId empty until UnlockDevice saves again with it.
            DeviceSecurityInfo info = DeviceSecurityInfo.Generate(false);
            info.Save();

            // The check runs after saving, so an invalid code has already been written to the
            // licence file.
            if (info.RegistrationCode == null || info.RegistrationCode.Length != 23)
                throw new InvalidOperationException("Failed to generate registration code.");

            return info.RegistrationCode;
        }

        /// <summary>
        /// Attempts to unlock the device with the given unlock code.
        /// </summary>
        /// <param name="unlockCode">Licence code to use</param>
        /// <returns>True if valid, False otherwise.</returns>
        public static bool AttemptUnlock(string unlockCode)
        {
            // 23 characters is the grouped code format; other lengths fail without using up an
            // attempt.
            if (!HasAttemptsLeft || unlockCode == null || unlockCode.Length != 23)
                return false;

            DeviceSecurityInfo info = DeviceSecurityInfo.Load();

            if (info.RegistrationCode == null)
                return false;

            if (info.IsValidUnlockCode(unlockCode))
            {
                UnlockDevice();
                // An empty email address makes ResetLicence return without changing the licence.
                LicenceManager.ResetLicence(DeviceSecurityInfo.GetUsersServerPassword(ApplicationSettings.Current.EmailAddress)); //create new user key..
                return true;
            }

            // Only well-formed codes that fail validation use up an attempt.
            _unlockAttemptsLeft--;
            return false;
        }

        public static void UnlockDevice()
        {
            DeviceSecurityInfo.Generate(true).Save();
        }

        public static bool LicenseMismatch { get; private set; }

        /// <summary>
        /// Whether the user licence is paired with this device's stored security information, as
        /// IsLicencePaired checks it.
        /// </summary>
        public static bool IsDeviceValid()
        {
            return IsLicencePaired(SystemSettings.Current.UserLicencePath, DeviceSecurityInfo.Load());
        }

        public static byte[] GlobalEncrypt(string dataToEncrypt)
        {
            return EncryptionManager.GlobalSymmetricEncrypt(dataToEncrypt, false);
        }

        public static string GlobalDecrypt(byte[] dataToDecrypt)
        {
            return EncryptionManager.GlobalSymmetricDecryptAsString(dataToDecrypt, false);
        }

        [Obsolete("Reserved for use on server for backward compatability.")]
        public static string GlobalDecryptOldData(string dataToDecrypt)
        {
            return EncryptionManager.GlobalSymmetricDecryptAsString(Convert.FromBase64String(dataToDecrypt), true);
        }

        public static ArrayView UserDecrypt(byte[] encryptedBytes)
        {
            // No user key means no key to derive, so null is returned.
            if (string.IsNullOrEmpty(LicenceManager.UserEncryptionKey))
                return null;

            return EncryptionManager.SymmetricDecrypt(encryptedBytes, LicenceManager.UserEncryptionKey);
        }

        public static byte[] UserEncrypt(ArrayView bytes)
        {
            return EncryptionManager.SymmetricEncrypt(bytes, LicenceManager.UserEncryptionKey);
        }

        public static void InstallDeviceLicence(DeviceSecurityInfo info)
        {
            // Infos with an unknown device type or no key string are ignored.
            if (info == null || info.DeviceVersion.DeviceType == DeviceType.Unknown || string.IsNullOrEmpty(info.PublicKey))
                return;

            LicenceManager.AddLicenceEntry(info.PublicKey);
        }

        public static bool IsLicencePaired(string pathToLicence, DeviceSecurityInfo securityInfo)
        {
            // A licence paired with either the stored device key string or this process's local
            // key string counts.
            return LicenceManager.IsLicencePaired(pathToLicence, securityInfo.PublicKey) || LicenceManager.IsLicencePaired(pathToLicence, EncryptionManager.GetLocalEncryptionKey());
        }

        public static string GlobalEncryptOldData(string toEncrypt)
        {
            // Compatibility mode encrypts without the CRC32 prefix; the result is returned as
            // Base64 text.
            return Convert.ToBase64String(EncryptionManager.GlobalSymmetricEncrypt(toEncrypt, true));
        }
    }
}
