using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Garvelin.Common;
using Garvelin.Components.Common;
using Garvelin.Components.Secrets;
using Garvelin.Components.ThunderCloud.Client;
using Garvelin.Core;
using Garvelin.iOS.UI;
using Garvelin.KML;
using Garvelin.MissionControl.Tests.DataAccess;
using Garvelin.MissionControl.Tests.DesktopUI;
using Garvelin.MissionControl.Tests.Weather;
using Garvelin.RoutePlan;
using Garvelin.RoutePlan.Search;
using Garvelin.Windows.UI.Airfields;
using Garvelin.Weather;
using Garvelin.Weather.Grib2;
using OBBETIX.Standard.RESTServices;
using PRITEDEX.Freedom.Desktop.UI;
using PRITEDEX.Freedom.Desktop.UI.UserControls;
using PRITEDEX.Freedom.Domain;
using PRITEDEX.Freedom.Service;
using PRITEDEX.Freedom.Settings;
using Renmeza.ServiceInterface;
using Xunit;
using Engine = Garvelin.Desktop.MapEngine.NewEngine.MapEngine;

namespace Garvelin.MissionControl.Tests.ThunderCloud
{
    /// <summary>
    /// The jobs on outside data and the microservices found through discovery, through the
    /// program's own classes, against the web service stand-in signed in as pilot1, with the files
    /// a user would put in its data folder.
    /// </summary>
    [Collection(DataStoreCollection.Name)]
    public class OutsideDataTests : IClassFixture<OutsideDataTests.SignedIn>
    {
        private readonly WebServiceHost _host;

        public OutsideDataTests(SignedIn signedIn)
        {
            _host = signedIn.Host;
        }

        /// <summary>
        /// The stand-in (with https) and the program's services signed in to it, as after the start.
        /// </summary>
        public sealed class SignedIn : IDisposable
        {
            /// <summary>
            /// The overlay test fetches its network link through HttpsUrl, so the host has to serve
            /// https.
            /// </summary>
            public readonly WebServiceHost Host = new WebServiceHost(https: true);
            private readonly string _serverUrl;

            public SignedIn()
            {
                ClientContext.Ensure();
                // The server URL is kept so that Dispose can put it back after every test of the
                // class.
                _serverUrl = ClientContext.ServerUrl;
                ClientContext.ServerUrl = Host.Url;
                ClientContext.StoreAccessToken(Host.AccessToken("pilot1"));
            }

            public void Dispose()
            {
                ClientContext.ServerUrl = _serverUrl;
                // This stores a fixed token rather than the one held before the fixture started.
                ClientContext.StoreAccessToken("token-1");
                Host.Dispose();
            }
        }

        private void Put(string path, string text)
        {
            Put(path, System.Text.Encoding.UTF8.GetBytes(text));
        }

        private void Put(string path, byte[] bytes)
        {
            // Paths are relative to the host's Data folder, e.g. "Weather/metar/EGKB.TXT". Nested
            // folders are created first.
            path = Path.Combine(_host.Folder, "Data", path);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, bytes);
        }

        /// <summary>
        /// Polls every 100 ms up to the limit, then asserts the condition once more. A condition
        /// with side effects, like Prepare below, therefore runs one extra time.
        /// </summary>
        private static void WaitFor(Func<bool> condition, int seconds = 20)
        {
            var clock = Stopwatch.StartNew();
            while (!condition() && clock.Elapsed.TotalSeconds < seconds)
                Thread.Sleep(100);
            Assert.True(condition());
        }

        private static ISecretsService PreparedSecrets()
        {
            var secrets = UIContext.Actx.GetService<ISecretsService>();
            // Prepare is called again on each poll until IsPrepared is set, for up to 20 s.
            WaitFor(() =>
            {
                secrets.Prepare();
                return secrets.IsPrepared;
            });
            return secrets;
        }

        /// <summary>A PNG of noise in one colour's shades (more than the 1000 bytes the radar asks of an image).</summary>
        private static byte[] Png(Color colour)
        {
            // A fixed seed gives the same image on every run. Each channel is scaled by 200–255
            // over 255, e.g. red 255 becomes 200–255 while a 0 channel stays 0, so the hue stays
            // pure while the noise keeps the PNG large.
            var random = new Random(1);
            using (var bitmap = new Bitmap(64, 64))
            {
                for (int x = 0; x < 64; x++)
                    for (int y = 0; y < 64; y++)
                        bitmap.SetPixel(x, y, Color.FromArgb(colour.R * (200 + random.Next(56)) / 255, colour.G * (200 + random.Next(56)) / 255, colour.B * (200 + random.Next(56)) / 255));
                var stream = new MemoryStream();
                bitmap.Save(stream, ImageFormat.Png);
                return stream.ToArray();
            }
        }

        [Fact]
        public void SecretsAreTheKeysOfTheStandInsConfiguration()
        {
            Assert.Equal("your-what3words-key", PreparedSecrets().GetSecret(SecretsNames.W3W));
        }

        [Fact]
        public void AssetsOfTheOrganisationsOperationAreListedAndARenameIsThereOnTheNextLoad()
        {
            // the organisation and operation of the user validation, stored as the start stores them
            var settings = UIContext.Actx.GetService<ITalnotixSettingsManager>();
            // off this thread, as the start calls it: a wait with a timeout never runs the task on this thread
            var validation = Task.Run(() => UIContext.Actx.GetService<IThunderCloudService>().GetUserSubscriptions());
            // A limit of 60 s on the sign-in round trip.
            Assert.True(validation.Wait(60000));
            // This stores OrganisationId and OperationUid, which the asset file below takes up.
            Program.StoreValidatedUser(validation.Result, settings);
            Put("Assets.json", $"[{{\"id\":\"6f1c1a7e-0000-4000-8000-000000000001\",\"organisationId\":\"{settings.OrganisationId}\",\"name\":\"heli-1\",\"displayName\":\"Helicopter 1\",\"operations\":[\"{settings.OperationUid}\"]}}," +
                $"{{\"id\":\"6f1c1a7e-0000-4000-8000-000000000002\",\"organisationId\":\"{settings.OrganisationId}\",\"name\":\"van-2\",\"displayName\":\"Van 2\",\"operations\":[]}}]");
            Func<OperationAssetsModel> loaded = () =>
            {
                // A new model on each call, so the check after the rename reads the assets again
                // rather than a model that has already been updated.
                var model = new OperationAssetsModel(settings, UIContext.Actx.GetService<ITalnotixAssetManager>(), Logging.Instance);
                model.RefreshAssets();
                // The refresh runs in the background. Wait until it has ended and returned
                // something.
                WaitFor(() => !model.IsRefreshingAssets && model.Assets.Any());
                return model;
            };

            var assets = loaded();
            var heli = assets.Assets.Single();
            Assert.Equal("Helicopter 1", heli.DisplayName);
            assets.UpdateAssetAlias(heli, "Rescue 1");

            WaitFor(() => loaded().Assets.Single().DisplayName == "Rescue 1");
        }

        [Fact]
        public void AirfieldsMetarAndTafAreTheReportsOfTheDataFolderAndNoneIsShownWithoutAReport()
        {
            var weatherCache = SystemSettings.Current.AirfieldWeatherDirectory;
            // The cache is moved into the host folder so that entries from elsewhere cannot
            // answer. It is restored in the finally.
            SystemSettings.Current.AirfieldWeatherDirectory = Path.Combine(_host.Folder, "WeatherCache");
            try
            {
                // The first line of each report is a UTC time stamp in "yyyy/MM/dd HH:mm".
                var time = DateTime.UtcNow.ToString("yyyy/MM/dd HH:mm", CultureInfo.InvariantCulture);
                Put("Weather/taf/EGKB.TXT", time + "\nTAF EGKB 131100Z 1312/1412 24010KT 9999 SCT030\n");
                Put("Weather/metar/EGKB.TXT", time + "\nEGKB 131150Z 24010KT 9999 FEW030 12/06 Q1016\n");
                var metar = new TaskCompletionSource<string>();

                WeatherDataManager.GetMetarAsync("EGKB", m => metar.SetResult(m));

                // The callback gets the whole file text, time stamp and trailing newline included.
                Assert.Equal(time + "\nEGKB 131150Z 24010KT 9999 FEW030 12/06 Q1016\n", metar.Task.Result);
                // the airfield window's weather box: the report, and none for a station without one
                var box = new AirfieldWeatherControl { Metar = metar.Task.Result };
                // The box shows the report line alone, without the time stamp and newline.
                Assert.Equal("EGKB 131150Z 24010KT 9999 FEW030 12/06 Q1016", box.Controls["_lblMetar"].Text);
                // asked again, from the cache's entry of the first answer
                for (int ask = 0; ask < 2; ask++)
                {
                    var none = new TaskCompletionSource<string>();
                    WeatherDataManager.GetMetarAsync("EGVN", m => none.SetResult(m));
                    box.Metar = none.Task.Result;
                    // A station without a report gives the same text on the first ask and from the
                    // cache.
                    Assert.Equal("No METAR available", box.Controls["_lblMetar"].Text);
                }
                Assert.Equal(time + "\nTAF EGKB 131100Z 1312/1412 24010KT 9999 SCT030\n", WeatherDataManager.GetTaf("EGKB"));
                // an airfield with no report: no current report, kept as such
                Assert.Equal("", WeatherDataManager.GetTaf("EGLL"));
            }
            finally
            {
                SystemSettings.Current.AirfieldWeatherDirectory = weatherCache;
            }
        }

        [Fact]
        public void RainRadarDrawsTheImageOfEachHourOverTheBoundingBox()
        {
            // The box spans 54…53°N and 6…4°W. Its middle, 53.5°N 5°W, is where the engine is
            // centred below.
            Put("RainRadar/boundingbox.json", "{\"topLeft\":{\"Latitude\":54.0,\"Longitude\":-6.0},\"bottomRight\":{\"Latitude\":53.0,\"Longitude\":-4.0}}");
            // Five hourly images, from 2 hours before to 2 hours after now (UTC, named
            // yyyyMMddHH), so the hour the radar picks exists even near a change of hour.
            for (int hour = -2; hour <= 2; hour++)
                Put("RainRadar/" + DateTime.UtcNow.AddHours(hour).ToString("yyyyMMddHH", CultureInfo.InvariantCulture) + ".png", Png(Color.Red));
            // Static settings shared with other tests. Both are restored in the finally.
            var (weather, rainRadar) = (SettingsManager.ShowWeatherOnMap, SettingsManager.ShowRainradarOnMap);
            SettingsManager.ShowWeatherOnMap = SettingsManager.ShowRainradarOnMap = true;
            try
            {
                var radar = new RainRadarMapExtension();
                // The first argument runs each action it is given at once, on the calling thread.
                var engine = new Engine(a => a(), () => { }) { EnableRendering = true, ScreenSize = new Size(500, 500), Scale = 1f / (1 << 8) };
                engine.CentreOnLocation(new Location(53.5, -5.0, 0));
                engine.AddMapExtension(radar);
                engine.Setup(new Garvelin.RoutePlan.Aircraft());

                // the frame shown is the next second's
                WaitFor(() => radar.Active && radar.CurrentImage != null);

                Assert.Equal(54.0, radar.TopLeftBounds.Latitude);
                Assert.Equal(-4.0, radar.BottomRightBounds.Longitude);
                using (var bitmap = new Bitmap(500, 500))
                {
                    using (var graphics = Graphics.FromImage(bitmap))
                        engine.Paint(graphics);
                    // red at 60% over the light blue map
                    var centre = bitmap.GetPixel(250, 250);
                    // Loose bounds allow for the noise in the image (red 200–255) and for blending
                    // with the map under it.
                    Assert.True(centre.R > 150 && centre.G < 150 && centre.B < 200, centre.ToString());
                }
            }
            finally
            {
                (SettingsManager.ShowWeatherOnMap, SettingsManager.ShowRainradarOnMap) = (weather, rainRadar);
            }
        }

        [Fact]
        public async Task WindIsTheForecastHoursGrib2OnTheLevelAskedFor()
        {
            var url = SystemSettings.Current.GfsForecastsUrl;
            // The downloader's GFS filter address is pointed at the host and restored in the
            // finally.
            SystemSettings.Current.GfsForecastsUrl = _host.Url + "cgi-bin/filter_gfs_1p00.pl";
            try
            {
                // the file of the forecast hour the downloader asks for (the next after now, in steps of 3), and the one after
                var grib = new[]
                {
                    Grib2DecodingTests.Message(2, 2, (row, col) => 100 + row, 1, 70000), Grib2DecodingTests.Message(2, 3, (row, col) => 100 + col % 50, 1, 70000),
                    Grib2DecodingTests.Message(2, 2, Grib2DecodingTests.UTenths, 2), Grib2DecodingTests.Message(2, 3, Grib2DecodingTests.VTenths, 1),
                }.SelectMany(m => m).ToArray();
                // The next multiple of 3 after the current UTC hour: at 10 h, 10 / 3 = 3, (3 + 1)
                // × 3 = 12. At 9 h it is also 12, and at 22 or 23 h it is 24.
                var hour = (DateTime.UtcNow.Hour / 3 + 1) * 3;
                Put($"Gfs/gfs.t00z.pgrb2.1p00.f{hour:000}", grib);
                // The following file too, in case the clock passes a multiple of 3 before the
                // downloader asks.
                Put($"Gfs/gfs.t00z.pgrb2.1p00.f{hour + 3:000}", grib);
                var downloader = new NcepGfsForecastsDownloader();
                downloader.AddMillibarLevel(850);
                downloader.AddParams("UGRD", "VGRD");

                var path = await downloader.Download(Directory.CreateDirectory(Path.Combine(_host.Folder, "Downloads")).FullName, false);

                var entries = Grib2Reader.Decode(path);
                // One entry for each parameter asked for, UGRD and VGRD.
                Assert.Equal(2, entries.Count);
                // On the 1° grid that runs south from 90°N and east from 0°, 51°N 1°W is row 90 −
                // 51 = 39 and column 360 − 1 = 359.
                Assert.Equal(Grib2DecodingTests.UTenths(39, 359) / 10f, entries[0].GetValueF(51, -1), 3);
                Assert.Equal(Grib2DecodingTests.VTenths(39, 359) / 10f, entries[1].GetValueF(51, -1), 3);
            }
            finally
            {
                SystemSettings.Current.GfsForecastsUrl = url;
            }
        }

        [Fact]
        public void BriefingLegsTakeTheForecastWindWithUseWindForecastTickedAndTheOfflineWindUnticked()
        {
            var (url, scope, direction, speed) = (SystemSettings.Current.GfsForecastsUrl, SettingsManager.WindScope, SettingsManager.WindDirectionOffline, SettingsManager.WindSpeedOffline);
            SystemSettings.Current.GfsForecastsUrl = _host.Url + "cgi-bin/filter_gfs_1p00.pl";
            // A manual offline wind of 090° at 5 kt differs from the forecast's 270° at 10 m/s, so
            // each assert shows which source the leg took.
            SettingsManager.WindScope = WindScope.Manual;
            SettingsManager.WindDirectionOffline = new Bearing(90);
            SettingsManager.WindSpeedOffline = new Speed(5, SpeedUnit.Knots);
            try
            {
                // 10 m/s from the west on 1000 mb, the level of a route on the ground
                var grib = Grib2DecodingTests.Message(2, 2, (row, col) => 100 + col % 2, 1, 100000).Concat(Grib2DecodingTests.Message(2, 3, (row, col) => col % 2, 1, 100000)).ToArray();
                var hour = (DateTime.UtcNow.Hour / 3 + 1) * 3;
                Put($"Gfs/gfs.t00z.pgrb2.1p00.f{hour:000}", grib);
                Put($"Gfs/gfs.t00z.pgrb2.1p00.f{hour + 3:000}", grib);
                var route = new Route();
                // Both waypoints are at 51.5°N, half a degree apart, giving a single leg
                // (LegData.Single).
                route.Add(new Waypoint(51.5, -1.5, Distance.Zero));
                route.Add(new Waypoint(51.5, -1.0, Distance.Zero));
                var aircraft = new Garvelin.RoutePlan.Aircraft { CruiseSpeed = new Speed(100, SpeedUnit.Knots), HourlyFuel = Volume.FromLitres(30), StartupTaxiTakeoffFuel = Volume.Zero };
                // off the thread of the forms, as the briefing button does, so that the download's await can go on
                // (a wait with a timeout never runs the task on this thread)
                WindVelocity LegWind()
                {
                    var briefing = Task.Run(() => RouteBriefingData.Generate(route, aircraft, WindService.Instance, null, Distance.FromMeters(3000), null, null, true));
                    Assert.True(briefing.Wait(60000));
                    return briefing.Result.LegData.Single().WindVelocity;
                }

                using (var form = new Form())
                {
                    // the route panel as the map's sidebar has it
                    var panel = new RouteSidebarPanel(new Map()) { OutlookPanel = new OutlookPanel() };
                    form.Controls.Add(panel);
                    form.Show();
                    // Single() also checks that the panel's tool strips hold exactly one check
                    // box, the forecast switch.
                    var box = ModalDialogs.AllControls(panel).OfType<ToolStrip>().SelectMany(t => t.Items.OfType<ToolStripControlHost>()).Select(h => h.Control).OfType<CheckBox>().Single();
                    // OnClick is protected, so it is called by reflection. On a CheckBox it
                    // toggles the check as a mouse click would.
                    var click = typeof(Control).GetMethod("OnClick", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);

                    click.Invoke(box, new object[] { EventArgs.Empty });
                    var forecast = LegWind();
                    Assert.Equal(270, forecast.Direction.Degrees, 0);
                    Assert.Equal(10, forecast.Speed.MetresPerSecond, 0);

                    click.Invoke(box, new object[] { EventArgs.Empty });
                    var offline = LegWind();
                    Assert.Equal(90, offline.Direction.Degrees, 1);
                    Assert.Equal(5, offline.Speed.Knots, 1);
                }
            }
            finally
            {
                SystemSettings.Current.GfsForecastsUrl = url;
                (SettingsManager.WindScope, SettingsManager.WindDirectionOffline, SettingsManager.WindSpeedOffline) = (scope, direction, speed);
            }
        }

        [Fact]
        public void OnlineMapIsTheTileServersTilesOfTheDataFolder()
        {
            var application = ApplicationSettings.Current;
            var (use, name, url, tiles) = (application.UseOnlineMaps, application.OnlineMapSourceName, application.OnlineMapSourceUrl, SystemSettings.Current.StreamedTilesDirectory);
            application.UseOnlineMaps = OnOff.On;
            application.OnlineMapSourceUrl = _host.Url + "Tiles/{1}/{2}/{3}.png";
            SystemSettings.Current.StreamedTilesDirectory = Path.Combine(_host.Folder, "StreamedTiles");
            try
            {
                // a small view: the paint downloads its missing tiles in parallel and waits 60 s at most,
                // which a few cores under Mono need for the 36 tiles of a 500-pixel view
                var engine = new Engine(a => a(), () => { }) { EnableRendering = true, ScreenSize = new Size(100, 100), Scale = 1f / (1 << 8) };
                engine.CentreOnLocation(new Location(53.5, -5.0, 0));
                // the slippy-map tile under the centre
                int zoom = engine.OsmZoomLevel, x = (int)((-5.0 + 180) / 360 * (1 << zoom));
                var latitude = 53.5 * Math.PI / 180;
                // y = (1 − ln(tan φ + sec φ) / π) / 2 × 2^zoom. At 53.5° and zoom 8: ln(1.351 +
                // 1.681) = 1.109, then (1 − 0.353) / 2 × 256 = 82.8, so tile 82.
                var y = (int)((1 - Math.Log(Math.Tan(latitude) + 1 / Math.Cos(latitude)) / Math.PI) / 2 * (1 << zoom));
                Put($"Tiles/{zoom}/{x}/{y}.png", Png(Color.Lime));

                using (var bitmap = new Bitmap(100, 100))
                {
                    using (var graphics = Graphics.FromImage(bitmap))
                        engine.Paint(graphics);
                    var centre = bitmap.GetPixel(50, 50);
                    // The green channel of lime ranges over 200–255 after the noise. Red and blue
                    // stay 0 except where blended.
                    Assert.True(centre.G > 180 && centre.R < 60 && centre.B < 60, centre.ToString());
                }
            }
            finally
            {
                (application.UseOnlineMaps, application.OnlineMapSourceName, application.OnlineMapSourceUrl, SystemSettings.Current.StreamedTilesDirectory) = (use, name, url, tiles);
            }
        }

        [Fact]
        public void What3WordsAddressIsFoundWithTheKeyOfTheSecrets()
        {
            var url = SystemSettings.Current.What3WordsUrl;
            SystemSettings.Current.What3WordsUrl = _host.Url + "what3words/v3/";
            try
            {
                // One line per address: words, latitude, longitude.
                Put("What3Words.csv", "filled.count.soap,51.520847,-0.195521\n");
                // The searcher takes its key from the secrets, so they must be prepared first.
                PreparedSecrets();
                var searcher = new What3WordsSearcher();

                // The "///" prefix is accepted in front of the three words.
                var found = searcher.Search("///filled.count.soap", new Location(51.5, 0, 0), Distance.FromMeters(1000)).Single();

                Assert.Equal(51.520847, found.Location.Latitude, 6);
                Assert.Equal(-0.195521, found.Location.Longitude, 6);
                // Words without the prefix and absent from the file give no result.
                Assert.Empty(searcher.Search("index.home.raft", new Location(51.5, 0, 0), Distance.FromMeters(1000)));
            }
            finally
            {
                SystemSettings.Current.What3WordsUrl = url;
            }
        }

        [Fact]
        public void OverlayIsLoadedOnceTheSecretsAreInAndItsNetworkLinkIsFetchedOverHttpsAndSearchedPastAnUnreadableOne()
        {
            Put("Kml/landing.kml", "<?xml version=\"1.0\" encoding=\"UTF-8\"?><kml xmlns=\"http://www.opengis.net/kml/2.2\"><Document><name>Pads</name>" +
                "<Placemark><name>Landing pad Alpha</name><Point><coordinates>-1.25,51.5,0</coordinates></Point></Placemark></Document></kml>");
            var overlay = Path.Combine(Directory.CreateDirectory(DocumentManager.Instance.OverlaysDirectoryPath).FullName, "ALS Pads.kml");
            File.WriteAllText(overlay, "<?xml version=\"1.0\" encoding=\"UTF-8\"?><kml xmlns=\"http://www.opengis.net/kml/2.2\"><Document>" +
                $"<NetworkLink><name>Pads</name><Link><href>{_host.HttpsUrl}kml/landing.kml</href></Link></NetworkLink></Document></kml>");
            // logged and left out, without stopping the others
            var broken = Path.Combine(DocumentManager.Instance.OverlaysDirectoryPath, "ALS-broken.kml");
            // Unclosed and unreadable. It must be left out without stopping the overlay beside it.
            File.WriteAllText(broken, "<kml><Document>");
            var refreshed = new ManualResetEventSlim();
            EventHandler<EventArgs<string>> onRefreshed = (s, e) => refreshed.Set();
            // Subscribe before ReloadAll so that the refresh cannot be missed. This is a static
            // event, so it is removed in the finally.
            KmlManager.KmlWasRefreshed += onRefreshed;
            try
            {
                PreparedSecrets();

                KmlManager.Instance.ReloadAll();

                Assert.True(refreshed.Wait(20000));
                Assert.Contains(KmlManager.Instance.RootKmlFiles, k => k.Path == overlay);
                Assert.DoesNotContain(KmlManager.Instance.RootKmlFiles, k => k.Path == broken);
                var searcher = new KmlSearcher(KmlManager.Instance);
                // The linked file arrives after the refresh event, so poll until the search
                // returns something.
                WaitFor(() => searcher.Search("pad alpha", new Location(51.5, -1.2, 0), Distance.FromMeters(10000)) != null);
                Assert.Equal("Landing pad Alpha", searcher.Search("pad alpha", new Location(51.5, -1.2, 0), Distance.FromMeters(10000)).Single().Name);
            }
            finally
            {
                KmlManager.KmlWasRefreshed -= onRefreshed;
                File.Delete(overlay);
                File.Delete(broken);
            }
        }
    }
}
