/*
 * Computes the MD5 hash of a file's whole contents by streaming it, and returns it as 32 lowercase
 * hex characters.
 */
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Garvelin.IO.Validation
{
    public static class ValidationHelper
    {
        public static string Md5(string path)
        {
            using (var file = new FileStream(path, FileMode.Open, FileAccess.Read))
            using (var md5 = new MD5CryptoServiceProvider())
            {
                byte[] hash = md5.ComputeHash(file);
                var hex = new StringBuilder();
                for (int i = 0; i < hash.Length; i++)
                {
                    // The x2 format pads each byte to two digits; for example, 10 becomes 0a.
                    hex.Append(hash[i].ToString("x2"));
                }
                return hex.ToString();
            }
        }
    }
}
