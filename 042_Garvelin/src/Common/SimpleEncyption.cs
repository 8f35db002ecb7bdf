using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Garvelin.Common
{
    /// <summary>
    /// Keeps stored passwords and user names out of plain sight in the settings files: AES with a
    /// key derived from a fixed phrase, a fresh IV per value written before the cipher text, the
    /// whole as Base64. It hides values from a casual reader of the file; it is not protection
    /// against someone who has this program. Null and empty strings pass through unchanged.
    /// </summary>
    public static class SimpleEncyption
    {
        private const string Phrase = "Garvelin settings";
        private static readonly byte[] Salt = Encoding.UTF8.GetBytes("Garvelin.Common.SimpleEncyption");
        private const int Iterations = 1000;
        private const int IvLength = 16;

        public static string Encrypt(string text)
        {
            if (string.IsNullOrEmpty(text))
                return text;

            using (var aes = CreateAes())
            {
                aes.GenerateIV();
                using (var output = new MemoryStream())
                {
                    output.Write(aes.IV, 0, aes.IV.Length);
                    using (var crypto = new CryptoStream(output, aes.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        var bytes = Encoding.UTF8.GetBytes(text);
                        crypto.Write(bytes, 0, bytes.Length);
                    }
                    return Convert.ToBase64String(output.ToArray());
                }
            }
        }

        /// <summary>
        /// Reverses Encrypt. A value that Encrypt did not produce gives an exception.
        /// </summary>
        public static string Decrypt(string text)
        {
            if (string.IsNullOrEmpty(text))
                return text;

            var data = Convert.FromBase64String(text);
            using (var aes = CreateAes())
            {
                var iv = new byte[IvLength];
                Array.Copy(data, iv, IvLength);
                aes.IV = iv;
                using (var input = new MemoryStream(data, IvLength, data.Length - IvLength))
                using (var crypto = new CryptoStream(input, aes.CreateDecryptor(), CryptoStreamMode.Read))
                using (var reader = new StreamReader(crypto, Encoding.UTF8))
                {
                    return reader.ReadToEnd();
                }
            }
        }

        private static Aes CreateAes()
        {
            var aes = Aes.Create();
            using (var keyBytes = new Rfc2898DeriveBytes(Phrase, Salt, Iterations))
            {
                aes.Key = keyBytes.GetBytes(32);
            }
            return aes;
        }
    }
}
