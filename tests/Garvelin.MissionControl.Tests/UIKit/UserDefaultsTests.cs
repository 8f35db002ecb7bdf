/*
 * Exercises the settings store against files under a fresh temporary folder for each test. Plain
 * values round trip through UserDefaults, and NSUserDefaultsStore is driven directly with a
 * provider whose decryption fails for one key. The constructor and Dispose bracket each test: they
 * redirect the configuration folder through an environment variable and a marker file, then undo
 * both.
 */
using System;
using System.IO;
using Foundation;
using Xunit;

namespace Garvelin.MissionControl.Tests.UIKit
{
    /// <summary>
    /// The user settings file is put under a temporary folder through the code's own switch: the
    /// roaming marker beside the program sends it to the per-user folder, which Mono takes from
    /// XDG_CONFIG_HOME.
    /// </summary>
    public class UserDefaultsTests : IDisposable
    {
        /// <summary>
        /// A new GUID for each instance, and xUnit builds one instance per test, so no two tests
        /// share a settings file.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "i5-defaults-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Written empty, since only its existence in the directory of the assembly holding
        /// UserDefaults is used.
        /// </summary>
        private readonly string _marker = Path.Combine(Path.GetDirectoryName(typeof(UserDefaults).Assembly.Location), "UseRoaming.txt");
        /// <summary>
        /// Saved so Dispose can put back the previous value, null if it was never set.
        /// </summary>
        private readonly string _oldConfigHome = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");

        public UserDefaultsTests()
        {
            Directory.CreateDirectory(_folder);
            File.WriteAllText(_marker, string.Empty);
            // XDG_CONFIG_HOME is process wide, so it is set before any store in a test is created
            // and is reset only in Dispose.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", _folder);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", _oldConfigHome);
            File.Delete(_marker);
            // A recursive delete also removes any subfolders the store created under the temporary
            // root.
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void StoredSettingIsReadAgainAfterReload()
        {
            var defaults = new UserDefaults();
            // SetString and SetFloat take the value first and the key second. Synchronize writes
            // both, and a second instance reads them back; a key never set gives null, and exactly
            // one Settings.xml at any depth shows where the file went.
            defaults.SetString("EGKA", "HomeAirfield");
            defaults.SetFloat(1.5f, "MapScale");
            defaults.Synchronize();

            var reloaded = new UserDefaults();
            Assert.Equal("EGKA", reloaded.StringForKey("HomeAirfield"));
            Assert.Equal(1.5f, reloaded.FloatForKey("MapScale"));
            Assert.Null(reloaded.StringForKey("NeverStored"));
            Assert.Single(Directory.GetFiles(_folder, "Settings.xml", SearchOption.AllDirectories));
        }

        [Fact]
        public void ValueThatFailsToDecryptIsBlanked()
        {
            // Both values pass encryption unchanged; on load, decryption reports failure for Token
            // alone, so its value comes back as an empty string while Plain keeps its text.
            var store = new NSUserDefaultsStore(new RejectingProvider(_folder));
            store.Values["Token"] = "secret";
            store.Values["Plain"] = "kept";
            store.Save();

            var reloaded = new NSUserDefaultsStore(new RejectingProvider(_folder));
            reloaded.Load<NSUserDefaultsStore>();
            Assert.Equal(string.Empty, reloaded.Values["Token"]);
            Assert.Equal("kept", reloaded.Values["Plain"]);
        }

        [Fact]
        public void SettingsLoadedFromTheFileAreSavedAgainUnread()
        {
            var store = new NSUserDefaultsStore(new RejectingProvider(_folder));
            store.Values["Plain"] = "kept";
            store.Save();

            var reloaded = new NSUserDefaultsStore(new RejectingProvider(_folder));
            reloaded.Load<NSUserDefaultsStore>();
            // Saving straight after Load, without reading any value, must still write Plain back
            // so that the third store finds it.
            reloaded.Save();

            var again = new NSUserDefaultsStore(new RejectingProvider(_folder));
            again.Load<NSUserDefaultsStore>();
            Assert.Equal("kept", again.Values["Plain"]);
        }

        [Fact]
        public void SettingsFileBrieflyInUseIsReadOnceItIsFree()
        {
            var store = new NSUserDefaultsStore(new RejectingProvider(_folder));
            store.Values["Plain"] = "kept";
            store.Save();

            var reloaded = new NSUserDefaultsStore(new RejectingProvider(_folder));
            // Holds the settings file with no sharing and releases it after about 300 milliseconds
            // on another thread, so Load has to succeed once the file is free rather than fail or
            // come back empty.
            var inUse = new FileStream(reloaded.SettingsPath, FileMode.Open, FileAccess.ReadWrite, FileShare.None);
            System.Threading.Tasks.Task.Delay(300).ContinueWith(t => inUse.Dispose());
            reloaded.Load<NSUserDefaultsStore>();
            Assert.Equal("kept", reloaded.Values["Plain"]);
        }

        /// <summary>
        /// Roots the store at the given folder and hands every setting back unchanged; the bool in
        /// each returned pair is the success flag, which is false only when decrypting the Token
        /// key.
        /// </summary>
        private class RejectingProvider : IStoreProvider
        {
            private readonly string _root;

            public RejectingProvider(string root)
            {
                _root = root;
            }

            public string GetStorePathRoot() => _root;

            public (bool, NSDefaultsStore.KeyValuePair) EncryptSetting(NSDefaultsStore.KeyValuePair setting) => (true, setting);

            public (bool, NSDefaultsStore.KeyValuePair) DecryptSetting(NSDefaultsStore.KeyValuePair setting) => (setting.Key != "Token", setting);
        }
    }
}
