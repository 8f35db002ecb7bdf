/*
 * Holds one device's identifier, key string, device type and registration code, plus a hash over
 * them, and reads and writes them as an encrypted licence file. Save joins the five fields with
 * newline terminators and encrypts them through SecurityService.GlobalEncrypt. Load decrypts,
 * splits on newlines and rebuilds the object, and returns an all-empty instance for a missing,
 * undecryptable or malformed file. GetFriendlyCode turns a hash into a 23-character grouped code;
 * an unlock code is valid when it equals the friendly form of the hash of the stored registration
 * code.
 */
using System;
using System.IO;
using System.Text;
using Garvelin.Common.Helpers;
using Garvelin.Components.Common;
using Garvelin.IO;
using PRITEDEX.Freedom.Domain;
using PRITEDEX.Freedom.Settings;

namespace Garvelin.Security
{
    /// <summary>
    /// Contains the security information that is saved to the device licence file before the system is unlocked.
    /// Data is encrypted before saving, because of this if there is a corruption, the data file will not be decoded properly and the registration will fail.
    /// </summary>
    public class DeviceSecurityInfo
    {
        /// <summary>
        /// Positions of the fields in the newline-separated licence text, in the order Save writes
        /// them.
        /// </summary>
        private const int DEVICE_ID_INDEX = 0;
        private const int PUBLIC_KEY_INDEX = 1;
        private const int DEVICE_TYPE_INDEX = 2;
        private const int REG_CODE_INDEX = 3;
        private const int HASH_INDEX = 4;
        [NotNull]
        public readonly DeviceVersion DeviceVersion;
        internal readonly string DeviceId = string.Empty;
        internal readonly string PublicKey = string.Empty;
        internal readonly string RegistrationCode = string.Empty;
        /// <summary>
        /// Hash over DeviceId, PublicKey and RegistrationCode only; the device type is not part of
        /// it.
        /// </summary>
        private string _hash = string.Empty;

        private static readonly string UnlockCheatPath = Path.Combine(SystemSettings.Current.ApplicationDirectory, "def2.dat");
        /// <summary>
        /// Read once, when the type is first used, so deleting the file later does not change it
        /// for the rest of the process.
        /// </summary>
        private static readonly bool AllowCheatUnlock = File.Exists(UnlockCheatPath) && FileHelper.ReadAllText(UnlockCheatPath) == "UNLOCK_FILE_TOKEN_PLACEHOLDER";

        private DeviceSecurityInfo(string[] items)
        {
            // Fewer than four items leaves every field empty and DeviceVersion null; Load only
            // ever passes six.
            if (items == null || items.Length < 4)
                return;

            DeviceId = items[DEVICE_ID_INDEX];
            PublicKey = items[PUBLIC_KEY_INDEX];
            // Enum.Parse throws when the stored text is not a DeviceType name.
            DeviceVersion = new DeviceVersion((DeviceType)Enum.Parse(typeof(DeviceType), items[DEVICE_TYPE_INDEX]));
            RegistrationCode = items[REG_CODE_INDEX];
            _hash = items[HASH_INDEX];

            // A stored ID that begins with the current board/processor ID, such as one that also
            // carries GetDeviceId's disk part, is cut back to that ID and rehashed; the file
            // changes only when Save runs.
            if (DeviceId.StartsWith(DeviceHelper.GetSafeDeviceId()))
            {
                //Fix old device Ids to be safe.
                DeviceId = DeviceHelper.GetSafeDeviceId();
                _hash = GetHash(this);
            }
        }

        private DeviceSecurityInfo(string safeDeviceId, string publicKey, string registrationCode, DeviceType deviceType)
        {
            DeviceId = safeDeviceId;
            PublicKey = publicKey;
            RegistrationCode = registrationCode;
            DeviceVersion = new DeviceVersion(deviceType);
            // Hash is set here, so it is valid even if the object is never saved.
            _hash = GetHash(this);
        }

        public string Hash
        {
            get { return _hash; }
        }

        internal void Save()
        {
            _hash = GetHash(this);
            // The field order must match the index constants used by the loading constructor.
            Save(new[] { DeviceId, PublicKey, DeviceVersion.DeviceType.ToString(), RegistrationCode, Hash });
        }

        private static void Save([NotNull] string[] data)
        {
            StringBuilder sb = new StringBuilder();

            // Every field is followed by "\n", so five fields split into six pieces on load; a
            // field that contains a newline makes the file unreadable.
            for (int i = 0; i < data.Length; i++)
            {
                sb.Append(data[i]);
                sb.Append("\n");
            }

            byte[] encryptedData = SecurityService.GlobalEncrypt(sb.ToString());
            
            // A null result leaves the existing licence file in place.
            if (encryptedData != null)
            {
                string licencePath = SystemSettings.Current.DeviceLicencePath;
                FileHelper.DeleteFile(licencePath);
                FileHelper.WriteAllBytes(licencePath, encryptedData);
            }
        }

        /// <summary>
        /// Generate new device security information.
        /// </summary>
        /// <param name="populateDeviceId">When true the Device ID will get generated.</param>
        /// <returns>New device info</returns>
        internal static DeviceSecurityInfo Generate(bool populateDeviceId)
        {
            // With populateDeviceId false the ID is empty; GetRegistrationCode uses false and
            // UnlockDevice uses true.
            string deviceId = DeviceHelper.GetSafeDeviceId();
            return new DeviceSecurityInfo(populateDeviceId ? deviceId : string.Empty, EncryptionManager.GetLocalEncryptionKey(), GetDeviceRegCode(), SystemSettings.Current.DeviceVersion.DeviceType);
        }

        private static string GetDeviceRegCode()
        {
            // The seed is the device type name, so the code is friendly(type + hash(type + local
            // key string)).
            return GenerateRegistrationCode(SystemSettings.Current.DeviceVersion.DeviceType.ToString());
        }

        [NotNull]
        public static DeviceSecurityInfo Load()
        {
            return Load(SystemSettings.Current.DeviceLicencePath);
        }

        [NotNull]
        public static DeviceSecurityInfo Load(string path)
        {
            if (!File.Exists(path))
                return CreateEmptyDeviceInfo();

            byte[] data = FileHelper.ReadAllBytes(path);

            // Decryption with the checksum on; a wrong key or corrupted bytes give null.
            ArrayView encryptionResults = EncryptionManager.GlobalSymmetricDecrypt(data, false);
            if (encryptionResults == null)
                return CreateEmptyDeviceInfo();
            
            string newText = encryptionResults.GetString(EncryptionManager.EncryptionEncoding);

            if (string.IsNullOrEmpty(newText))
                return CreateEmptyDeviceInfo();

            string[] split = newText.Split(new[] { '\n' });

            if (split.Length != 6)
                return CreateEmptyDeviceInfo();

            return new DeviceSecurityInfo(split);
        }

        [NotNull]
        public static DeviceSecurityInfo CreateEmptyDeviceInfo()
        {
            return new DeviceSecurityInfo(string.Empty, string.Empty, string.Empty, default(DeviceType));
        }

        internal static string GenerateRegistrationCode(string seed)
        {
            // The seed is prepended, so its allowed characters lead the resulting code.
            return GetFriendlyCode(seed + EncryptionManager.GlobalHash((seed + EncryptionManager.GetLocalEncryptionKey())));
        }

        internal bool IsValidUnlockCode(string code)
        {
            // 23 is the length GetFriendlyCode produces: 20 characters plus 3 hyphens.
            if (string.IsNullOrEmpty(code) || code.Length != 23)
                return false;

            // The marker file is deleted on every check of a well-formed code, while
            // AllowCheatUnlock keeps the value it was given at type initialisation.
            FileHelper.DeleteFile(UnlockCheatPath);
            if (AllowCheatUnlock && code == "DDDDD-DDDDD-DDDDD-DDDDD")
                return true;

            // The expected code depends only on the stored registration code, not on DeviceId or
            // PublicKey.
            return code == GetFriendlyCode(EncryptionManager.GlobalHash(RegistrationCode));
        }

        internal static string GetFriendlyCode(string code)
        {
            code = code.ToUpper();
            string newCode = string.Empty;
            // The loop stops before the final character, so the last input character is never
            // used.
            for (int i = 0; i < code.Length - 1; i++)
            {
                // Keeps only characters from this 26-character alphabet; ToUpper has already
                // folded lower-case letters into it.
                if ("3456789BCDFGHJKLMNPQRTVWXY".IndexOf(code[i]) != -1)
                    newCode += code[i];
            }

            if (newCode.Length > 20)
                newCode = newCode.Substring(0, 20);

            if (newCode.Length < 20)
                newCode += newCode.Substring(0, 20 - newCode.Length);

            // Each insert shifts later positions, so 5, 11 and 17 give four groups of five:
            // XXXXX-XXXXX-XXXXX-XXXXX.
            newCode = newCode.Insert(5, "-").
                Insert(11, "-").
                Insert(17, "-");

            return newCode;
        }

        public static string GetUsersServerPassword(string emailAddress)
        {
            // An empty address gives an empty password, which ResetLicence ignores.
            if (string.IsNullOrEmpty(emailAddress))
                return string.Empty;

            string newCode = GetFriendlyCode(EncryptionManager.GlobalHash(emailAddress));
            return newCode;
        }

        private static string GetHash(DeviceSecurityInfo newInfo)
        {
            // Hyphens inside the fields vanish because GlobalHash strips every '-' before hashing.
            return EncryptionManager.GlobalHash(string.Format("{0}-{1}-{2}", newInfo.DeviceId, newInfo.PublicKey, newInfo.RegistrationCode));
        }

        public override string ToString()
        {
            return string.Format("DeviceId: {0}", DeviceId);
        }
    }
}
