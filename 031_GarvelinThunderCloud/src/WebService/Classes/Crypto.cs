/*
 * Server-side string helpers: random salts, salted SHA-1 password hashes, DES encryption of text
 * to Base64 and back, and decoding an encrypted query string into name/value pairs. Decrypt
 * reverses Encrypt because both rebuild the same key and use the same IV. DecodeQueryParams chains
 * Decrypt and then ParseQueryString.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using System.Web.Security;

namespace Garvelin.ThunderCloud.WebService.Classes
{
    public static class Crypto
    {
        /// <summary>
        /// Six random bytes are 48 bits, which encode to exactly 8 Base64 characters with no
        /// padding.
        /// </summary>
        public static string CreateSalt()
        {
            var size = 6;
            var rng = new RNGCryptoServiceProvider();
            var buff = new byte[size];

            rng.GetBytes(buff);

            return Convert.ToBase64String(buff);
        }

        /// <summary>
        /// The salt is prepended before hashing, so the same salt and password always give the same
        /// hex digest, and the salt must be stored to check a password later.
        /// </summary>
        public static string GetPasswordHash(string salt, string password)
        {
            return FormsAuthentication.HashPasswordForStoringInConfigFile(salt + password, "sha1");
        }

        // DES key
        private static byte[] _key = new byte[0];
        private static byte[] _IV = { 38, 55, 206, 48, 28, 64, 20, 16 };
        private static string _stringKey = "DES_KEY_PLACEHOLDER";

        public static string Encrypt(string text)
        {
            try
            {
                // The key comes from the first 8 characters of _stringKey, which must be at least
                // 8 characters long and encode to 8 UTF-8 bytes for DES to accept it.
                _key = Encoding.UTF8.GetBytes(_stringKey.Substring(0, 8));
                DESCryptoServiceProvider des = new DESCryptoServiceProvider();
                byte[] inputByteArray = Encoding.UTF8.GetBytes(text);
                MemoryStream ms = new MemoryStream();
                CryptoStream cs = new CryptoStream(ms, des.CreateEncryptor(_key, _IV), CryptoStreamMode.Write);
                cs.Write(inputByteArray, 0, inputByteArray.Length);
                cs.FlushFinalBlock();
                return Convert.ToBase64String(ms.ToArray());
            }
            catch (Exception) { }
            return string.Empty;
        }

        public static string Decrypt(string text)
        {
            try
            {
                // Null or empty input returns an empty string without attempting decryption.
                if (!string.IsNullOrEmpty(text))
                {
                    _key = Encoding.UTF8.GetBytes(_stringKey.Substring(0, 8));
                    DESCryptoServiceProvider des = new DESCryptoServiceProvider();
                    byte[] inputByteArray = Convert.FromBase64String(text);
                    MemoryStream ms = new MemoryStream();
                    CryptoStream cs = new CryptoStream(ms, des.CreateDecryptor(_key, _IV), CryptoStreamMode.Write);
                    cs.Write(inputByteArray, 0, inputByteArray.Length);
                    cs.FlushFinalBlock();
                    return Encoding.UTF8.GetString(ms.ToArray());
                }

                return string.Empty;
            }
            catch (Exception) { }
            return string.Empty;
        }

        /// <summary>
        /// Returns an empty collection when decryption yields nothing. For example, a plaintext of
        /// a=1&amp;b=2 gives a=1 and b=2, with values URL-decoded by ParseQueryString.
        /// </summary>
        public static NameValueCollection DecodeQueryParams(string key)
        {
            string queryParams = Decrypt(key);
            NameValueCollection result = new NameValueCollection();
            if (!string.IsNullOrEmpty(queryParams))
            {
                // get query strings
                result = HttpUtility.ParseQueryString(queryParams);
            }

            return result;
        }
    }

}
