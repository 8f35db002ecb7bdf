/*
 * Supplies the local application data folder as the settings store root and wraps
 * SettingsEncryption to encrypt or decrypt single key-value settings, logging any failures.
 */
using Garvelin.Common;
using static Foundation.NSDefaultsStore;
using Foundation;
using System;
using System.IO;

namespace PRITEDEX.Freedom.Settings
{
	public class LocalAppDataStoreProvider : IStoreProvider
	{

		/// <summary>
		///	- predefined LocalApplicationData Folder path : 'C:\Users\%UserName%\AppData\Local\'
		/// </summary>
		/// <returns>predefined LocalApplicationData Folder path : 'C:\Users\%UserName%\AppData\Local\'</returns>
		public string GetStorePathRoot()
		{
			var root = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);

			// The folder is created if absent, so callers can write beneath the returned path.
			if (!Directory.Exists(root))
			{
				Directory.CreateDirectory(root);
			}

			return root;
		}

		public (bool, KeyValuePair) EncryptSetting(KeyValuePair setting)
		{
			var (result, encryptedValue) = SettingsEncryption.EncryptIfRequired(setting.Key, setting.Value);
			// Any result other than Failed counts as success; on failure the pair is still
			// returned with whatever value SettingsEncryption gave, so callers must check the
			// flag.
			var wasSuccessful = result != EncryptionResult.Failed;

			if (!wasSuccessful)
			{
				Logging.Instance.LogError("Failed to encrypt value for key " + setting.Key);
			}

			return (wasSuccessful, new KeyValuePair(setting.Key, encryptedValue));
		}

		public (bool, KeyValuePair) DecryptSetting(KeyValuePair setting)
		{
			var (result, decryptedValue) = SettingsEncryption.DecryptIfRequired(setting.Key, setting.Value);
			// Decryption uses the same success rule and also returns the pair on failure.
			var wasSuccessful = result != EncryptionResult.Failed;

			if (!wasSuccessful)
			{
				Logging.Instance.LogError("Failed to decrypt value for key " + setting.Key);
			}

			return (wasSuccessful, new KeyValuePair(setting.Key, decryptedValue));
		}
	}
}
