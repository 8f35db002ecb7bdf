/*
 * Each run gets a fresh folder, named with a GUID. Dispose deletes the whole tree at the end of
 * the collection. The store provider passes every setting through encryption and decryption
 * unchanged, so values are written as they are given.
 */
using System;
using System.IO;
using Foundation;
using PRITEDEX.Freedom.Settings;
using Xunit;

namespace Garvelin.MissionControl.Tests.Settings
{
    /// <summary>
    /// Keeps what the settings tests write in a temporary folder: the XML settings files and
    /// aircraft profiles (through SystemSettings.Current) and the key/value preferences of
    /// SettingsManager (through NSDefaultsResolver.OverrideDefaults, set before SettingsManager is
    /// first used).
    /// </summary>
    public class SettingsStoreFixture : IDisposable
    {
        /// <summary>
        /// The "N" format gives 32 hex digits without hyphens.
        /// </summary>
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "i11-settings-" + Guid.NewGuid().ToString("N"));

        public SettingsStoreFixture()
        {
            NSDefaultsResolver.OverrideDefaults = new FolderDefaults(Folder);
            SystemSettings.Current.SettingsDirectory = Path.Combine(Folder, "Settings");
            SystemSettings.Current.AircraftDirectoryPath = Path.Combine(Folder, "Aircraft");
        }

        public void Dispose()
        {
            Directory.Delete(Folder, true);
        }

        private class FolderDefaults : NSDefaults
        {
            public FolderDefaults(string folder)
            {
                // _store, inherited from NSDefaults, is given a store rooted in the test folder.
                _store = new NSUserDefaultsStore(new FolderProvider(folder));
            }
        }

        private class FolderProvider : IStoreProvider
        {
            private readonly string _folder;

            public FolderProvider(string folder)
            {
                _folder = folder;
            }

            public string GetStorePathRoot() => _folder;

            /// <summary>
            /// The setting is returned unchanged, with true; decryption below does the same.
            /// </summary>
            public (bool, NSDefaultsStore.KeyValuePair) EncryptSetting(NSDefaultsStore.KeyValuePair setting) => (true, setting);

            public (bool, NSDefaultsStore.KeyValuePair) DecryptSetting(NSDefaultsStore.KeyValuePair setting) => (true, setting);
        }
    }

    /// <summary>
    /// Tests marked [Collection("Settings store")] share one fixture instance and run one after
    /// another.
    /// </summary>
    [CollectionDefinition("Settings store")]
    public class SettingsStoreCollection : ICollectionFixture<SettingsStoreFixture>
    {
    }
}
