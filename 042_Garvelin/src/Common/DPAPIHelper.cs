/*
 * Wraps Windows DPAPI current-user protection so that strings round-trip through Base64 text. The
 * output of EncryptData is the input DecryptData expects, and each method returns (false, null)
 * instead of throwing when any step fails.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace Garvelin.Common {
    public static class DPAPIHelper {
        public static (bool, string) EncryptData(string data)
        {
            try
            {
                // A null input is protected as an empty byte array, so decrypting it later gives
                // an empty string rather than null.
                String encryptedstring = Convert.ToBase64String(ProtectedData.Protect(data == null ? Array.Empty<byte>() : System.Text.Encoding.UTF8.GetBytes(data), null, DataProtectionScope.CurrentUser));
                return (true, encryptedstring);
            }
            catch
            {
                // ignored
            }

            return (false, null);
        }

        public static (bool, string) DecryptData(string encryptedData)
        {
            try
            {
                // Text that is not Base64, or data protected under another user, lands in the
                // catch.
                byte[] data = ProtectedData.Unprotect(Convert.FromBase64String(encryptedData), null, DataProtectionScope.CurrentUser);
                string decryptedString = System.Text.Encoding.UTF8.GetString(data);
                return (true, decryptedString);
            }
            catch
            {
                // ignored
            }

            return (false, null);
        }
    }
}
