using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Garvelin.Common;
using Garvelin.Components.Common.IO;
using Foundation;
using static Foundation.NSDefaultsStore;

namespace PRITEDEX.Freedom.Settings
{
	/// <summary>
	/// An implementation of <see cref="NSDefaultsStore"/> which will migrate the settings from
	/// the old user defaults store to the local user defaults store and return the data only from the latter.
	/// </summary>
	public class NSMigrateToLocalAppDataStore : NSDefaultsStore
	{
		private readonly NSUserDefaultsStore _userDefaultsStore;
		private readonly NSUserDefaultsStore _localUserDefaultsStore;

		/// <summary>
		/// Values always come from the local store, even when Load fell back to the legacy
		/// settings.
		/// </summary>
		public override IDictionary<string, string> Values => _localUserDefaultsStore.Values;

		public NSMigrateToLocalAppDataStore(NSUserDefaultsStore userDefaultsStore, NSUserDefaultsStore localUserDefaultsStore)
		{
			_userDefaultsStore = userDefaultsStore;
			_localUserDefaultsStore = localUserDefaultsStore;
		}

		public override string GetStorePathRoot()
		{
			return _localUserDefaultsStore.GetStorePathRoot();
		}

		/// <summary>
		/// Load the settings from the LocalAppData root. If the settings file doesn't exist, migrate the settings from
		/// the old settings root and load the file.
		/// </summary>
		public override T Load<T>()
		{
			// Migration counts as done only once the old file is gone. If deletion keeps failing,
			// Migrate runs on every Load but returns early because the local file loads.
			if (!IsMigrated())
			{
				var (migrateSucceeded, oldUserDefaults) = Migrate<T>();

				// If migration failed, return the legacy settings (if any were loaded)
				if (!migrateSucceeded)
					return oldUserDefaults;

				// Try to delete the old settings file now that we've migrated.
				Task.Run(() => DeleteOldData());
			}

			// Runs without waiting for the background delete.
			return _localUserDefaultsStore.Load<T>();
		}

		public override void Save()
		{
			_localUserDefaultsStore.Save();
		}

		/// <summary>
		/// The settings count as migrated when the *old* settings file no longer exists and this store's
		/// settings file does exist.
		/// </summary>
		public bool IsMigrated()
		{
			// Both conditions must hold. A run that copied the data but has not yet deleted the
			// old file is not migrated.
			return !File.Exists(_userDefaultsStore.SettingsPath) && File.Exists(_localUserDefaultsStore.SettingsPath);
		}

		/// <summary>
		/// Migrate the settings from the old user defaults store into the local user defaults store.
		/// </summary>
		/// <returns>
		/// The first tuple element is false if the migration failed. The second element _may_ hold the legacy
		/// settings if they had to be loaded.
		/// </returns>
		private (bool succeeded, T? legacySettings) Migrate<T>()
			where T : NSDefaultsStore
		{
			// Check if we've migrated already, if so, skip.
			var newDefaults = _localUserDefaultsStore.Load<T>();
			// A loadable local file means a previous run already copied the data.
			if (newDefaults != null)
				return (true, null);

			var userDefaults = _userDefaultsStore.Load<T>();

			// couldn't load from the user defaults store
			if (userDefaults == null)
			{
				Logging.Instance.LogError("Failed to load old settings.");
				return (false, null);
			}

			// The finally block strips sensitive keys from the old store whether or not the copy
			// succeeds.
			try
			{
				_localUserDefaultsStore.OverrideValues(userDefaults.Values);
				// This class's Save writes only the local store.
				Save();

				Logging.Instance.LogInformation("Successfully migrated settings from ProgramData to LocalAppData.");
			}
			catch(Exception ex)
			{
				Logging.Instance.LogException("Failed to migrate settings from ProgramData to LocalAppData.", ex);
				// Returning the legacy settings lets the caller keep working from them.
				return (false, userDefaults);
			}
			finally
			{
				// Remove any sensitive data as soon as it was migrated
				_userDefaultsStore.RemoveData(SettingsEncryption.SensitiveKeys);
			}

			return (true, userDefaults);
		}

		/// <summary>
		/// Deletes the old, now unused settings file. We know this is done only after having successfully migrated the settings.
		/// </summary>
		private async Task DeleteOldData()
		{
			if (File.Exists(_userDefaultsStore.SettingsPath))
			{
				// Load does not await this, so any exception here is not seen by Load. The
				// callback logs each failed attempt.
				await FileUtilities.DeleteFileWithRetries(_userDefaultsStore.SettingsPath, 10, 500, (ex, ts) =>
				{
					Logging.Instance.LogException($"Failed to delete old settings file. Retrying in {ts.TotalMilliseconds}ms.", ex);
				});
				Logging.Instance.LogInformation("Successfully deleted old settings file.");
			}
		}
	}
}
