using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Garvelin.ThunderCloud
{
	public static class CryptoHelper
	{
		#region Public Functions
		/// <summary>
		/// Encrypt a string using a simple DES algorithm and a home-grown key.
		/// </summary>
		/// <param name="text">String to encrypt</param>
		/// <returns>An encrypted Base64 string</returns>
		public static string Encrypt(string text)
		{
			return Encrypt(text, _stringKey);
		}

		/// <summary>
		/// Encrypt a string using a simple DES algorithm and the first 8 characters of the given key.
		/// </summary>
		/// <param name="text">String to encrypt</param>
		/// <param name="key">Key of at least 8 characters</param>
		/// <returns>An encrypted Base64 string</returns>
		public static string Encrypt(string text, string key)
		{
			try
			{
				// Only the first 8 characters of the key are used, so keys with the same
				// 8-character prefix encrypt alike. DES needs exactly 8 key bytes, so a shorter
				// key, or one whose first 8 characters take more than 8 bytes in UTF-8, throws and
				// the method returns an empty string.
				var keyBytes = Encoding.UTF8.GetBytes(key.Substring(0, 8));
				
				// Create a new service provider
				var des = DES.Create();
				
				// Convert the data to a byte array
				var textBytes = Encoding.UTF8.GetBytes(text);

				// Create an encryptor
				var ms = new MemoryStream();
				var encStream = new CryptoStream(ms, des.CreateEncryptor(keyBytes, _IV), CryptoStreamMode.Write);
				encStream.Write(textBytes, 0, textBytes.Length);
				// FlushFinalBlock writes the padded last block; without it the final partial block
				// is missing from the output.
				encStream.FlushFinalBlock();

				// Convert the encrypted stream to a printable string
				return Convert.ToBase64String(ms.ToArray());
			}
			catch (Exception)
			{
			}
			// Any failure, including a null text or key, gives an empty string instead of an
			// exception.
			return string.Empty;
		}

		/// <summary>
		/// Decrypt a previously encrypted string
		/// </summary>
		/// <param name="text">The encrypted string</param>
		/// <returns>A decrypted string</returns>
		public static string Decrypt(string text)
		{
			try
			{
				if (!string.IsNullOrEmpty(text))
				{
					// Decrypt always uses the built-in key, so it only reverses Encrypt(text), not
					// Encrypt(text, key) called with another key.
					_key = Encoding.UTF8.GetBytes(_stringKey.Substring(0, 8));
				
					// Create a new service provider
					var des = DES.Create();
				
					// Convert the data from a string to a byte array
					byte[] textBytes = Convert.FromBase64String(text);

					// Create a decryptor
					var ms = new MemoryStream();
					var encStream = new CryptoStream(ms, des.CreateDecryptor(_key, _IV), CryptoStreamMode.Write);
					encStream.Write(textBytes, 0, textBytes.Length);
					encStream.FlushFinalBlock();

					// Convert the decrypted stream to a string
					return Encoding.UTF8.GetString(ms.ToArray());
				}
				// Null or empty input gives an empty string, as do bad Base64 and bad padding
				// through the catch below.
				return string.Empty;
			}
			catch (Exception)
			{
			}
			return string.Empty;
		}
		#endregion

		#region Private/Protected Data Members
		private static byte[] _key = new byte[] { };
		/// <summary>
		/// Encrypt and Decrypt share this IV, so changing it makes previously stored values
		/// undecryptable.
		/// </summary>
		private static byte[] _IV = { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
	    private static string _stringKey = "REPLACE_ME";
		#endregion
	}
}
