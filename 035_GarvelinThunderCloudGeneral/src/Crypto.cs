using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using System.Collections.Specialized;

namespace Garvelin.ThunderCloud.General
{
    public class Crypto
    {
        static byte[] _key = new byte[0];

        static byte[] _IV = { 0x26, 0x37, 0xCE, 0x30, 0x1C, 0x40, 0x14, 0x10 };
        static string _stringKey = "KEY_PLACEHOLDER";

        /// <summary>
        /// Six random bytes encode to exactly 8 Base64 characters with no padding.
        /// </summary>
        public static string CreateSalt()
        {
            int saltLength = 6; // ideally for Sha1 20 bytes would be best
            RNGCryptoServiceProvider random = new RNGCryptoServiceProvider();
            byte[] salt = new byte[saltLength];
            random.GetBytes(salt);
            return Convert.ToBase64String(salt);
        }

        /// <summary>
        /// The salt goes before the password, so swapping the order changes every stored hash.
        /// </summary>
        public static string GetPasswordHash(string salt, string password)
        {
            // insecure password format - 
            // but as part of the .NET Membership provider it can't be changed
            return HashPasswordForStoringInConfigFile(salt + password, "sha1");
        }

        // code copied from the .NET Membership provider
        public static string HashPasswordForStoringInConfigFile(string stringToHash, string hashAlgorithm)
        {
            // Hex digits are uppercased, so SHA1 gives a 40-character string. An unknown algorithm
            // name makes Create return null, and ComputeHash then throws.
            return System.Security.Cryptography.HashAlgorithm.Create(hashAlgorithm).ComputeHash(Encoding.UTF8.GetBytes(stringToHash))
                        .Select(b => b.ToString("x2")).Aggregate((a, b) => a + b).ToUpperInvariant();
        }

        // Hashes purely from the password but with a secret SALT
        // Ideally a Salt would be stored against the user so that a hash out of one system 
        // can not be used by another
        public static string CustomHash(string password)
        {
            string data = password + "SALT_PLACEHOLDER";

            // remove potentionally non UTF8 compliant dash character
            data = data.Replace("-", string.Empty);

            // The dash is removed after the constant is appended, so "a-b" and "ab" hash to the
            // same value.
            byte[] dataBytes = Encoding.UTF8.GetBytes(data);

            SHA1Managed sha1 = new SHA1Managed();

            // A 20-byte SHA1 digest becomes 28 Base64 characters ending in "=". Uppercasing it is
            // part of the stored format.
            string dbHash = Convert.ToBase64String(sha1.ComputeHash(dataBytes)).ToUpper();

            return dbHash;
        }

        /// <summary>
        /// Keeps only characters from the allowed set, then forces the length to 20 and splits it
        /// into groups of five.
        /// </summary>
        public static string FriendlifyCode(string code)
        {
            string result = string.Empty;

            for (int i = 0; i < code.Length - 1; i++)
            {
                if ("3456789BCDFGHJKLMNPQRTVWXY".IndexOf(code[i]) != -1)
                {
                    result += code[i].ToString();
                }
            }

            if (result.Length > 20)
            {
                result = result.Substring(0, 20);
            }

            // Pads by repeating its own start, e.g. 14 kept characters plus the first 6 makes 20.
            // Fewer than 10 kept characters make Substring throw.
            if (result.Length < 20)
            {
                result += result.Substring(0, 20 - result.Length);
            }

            // Each index includes the dashes already inserted, giving XXXXX-XXXXX-XXXXX-XXXXX (23
            // characters).
            result = result.Insert(5, "-").Insert(11, "-").Insert(17, "-");

            return result;
        }

        #region Encrypt/Decrypt Methods
        public static string Encrypt(string text)
        {
            // DES takes an 8-byte key. Eight characters give 8 bytes only while each is
            // single-byte in UTF-8.
            _key = System.Text.Encoding.UTF8.GetBytes(_stringKey.Substring(0, 8));
            DESCryptoServiceProvider des = new DESCryptoServiceProvider();
            byte[] inputByteArray = Encoding.UTF8.GetBytes(text);
            MemoryStream ms = new MemoryStream();
            CryptoStream cs = new CryptoStream(ms, des.CreateEncryptor(_key, _IV), CryptoStreamMode.Write);
            cs.Write(inputByteArray, 0, inputByteArray.Length);
            cs.FlushFinalBlock();
            // The result is URL-encoded for query strings. Decrypt does not URL-decode, so it
            // needs the plain Base64 form back.
            return HttpUtility.UrlEncode(Convert.ToBase64String(ms.ToArray()));
        }

        /// <summary>
        /// Null or empty input gives an empty string. Invalid Base64 throws FormatException, and a
        /// wrong key or bad padding throws from FlushFinalBlock.
        /// </summary>
        public static string Decrypt(string text)
        {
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


        /// <summary>
        /// Empty or undecryptable-to-empty data yields an empty collection rather than null.
        /// </summary>
        public static NameValueCollection DecodeQueryParams(string data)
        {
            string query = Decrypt(data);

            NameValueCollection queryParams = new NameValueCollection();

            if (!string.IsNullOrEmpty(query))
            {
                queryParams = HttpUtility.ParseQueryString(query);
            }

            return queryParams;
        }

        #endregion

        #region Hashing
		// Uses MD5 algorithm to create hash from a file contents
        public static string GetMD5Hash(string filename)
        {
            // A missing file returns an empty string instead of throwing.
            string hash = ""; 

            if(File.Exists(filename))
            {
                // Open file for reading  
                using (System.IO.FileStream fs = new System.IO.FileStream(filename,
                FileMode.Open, FileAccess.Read))
                {
                    using (var md5Hash = new MD5CryptoServiceProvider())
                    {
                        // Get the hash algorithm
                        byte[] result = md5Hash.ComputeHash(fs);
                        // Build the final string by converting each byte into hex_x2
                        // per RFC1321  
                        StringBuilder sb = new StringBuilder(result.Length);

                        foreach (byte b in result)
                        {
                            // Lowercase hex, 32 characters for MD5, unlike the uppercase password
                            // hash.
                            sb.AppendFormat("{0:x2}", b);
                        }

                        hash = sb.ToString();
                    }
                }
            }

            return hash;
        }

		// Uses MD5 algorithm to create hash from a provided bytearray
        public static string GetMD5Hash(byte[] filebytes)
        {
            // A null array makes ComputeHash throw.
            string hash = "";

            using (var md5Hash = new MD5CryptoServiceProvider())
            {
                // Get the hash algorithm
                byte[] result = md5Hash.ComputeHash(filebytes);
                // Build the final string by converting each byte into hex_x2
                // per RFC1321  
                StringBuilder sb = new StringBuilder(result.Length);

                foreach (byte b in result)
                {
                    sb.AppendFormat("{0:x2}", b);
                }

                hash = sb.ToString();
            }

            return hash;
        }
        #endregion
    }

}
