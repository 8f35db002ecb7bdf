/*
 * Keeps the user's encryption key in a licence archive in which each entry is that prefixed key,
 * encrypted under one device's local key string. Construction reads the archive and takes the
 * first entry that decrypts with this device's key and carries the prefix; when none does, the
 * file is deleted. If no key was found and an email address is configured, a new key is built from
 * that address and a fresh archive is started. Adding an entry copies the existing entries into a
 * temporary archive, appends the new one and moves it into place. Pairing is tested by
 * re-encrypting the current key and comparing bytes with each entry.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using Garvelin.Common;
using Garvelin.Components.Common;
using Garvelin.IO;
using Garvelin.IO.Archive;
using PRITEDEX.Freedom.Settings;

namespace Garvelin.Security
{
    /// <summary>
    /// Handles access to the license file and tracking of device access / license user count.
    /// </summary>
    internal class LicenceManager
    {
        [NotNull] private readonly string _licenceFilePath;
        /// <summary>
        /// Marks decrypted text as a user key; UsersServerPassword strips it again.
        /// </summary>
        [NotNull] private readonly string UserKeyPrefix = "ABXL" + '-';

        private string _userEncryptionKey = string.Empty;

        public LicenceManager([NotNull]string licencePath)
        {
            _licenceFilePath = licencePath;
            GetUserEncryptionKey();
        }

        internal string UserEncryptionKey { get { return _userEncryptionKey; } }

        /// <summary>
        /// Gets the password that is used on the users database to uniquely identify their account.
        /// </summary>
        public string UsersServerPassword
        {
            get
            {
                // A key no longer than the prefix yields an empty string.
                if (string.IsNullOrEmpty(_userEncryptionKey) || _userEncryptionKey.Length < UserKeyPrefix.Length)
                    return string.Empty;
                
                // "ABXL-" followed by a 23-character code returns just that code.
                return _userEncryptionKey.Substring(UserKeyPrefix.Length); //Remove Access Indicator Part of String
            }
        }

        private void GetUserEncryptionKey()
        {
            // Reading first means a valid existing licence is kept and no reset happens.
            ReadLicenceFromFile();

            if (string.IsNullOrEmpty(_userEncryptionKey) || !_userEncryptionKey.StartsWith(UserKeyPrefix))
            {//If there is no current user, generate new one and update file.
                // Without an email address the key stays empty, and SecurityService.HasUserLicence
                // is false.
                if (!string.IsNullOrEmpty(ApplicationSettings.Current.EmailAddress))
                    ResetLicence(DeviceSecurityInfo.GetUsersServerPassword(ApplicationSettings.Current.EmailAddress));
            }
        }

        private void ReadLicenceFromFile()
        {
            _userEncryptionKey = string.Empty;

            if (File.Exists(_licenceFilePath))
            {
                try
                {
                    using (IndexedArchiveReader indexedReader = IndexedArchiveReader.OpenRead(_licenceFilePath, false))
                    {
                        for (int i = 0; i < indexedReader.ContentsCount; i++)
                        {
                            //This replaces the licencekey.txt file, decrypt the data stream to get the key.
                            string encryptionKey = EncryptionManager.LocalSymmetricDecryptAsString(indexedReader.GetContentStream(i).GetBytes());
                            
                            // Only an entry encrypted with this device's local key string passes
                            // the checksum; the others give null and are skipped.
                            if (encryptionKey != null && encryptionKey.StartsWith(UserKeyPrefix))
                            {
                                _userEncryptionKey = encryptionKey;
                                break;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logging.Instance.LogError("Unable to open licence file.", ex);
                    _userEncryptionKey = string.Empty;
                }

                //Clear bad Licence
                if (string.IsNullOrEmpty(_userEncryptionKey))
                    File.Delete(_licenceFilePath);
            }
        }

        internal void AddLicenceEntry([NotNull] string newLicenceEncryptionKey)
        {
            //Only update when necessary - User key and Licence key not already paired.
            if (IsLicencePaired(_licenceFilePath, newLicenceEncryptionKey))
                return;

            string workingCopy = FileHelper.GetTempFileName();
            // The new entry is the current user key encrypted, with checksum, under the given key
            // string.
            byte[] dataBytes = EncryptionManager.SymmetricEncrypt(_userEncryptionKey, newLicenceEncryptionKey);

            using (IndexedArchiveBuilder indexedWriter = IndexedArchiveBuilder.CreateArchive(workingCopy))
            {
                if (File.Exists(_licenceFilePath))
                {
                    try
                    {
                        using (IndexedArchiveReader currentFile = IndexedArchiveReader.OpenRead(_licenceFilePath, false))
                        {
                            for (int i = 0; i < currentFile.ContentsCount; i++)
                            {
                                byte[] bytes = currentFile.GetContentStream(i).GetBytes();
                                indexedWriter.AddBytes(bytes);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // If the old archive cannot be read, the rebuilt archive holds only the
                        // new entry and replaces the old file.
                        Logging.Instance.LogError("Could not access licence file.", ex);
                    }
                }
                indexedWriter.AddBytes(dataBytes);
            }

            // The move follows the builder's disposal, so the temporary archive is complete by
            // then.
            FileHelper.DeleteFile(_licenceFilePath);
            File.Move(workingCopy, _licenceFilePath);
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public bool IsLicencePaired(string pathToLicence, string publicKey)
        {
            if (!File.Exists(pathToLicence))
                return false;

            // The IV is derived from the key, so the same user key and key string always give the
            // same bytes, and a byte comparison finds the entry without decrypting.
            byte[] licenceBytes = EncryptionManager.SymmetricEncrypt(_userEncryptionKey, publicKey);

            // Unlike ReadLicenceFromFile, this does not catch errors opening the archive, so they
            // reach the caller.
            using (IndexedArchiveReader indexedReader = IndexedArchiveReader.OpenRead(pathToLicence, false))
            {
                for (int i = 0; i < indexedReader.ContentsCount; i++)
                {
                    //This replaces the licencekey.txt file, decrypt the data stream to get the key.
                    byte[] dataBytes = indexedReader.GetContentStream(i).GetBytes();

                    bool same = true;
                    if (dataBytes.Length == licenceBytes.Length)
                    {
                        // Ends at the first differing byte, because same then becomes false.
                        for (int j = 0; j < dataBytes.Length & same; j++)
                            same = dataBytes[j] == licenceBytes[j];

                        if (same) return true;
                    }
                }
            }
            return false;
        }

        internal void ResetLicence(string newUserKey)
        {
            if (string.IsNullOrEmpty(newUserKey))
                return;

            // Deleting first leaves the new archive holding a single entry: the new prefixed key
            // under the local key string.
            FileHelper.DeleteFile(_licenceFilePath);
            newUserKey = UserKeyPrefix + newUserKey;
            _userEncryptionKey = newUserKey;
            AddLicenceEntry(EncryptionManager.GetLocalEncryptionKey());
        }
    }
}
