/*
 * Checks that a new SystemSettings takes its user folders from the local data folder and creates
 * each one when its path is first read.
 */
using System;
using System.IO;
using PRITEDEX.Freedom.Settings;
using Xunit;

namespace Garvelin.MissionControl.Tests.Settings
{
    public class SystemSettingsTests
    {
        [Fact]
        public void UserDirectoriesAreMadeUnderThisUsersDataFolderOnFirstUse()
        {
            // Mono takes the user's local data folder from XDG_DATA_HOME; it is read only while
            // the layout is built.
            var root = Path.Combine(Path.GetTempPath(), "i11-data-" + Guid.NewGuid().ToString("N"));
            // The variable is saved and restored right after construction, so later tests see the
            // original value. Restoring null removes the variable.
            var oldDataHome = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", root);
            var settings = new SystemSettings();
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", oldDataHome);

            var product = Path.Combine(root, "Garvelin", "Mission Control");
            // Nothing exists yet: reading the properties below is what creates the folders.
            Assert.False(Directory.Exists(root));

            Assert.Equal(Path.Combine(product, "Aircraft"), settings.AircraftDirectoryPath);
            Assert.True(Directory.Exists(Path.Combine(product, "Aircraft")));
            Assert.Equal(Path.Combine(product, "FlightLogs", "Summary.abfls"), settings.FlightLogsSummaryFile);
            Assert.True(Directory.Exists(Path.Combine(product, "FlightLogs")));
            // Reading the other paths does not create the Settings folder.
            Assert.False(Directory.Exists(Path.Combine(product, "Settings")));
            Assert.StartsWith("http://127.0.0.1/", settings.WindDataUrl);

            Directory.Delete(root, true);
        }
    }
}
