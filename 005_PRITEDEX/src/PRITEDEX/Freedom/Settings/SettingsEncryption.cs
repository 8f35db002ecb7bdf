/*
 * Encrypts or decrypts a settings value through DPAPIHelper, but only when its key is listed in
 * SensitiveKeys, and returns a result code along with the value. On failure the original value
 * comes back marked Failed, so callers must check the code before storing or using the value.
 */
using System;
using System.Linq;
using Garvelin.Common;

namespace PRITEDEX.Freedom.Settings
{
	public class SettingsEncryption
	{
	
		/// <summary>
		/// Keys match exactly and case-sensitively, since Contains uses the default string
		/// comparer.
		/// </summary>
		public static readonly string[] SensitiveKeys = new[]
		{
			"THUNDERCLOUD_PASSWORD",
			"oidc_access_token_key",
			"oidc_access_token_expiration_key",
			"oidc_identity_token_key",
			"oidc_refresh_token_key"
		};

		public static (EncryptionResult result, string value) EncryptIfRequired(string key, string value)
		{
			// Null or empty values are returned unchanged as NotRequired, even for sensitive keys.
			// Decryption has no such check.
			if(!SensitiveKeys.Contains(key) || string.IsNullOrEmpty(value)) return (EncryptionResult.NotRequired, value);

			var (result, encrypted) = DPAPIHelper.EncryptData(value);

			return result ? (EncryptionResult.OK, encrypted) : (EncryptionResult.Failed, value);
		}

		public static (EncryptionResult result, string value) DecryptIfRequired(string key, string value)
		{
			if(!SensitiveKeys.Contains(key)) return (EncryptionResult.NotRequired, value);

			var (result, decrypted) = DPAPIHelper.DecryptData(value);

			return result ? (EncryptionResult.OK, decrypted) : (EncryptionResult.Failed, value);
		}
	}

}
