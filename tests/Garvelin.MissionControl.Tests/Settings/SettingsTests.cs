/*
 * Tests that settings classes are saved to and loaded back from the settings store shared by the
 * Settings store collection, and checks several settings helpers. The constructor reads the
 * settings folder from SystemSettings.Current so the credentials test can open the saved file.
 * Each round trip sets a value on the class's Current instance, saves it, and compares it with a
 * freshly loaded instance. Other tests cover credential encryption on disk, which options the
 * settings screen lists and in what order, feature XML parsing, culture-independent launch URLs,
 * and several static SettingsManager properties.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Garvelin.Common;
using Garvelin.Components.Common;
using Garvelin.Core;
using Garvelin.iOS.Settings;
using PRITEDEX.Freedom.Domain;
using PRITEDEX.Freedom.Settings;
using Xunit;

namespace Garvelin.MissionControl.Tests.Settings
{
    /// <summary>
    /// Tests in one collection run one after another, so they do not write the shared settings
    /// store at the same time.
    /// </summary>
    [Collection("Settings store")]
    public class SettingsTests
    {
        private readonly string _folder;

        public SettingsTests(SettingsStoreFixture store)
        {
            _folder = SystemSettings.Current.SettingsDirectory;
        }

        [Fact]
        public void EachSettingsClassIsSavedAndLoadedBack()
        {
            DesktopSettings.Current.Language = LanguageCode.DeDe;
            DesktopSettings.Current.Save();
            Assert.Equal(LanguageCode.DeDe, SettingsBase.Load<DesktopSettings>().Language);

            var distanceUnitChanged = false;
            // The handler is attached before the unit changes, and the event must have fired by
            // the time Save returns.
            UnitSettings.Current.DistanceUnitChanged += (s, e) => distanceUnitChanged = true;
            UnitSettings.Current.DistanceUnit = DistanceUnit.Kilometres;
            UnitSettings.Current.Save();
            Assert.True(distanceUnitChanged);
            Assert.Equal(DistanceUnit.Kilometres, SettingsBase.Load<UnitSettings>().DistanceUnit);

            DisplaySettings.Current.ShowRunways = OnOff.On;
            DisplaySettings.Current.Save();
            Assert.Equal(OnOff.On, SettingsBase.Load<DisplaySettings>().ShowRunways);

            DeviceSettings.Current.FlightLoggingInterval = FlightLoggingInterval.EveryTwoSeconds;
            DeviceSettings.Current.Save();
            Assert.Equal(FlightLoggingInterval.EveryTwoSeconds, SettingsBase.Load<DeviceSettings>().FlightLoggingInterval);

            SidebarSettings.Current.NotamsTab = OnOff.Off;
            SidebarSettings.Current.Save();
            Assert.Equal(OnOff.Off, SettingsBase.Load<SidebarSettings>().NotamsTab);

            NotamSettings.Current.ShowNotamRadius = NotamRadius.Radius050;
            // NotamSettings is saved through its static SaveChanges rather than through
            // Current.Save.
            NotamSettings.SaveChanges();
            Assert.Equal(NotamRadius.Radius050, SettingsBase.Load<NotamSettings>().ShowNotamRadius);

            // There is no Save call, so SetPanelSetting stores the value itself, and the look-up
            // finds Weather under the lower-case name weather.
            SidePanelSettings.Current.SetPanelSetting("Weather", true);
            Assert.True(SettingsBase.Load<SidePanelSettings>().GetPanelSetting("weather"));
        }

        [Fact]
        public void FlightPlanningCredentialsAreStoredEncryptedAndReadBack()
        {
            RocketRouteSettings.Current.Username = "pilot@example.org";
            RocketRouteSettings.Current.Password = "s3cret";
            RocketRouteSettings.Current.Save();

            // Each class is stored as its class name plus .xml in the settings folder.
            var text = File.ReadAllText(Path.Combine(_folder, "RocketRouteSettings.xml"));
            Assert.DoesNotContain("pilot@example.org", text);
            Assert.DoesNotContain("s3cret", text);

            var loaded = SettingsBase.Load<RocketRouteSettings>();
            Assert.True(loaded.IsSetup);
            Assert.Equal("pilot@example.org", loaded.Username);
            Assert.Equal("s3cret", loaded.Password);
            // Encrypting the same text twice gives different output, which is why the test checks
            // that the plain text is absent rather than comparing against a fixed cipher text.
            Assert.NotEqual(SimpleEncyption.Encrypt("s3cret"), SimpleEncyption.Encrypt("s3cret"));
        }

        [Fact]
        public void SettingsScreenListsTheOptionsOfThisDeviceInOrder()
        {
            var options = UnitSettings.Current.GetUserSettings();

            // Rate-of-climb unit is not offered on this device.
            Assert.DoesNotContain(options, o => o.Name == "UnitSettings.RateOfClimbUnit");
            var altitude = (EnumUserSetting)Assert.Single(options, o => o.Name == "UnitSettings.AltitudeUnit");
            // The altitude options are feet and metres only, in that order.
            Assert.Equal(new[] { "DistanceUnit.Feet", "DistanceUnit.Metres" }, altitude.Options.ConvertAll(o => o.Name));

            var desktop = DesktopSettings.Current.GetUserSettings();
            Assert.Contains(desktop, o => o.Name == "DesktopSettings.GroundMode");
            // GroundMode is listed, but the stored FirstName is not offered on the screen.
            Assert.DoesNotContain(desktop, o => o.Name == "DesktopSettings.FirstName");
        }

        [Fact]
        public void SettingsScreenListsTheSidebarTabsInTheirOrder()
        {
            var options = SidebarSettings.Current.GetUserSettings();

            Assert.Equal(new[] { "SidebarSettings.SearchTab", "SidebarSettings.FiltersTab", "SidebarSettings.NotamsTab" }, options.Take(3).Select(o => o.Name));
        }

        [Fact]
        public void TheJourneyLogExportTakesTheColumnsOfTheFeatureFileInTheirOrder()
        {
            // A unique temporary name keeps runs from colliding over the same file.
            var path = Path.Combine(Path.GetTempPath(), "features-" + Guid.NewGuid().ToString("N") + ".xml");
            File.WriteAllText(path, "<Features><SpecialFeatures><JourneyLogExportFormatFeature>" +
                "<ExportColumns><int>2</int><int>0</int></ExportColumns></JourneyLogExportFormatFeature></SpecialFeatures></Features>");

            var feature = Assert.IsType<JourneyLogExportFormatFeature>(Assert.Single(FeatureSettings.ParseFeaturesXMLfile(path).SpecialFeatures));
            // The file is deleted right after parsing; the asserts use only the parsed feature.
            File.Delete(path);

            // The columns keep the file's order, 2 then 0, and are not sorted.
            Assert.Equal(new[] { 2, 0 }, feature.ExportColumns);
        }

        [Fact]
        public void TheLaunchUrlWritesTheRoutesCoordinatesWithADotInAnyLanguage()
        {
            var route = new Route();
            route.Add(new Waypoint(56.5, -3.25, Distance.Zero) { Name = "Perth" });
            // Each waypoint is written with the LATITUDE, LONGITUDE and NAME tokens replaced and
            // is appended to Url.
            var feature = new LaunchUrlWithRouteFeature { Url = "app://route?", WaypointFormat = "LATITUDE,LONGITUDE,NAME" };
            var culture = Thread.CurrentThread.CurrentCulture;
            // de-DE uses a comma as the decimal separator, so a culture-dependent format would
            // write 56,5 instead of 56.5.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                Assert.Equal("app://route?56.5,-3.25,Perth", feature.BuildLaunchUrl(route, null, new Speed(100, SpeedUnit.Knots),
                    Volume.FromLitres(30), TimeSpan.Zero, i => DateTime.MinValue));
            }
            finally
            {
                // Restored in finally so that a failed assert does not leave the thread in German
                // culture for later tests.
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void AnExpiredNavigationDateIsRefused()
        {
            // An expiry date of yesterday must be kept as set and must make navigation invalid.
            SettingsManager.NavigationExpiryDate = DateTime.Today.AddDays(-1);

            Assert.Equal(DateTime.Today.AddDays(-1), SettingsManager.NavigationExpiryDate);
            Assert.False(SettingsManager.NavigationValid);
        }

        [Fact]
        public void TheUpperAirspacePlanningAltitudeIsReadBackInMetres()
        {
            // 6000 ft is stored as 1828.8 m and must read back as 6000 ft to within one decimal.
            SettingsManager.UpperAirspacePlanningAltitudeMetres = DistanceConversions.FeetToMeters(6000.0f);

            Assert.Equal(6000.0f, SettingsManager.UpperAirspacePlanningAltitude.Feet, 1);
        }

        [Fact]
        public void TheAlertMaxSpeedIsReadBackAsTheSpeedThatWasSet()
        {
            // A speed set in knots must read back as 120 kt to within one decimal.
            SettingsManager.AlertMaxSpeed = new Speed(120.0f, SpeedUnit.Knots);

            Assert.Equal(120.0f, SettingsManager.AlertMaxSpeed.Knots, 1);
        }
    }
}
