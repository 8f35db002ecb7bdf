/*
 * Wraps an RSA key pair and AES helpers used to encrypt device and user data, plus a salted SHA-1
 * hash that turns strings into key material and codes. The lazily created Default instance holds
 * the local RSA key. Its public part, exported, encrypted under the fixed global AES key and
 * base64 encoded, serves as the local key string. Key-string methods hash the string and take 24
 * characters as the AES key and the next 16 as the IV, while the Global methods use fixed key and
 * IV strings. With checksum on, the plaintext is prefixed by its CRC32, and a mismatch on
 * decryption yields null.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using Garvelin.Common;
using Garvelin.Components.Common;
using Garvelin.Security;
using Garvelin.IO;
using System.IO;
using Garvelin.Common.Helpers;

namespace Garvelin.Security
{
    /// <summary>
    /// Encryption manager for handling device encryption and decryption.
    /// </summary>
    internal class EncryptionManager : IDisposable
    {
        /// <summary>
        /// Every encrypt, decrypt and hash here uses this encoding, so changing it would change
        /// every derived key and hash.
        /// </summary>
        internal static readonly Encoding EncryptionEncoding = Encoding.UTF8; //We are storing Unicode. A chinese system may not be able to decipher certain symbols.

        private RSACryptoServiceProvider _privateKey;
        private string _publicKey;
        /// <summary>
        /// Created on first use by Default and then reused for the whole process.
        /// </summary>
        private static EncryptionManager _default;

        ~EncryptionManager()
        {
            // Releases the RSA provider if Dispose has not already cleared it.
            if (_privateKey != null)
                Dispose();
        }

        /// <summary>
        /// Gets the default encryptor that is used.
        /// </summary>
        private static EncryptionManager Default
        {
            get
            {
                // A failed construction is logged and null is returned, and the next access tries
                // again.
                if (_default == null)
                {
                    try
                    {
                        _default = new EncryptionManager();
                    }
                    catch (Exception e)
                    {
                        Logging.Instance.LogError("Unable to find device encryptor.", e);
                    }
                }
                return _default;
            }
        }

        /// <summary>
        /// Expects a key string in the form GetPublicKey produces; anything that fails to decrypt
        /// throws InvalidOperationException.
        /// </summary>
        internal EncryptionManager([NotNull]string publicKey)
        {
            _privateKey = new RSACryptoServiceProvider();
            var blob = GlobalSymmetricDecrypt(Convert.FromBase64String(publicKey), false);

            if (blob == null || blob.Length == 0)
                throw new InvalidOperationException("Invalid Encryption Key");

            _privateKey.ImportCspBlob(blob.GetArray());
        }

        private EncryptionManager()
        {
            // A provider created without parameters generates a new key pair; nothing is loaded
            // from persistent data here.
            _privateKey = new RSACryptoServiceProvider();
        }

        internal string PublicKey
        {
            get
            {
                if (_privateKey == null)
                    return null;
                // Computed once and cached until Dispose clears it.
                return _publicKey ?? (_publicKey = GetPublicKey());
            }
        }

        private string GetPublicKey()
        {
            // false exports the public parameters only.
            byte[] keyData = _privateKey.ExportCspBlob(false);

            if (keyData == null || keyData.Length == 0)
                return null;

            byte[] encrypted = GlobalSymmetricEncrypt(keyData, false);
            Array.Clear(keyData, 0, keyData.Length);
            // GlobalSymmetricEncrypt returns an empty array on failure, which gives an empty
            // string here.
            return Convert.ToBase64String(encrypted);
        }

        [CanBeNull]
        private byte[] AsymmetricEncrypt([NotNull] string dataToEncrypt)
        {
            try
            {
                // false selects PKCS#1 v1.5 padding; with a 1024-bit key, input over 117 bytes
                // fails and null is returned.
                return _privateKey.Encrypt(EncryptionEncoding.GetBytes(dataToEncrypt), false);
            }
            catch
            {//Quiet failure.
                return null;
            }
        }

        [CanBeNull]
        public static byte[] AsymmetricEncrypt([NotNull] string dataToEncrypt, [NotNull]string encryptionKey)
        {
            try
            {
                using (RSACryptoServiceProvider encryptor = new RSACryptoServiceProvider())
                {
                    // The key string is decoded as in the public constructor; if it fails to
                    // decrypt, the resulting exception is caught and null is returned.
                    byte[] blob = GlobalSymmetricDecrypt(Convert.FromBase64String(encryptionKey), false).GetArray();
                    encryptor.ImportCspBlob(blob);
                    byte[] encryptedData = encryptor.Encrypt(EncryptionEncoding.GetBytes(dataToEncrypt), false);
                    Array.Clear(blob, 0, blob.Length);
                    return encryptedData;
                }
            }
            catch
            {//Quiet failure.
                return null;
            }
        }

        [CanBeNull]
        private string AsymmetricDecrypt([NotNull] byte[] dataToDecrypt)
        {
            try
            {
                // 128 bytes is the ciphertext size of a 1024-bit RSA key, the provider's default
                // size; other lengths are rejected without trying.
                if (dataToDecrypt.Length != 128)
                    return null;
                var decryptedBytes = _privateKey.Decrypt(dataToDecrypt, false);
                return EncryptionEncoding.GetString(decryptedBytes, 0, decryptedBytes.Length);
            }
            catch
            {//Quiet failure.
                return null;
            }
        }

        internal static byte[] LocalAssymetricEncrypt([NotNull] string dataToEncrypt)
        {
            return Default.AsymmetricEncrypt(dataToEncrypt);
        }

        internal static string LocalAssymetricDecrypt([NotNull] byte[] dataToDecrypt)
        {
            return Default.AsymmetricDecrypt(dataToDecrypt);
        }

        private void CreateNewPrivateKey(string keyPath)
        {
            // Releases the current key and cached key string before a new pair is generated.
            Dispose();
            _privateKey = new RSACryptoServiceProvider();
        }

        private void SavePrivateKey(string keyPath)
        {
            // true includes the private parameters.
            byte[] keyData = _privateKey.ExportCspBlob(true);

            if (keyData == null || keyData.Length == 0)
                throw new InvalidOperationException("Failed to generate device token.");

            // Decrypting the saved blob needs the same board/processor ID; the blob is then stored
            // under keyPath in both the file and the registry.
            byte[] encrypted = SymmetricEncrypt(keyData, DeviceHelper.GetSafeDeviceId());
            Array.Clear(keyData, 0, keyData.Length);
            DeviceHelper.SavePersistentData(keyPath, encrypted);
        }

        [NotNull]
        private static byte[] SymmetricEncrypt([NotNull] ArrayView unencryptedBytes, [NotNull] string keyBytes1, [NotNull] string keyBytes2, bool useCheckSum)
        {
            try
            {
                using (MemoryStream memoryStream = new MemoryStream())
                {
                    using (Aes encryptionService = Aes.Create())
                    {
                        using (ICryptoTransform cryptoTransform = encryptionService.CreateEncryptor(EncryptionEncoding.GetBytes(keyBytes1), EncryptionEncoding.GetBytes(keyBytes2)))
                        {
                            using (CryptoStream cryptoStream = new CryptoStream(memoryStream, cryptoTransform, CryptoStreamMode.Write))
                            {
                                if (useCheckSum)
                                {
                                    Crc32 crc = new Crc32();
                                    // The CRC32 goes in front of the plaintext, inside the
                                    // encryption; SymmetricDecrypt reads it back as the first four
                                    // bytes.
                                    cryptoStream.WriteBytes(crc.ComputeHash(unencryptedBytes));
                                }

                                cryptoStream.WriteBytes(unencryptedBytes);
                            }

                            // ToArray runs after the CryptoStream is disposed, which writes the
                            // final padded block.
                            return memoryStream.ToArray();
                        }
                    }
                }
            }
            catch
            {
                // Failures give an empty array rather than null.
                return new byte[0];
            }
        }

        /// <summary>
        /// Encrypt bytes using check sum.
        /// </summary>
        internal static byte[] LocalSymmetricEncrypt([NotNull]ArrayView data)
        {
            // Data encrypted here can only be decrypted with the same local key string.
            return SymmetricEncrypt(data, Default.PublicKey);
        }

        internal static byte[] LocalSymmetricEncrypt([NotNull] string data)
        {
            return LocalSymmetricEncrypt(EncryptionEncoding.GetBytes(data));
        }

        internal static ArrayView LocalSymmetricDecrypt([NotNull]byte[] data)
        {
            return SymmetricDecrypt(data, Default.PublicKey);
        }

        internal static string LocalSymmetricDecryptAsString([NotNull]byte[] data)
        {
            ArrayView results = LocalSymmetricDecrypt(data);
            return results == null ? null : results.GetString(EncryptionEncoding);
        }

        internal static ArrayView SymmetricDecrypt([NotNull]byte[] encryptedBytes, [NotNull] string key)
        {
            key = GlobalHash(key);

            // GlobalHash always returns 28 characters, so one doubling gives 56; characters 0–23
            // become a 24-byte AES key and 24–39 the 16-byte IV.
            while (key.Length < 32)//Make key at least 32 Bytes. Repeat sequence
                key = key + key;

            return SymmetricDecrypt(encryptedBytes, key.Substring(0, 24), key.Substring(24, 16), true);
        }

        internal static byte[] SymmetricEncrypt([NotNull] ArrayView data, [NotNull] string key)
        {
            key = GlobalHash(key);

            while (key.Length < 32)//Make key at least 32 Bytes. Repeat sequence
                key = key + key;

            return SymmetricEncrypt(data, key.Substring(0, 24), key.Substring(24, 16), true);
        }

        internal static byte[] SymmetricEncrypt([NotNull] string data, [NotNull] string key)
        {
            return SymmetricEncrypt(new ArrayView(EncryptionEncoding.GetBytes(data)), key);
        }

        private static ArrayView SymmetricDecrypt([NotNull]byte[] encryptedBytes, [NotNull]string keyBytes1, [NotNull] string keyBytes2, bool useChecksum)
        {
            try
            {
                using (MemoryStream memoryStream = new MemoryStream())
                {
                    // The ciphertext is copied into a stream that the decrypting CryptoStream
                    // reads from the start.
                    memoryStream.Write(encryptedBytes, 0, encryptedBytes.Length);
                    memoryStream.Flush();
                    memoryStream.Seek(0, SeekOrigin.Begin);

                    using (Aes encryptionService = Aes.Create())
                    {
                        using (CryptoStream cryptoStream = new CryptoStream(memoryStream, encryptionService.CreateDecryptor(EncryptionEncoding.GetBytes(keyBytes1), EncryptionEncoding.GetBytes(keyBytes2)), CryptoStreamMode.Read))
                        {
                            memoryStream.Position = 0;
                            byte[] decryptedBytes;

                            using (MemoryStream tmpStream = new MemoryStream())
                            {
                                // Padding is checked at the end of the stream; a wrong key usually
                                // fails there, is caught, and gives null.
                                cryptoStream.CopyTo(tmpStream);
                                decryptedBytes = tmpStream.ToArray();
                            }

                            ArrayView data = new ArrayView(decryptedBytes, 0, decryptedBytes.Length);

                            if (useChecksum)
                            {
                                // The first four bytes are the stored CRC32 and the data follows
                                // them; a mismatch returns null.
                                ArrayView checkSum = new ArrayView(decryptedBytes, 0, 4);
                                data = new ArrayView(data, 4);
                                Crc32 crc = new Crc32();

                                if (!checkSum.Equals(crc.ComputeHash(data)))
                                    return null;
                            }

                            return data;
                        }
                    }
                }
            }
            catch
            {//Quiet Failure.
                return null;
            }
        }

        internal static ArrayView GlobalSymmetricDecrypt([NotNull]byte[] encryptedData, bool compatibilityMode)
        {
            // compatibilityMode true turns the checksum off; the fixed strings serve directly as
            // AES key and IV.
            return SymmetricDecrypt(encryptedData, "REPLACE_WITH_24CHAR_KEY!", "REPLACE_16CHARIV", !compatibilityMode);
        }

        internal static byte[] GlobalSymmetricEncrypt([NotNull]ArrayView data, bool compatabilityMode)
        {
            return SymmetricEncrypt(data, "REPLACE_WITH_24CHAR_KEY!", "REPLACE_16CHARIV", !compatabilityMode);
        }

        internal static byte[] GlobalSymmetricEncrypt([NotNull]string data, bool compatabilityMode)
        {
            return GlobalSymmetricEncrypt(EncryptionEncoding.GetBytes(data), compatabilityMode);
        }

        public void Dispose()
        {
            _publicKey = null;
            if (_privateKey != null)
            {
                _privateKey.Clear();
                _privateKey = null;
            }
        }

        
        /// <summary>
        /// Create a local hash of a string.
        /// </summary>
        /// <param name="stringToHash">String to hash</param>
        /// <returns>Hashed value of input string.</returns>
        [NotNull]
        public static string GlobalHash([NotNull] string stringToHash)
        {
            // Hyphens are removed, so "ABC-DE" and "ABCDE" hash alike.
            stringToHash = stringToHash.Replace("-", string.Empty);

            string keyString = string.Format("{0}{1}",
                                             stringToHash,
                                             "HASH_SALT_PLACEHOLDER"); //Key String

            byte[] toHashBytes = EncryptionEncoding.GetBytes(keyString);

            using (SHA1 hasher = SHA1.Create())
            {
                byte[] hashBytes = hasher.ComputeHash(toHashBytes);

                //Clear contents
                Array.Clear(toHashBytes, 0, toHashBytes.Length);

                // A 20-byte SHA-1 digest is always 28 Base64 characters ending in one '=';
                // upper-casing follows.
                return Convert.ToBase64String(hashBytes).ToUpperInvariant();
            }
        }

        public static string GetLocalEncryptionKey()
        {
            return Default.PublicKey;
        }

        public static string GlobalSymmetricDecryptAsString([NotNull]byte[] bytes, bool compatabilityMode)
        {
            ArrayView decrypted = GlobalSymmetricDecrypt(bytes, compatabilityMode);
            return decrypted == null ? null : decrypted.GetString(EncryptionEncoding);
        }
    }
}
