/*
 * Loads KML documents into the KML layer and checks what is parsed from them: placemarks by
 * geometry, styles resolved through a style map, a bounding box, ground overlay images taken from
 * a cache or from beside the file, icon downloads and interval network links. Each test first
 * points the local user data directory into the shared settings-store folder and calls
 * ClientContext.Ensure before using KmlManager.Instance. Network access is replaced by mocks
 * placed into private fields by reflection, and the online state is forced on for reads that need
 * it. Image cache files written here are deleted in finally blocks.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Garvelin.Components.Network;
using Garvelin.KML;
using Garvelin.MissionControl.Tests.Settings;
using KMLib;
using Moq;
using PRITEDEX.Freedom.Settings;
using Xunit;

namespace Garvelin.MissionControl.Tests.KML
{
    /// <summary>
    /// Tests in the "Settings store" collection share one SettingsStoreFixture, and its folder
    /// supplies every path below.
    /// </summary>
    [Collection("Settings store")]
    public class KmlLayersTests
    {
        /// <summary>
        /// One point placemark sits at the top level, and a line and a polygon sit inside a folder;
        /// the point's style is reached only through the style map.
        /// </summary>
        const string Kml = @"<?xml version=""1.0"" encoding=""UTF-8""?>
<kml xmlns=""http://www.opengis.net/kml/2.2"">
  <Document id=""sites"">
    <Style id=""mast""><IconStyle><scale>1.5</scale><Icon><href>root://icons/mast.png</href></Icon></IconStyle></Style>
    <StyleMap id=""mastMap""><Pair><key>normal</key><styleUrl>#mast</styleUrl></Pair></StyleMap>
    <Placemark><name>Radio mast</name><styleUrl>#mastMap</styleUrl><Point><coordinates>-1.25,51.5,120</coordinates></Point></Placemark>
    <Folder><name>Routes</name>
      <Placemark><name>Power line</name><LineString><coordinates>-1.0,51.0,30 -0.5,51.25,35</coordinates></LineString></Placemark>
      <Placemark><name>Danger area</name><Polygon><outerBoundaryIs><LinearRing><coordinates>0,50 1,50 1,51 0,50</coordinates></LinearRing></outerBoundaryIs></Polygon></Placemark>
    </Folder>
  </Document>
</kml>";

        readonly string _folder;

        public KmlLayersTests(SettingsStoreFixture store)
        {
            _folder = store.Folder;
        }

        // Reads the file as a machine that is online would, then puts the network state back.
        static void ReadWhileOnline(KmlFile kml)
        {
            // The private field is read from the Reachability2 singleton and set true only around
            // Read, then given back its earlier value so other tests see the network state they
            // had.
            var online = typeof(Reachability2).GetField("_networkIsAvailable", BindingFlags.Instance | BindingFlags.NonPublic);
            var wasOnline = online.GetValue(Reachability2.Instance);
            online.SetValue(Reachability2.Instance, true);
            kml.Read(false);
            online.SetValue(Reachability2.Instance, wasOnline);
        }

        [Fact]
        public void KmlWithAPlacemarkALineAndAPolygonIsLoadedAsALayer()
        {
            SystemSettings.Current.LocalUserDataDirectory = Path.Combine(_folder, "Data");
            ClientContext.Ensure();
            Directory.CreateDirectory(_folder);
            var path = Path.Combine(_folder, "Sites.kml");
            File.WriteAllText(path, Kml);
            var loaded = new TaskCompletionSource<KmlFile>();

            // LoadKml hands the loaded file to the callback; the completion source turns that into
            // a task the test can wait on for up to ten seconds.
            KmlManager.Instance.LoadKml(path, file => loaded.TrySetResult(file), true);

            Assert.True(loaded.Task.Wait(10000));
            var kml = loaded.Task.Result;
            Assert.Same(kml, KmlManager.Instance.GetKmlByPath(path));
            Assert.Contains(kml, KmlManager.Instance.GetKmlFilesForRendering());
            Assert.Equal("sites", kml.Id);
            // The folder's placemarks are listed after the top-level one, in document order.
            Assert.Equal(new[] { GeometryType.Point, GeometryType.LineString, GeometryType.Polygon }, kml.Placemarks.Select(p => p.GeometryType).ToArray());

            var mast = kml.Placemarks[0];
            Assert.Equal(51.5, mast.Point.Latitude);
            Assert.Equal(-1.25, mast.Point.Longitude);
            Assert.Equal(120, mast.Point.Altitude);
            // the style map's normal style stands under the map's id
            Assert.Equal(1.5f, ((IconStyle)kml.GetStyle("#mastMap").Lists.Single()).scale);
            Assert.Equal(2, kml.Placemarks[1].LineString.coordinates.Count);
            // The ring has four coordinates because its last point repeats the first.
            Assert.Equal(4, kml.Placemarks[2].Polygon.OuterBoundaryIs.LinearRing.Coordinates.Count);
            Assert.Equal("Power line", kml.SearchPlacemarks("power").Single().name);

            // the box over the point and the line (polygons are not counted)
            var box = kml.BoundingBox;
            // North 51.5 and west -1.25 come from the point, and south 51.0 and east -0.5 come
            // from the line; the polygon reaches 50 and 1 yet leaves the box unchanged.
            Assert.Equal(51.5, box.TopNorthWest.Latitude);
            Assert.Equal(-1.25, box.TopNorthWest.Longitude);
            Assert.Equal(51.0, box.BottomSouthEast.Latitude);
            Assert.Equal(-0.5, box.BottomSouthEast.Longitude);
        }

        const string OverlayKml = @"<kml xmlns=""http://www.opengis.net/kml/2.2""><Document>
  <GroundOverlay><name>Relief</name><Icon><href>{0}</href></Icon><LatLonBox><north>52</north><south>51</south><east>0</east><west>-1</west></LatLonBox></GroundOverlay>
  <Placemark><name>Mast</name><Point><coordinates>-0.5,51.5,0</coordinates></Point></Placemark>
</Document></kml>";

        [Fact]
        public void AGroundOverlayWhoseImageIsCachedIsReadAgainWhenItsFileIsReloaded()
        {
            SystemSettings.Current.LocalUserDataDirectory = Path.Combine(_folder, "Data");
            ClientContext.Ensure();
            // The cache file below is named after the KML file and the image file joined by an
            // underscore; the test writes it beforehand so the overlay image can be found there.
            var text = string.Format(OverlayKml, "https://127.0.0.1:9/relief.png");
            var kml = new KmlFile(text, KmlManager.Instance, null) { Path = Path.Combine(_folder, "CachedRelief.kml") };
            var cached = Path.Combine(KmlManager.KmlImageCachePath, "CachedRelief.kml_relief.png");
            using (var image = new Bitmap(8, 8))
                image.Save(cached, ImageFormat.Png);
            try
            {
                kml.Read(false);
                // Reloading with the same text must leave one overlay and one placemark, not two
                // of each, with the icon still resolvable.
                kml.ReloadKml(text);

                Assert.Single(kml.GroundOverlays);
                Assert.Equal("Mast", kml.Placemarks.Single().name);
                Assert.NotNull(kml.GetIcon("https://127.0.0.1:9/relief.png"));
            }
            finally
            {
                // Removing the cached image keeps it from serving later tests that read the same
                // overlay.
                File.Delete(cached);
            }
        }

        [Fact]
        public void AGroundOverlayBesideItsFileIsReprojectedAndCached()
        {
            SystemSettings.Current.LocalUserDataDirectory = Path.Combine(_folder, "Data");
            ClientContext.Ensure();
            Directory.CreateDirectory(_folder);
            // The overlay's href is the bare file name, so the image has to be found next to the
            // KML file's Path.
            using (var image = new Bitmap(8, 8))
                image.Save(Path.Combine(_folder, "relief.png"), ImageFormat.Png);
            var kml = new KmlFile(string.Format(OverlayKml, "relief.png"), KmlManager.Instance, null) { Path = Path.Combine(_folder, "LocalRelief.kml") };
            var cached = Path.Combine(KmlManager.KmlImageCachePath, "LocalRelief.kml_relief.png");
            try
            {
                kml.Read(false);

                Assert.NotNull(kml.GetIcon("relief.png"));
                // Reading writes the overlay image into the image cache under the
                // KML-file-and-image name.
                Assert.True(File.Exists(cached));
            }
            finally
            {
                File.Delete(cached);
            }
        }

        [Fact]
        public void AnIconOnAPlainHttpAddressIsFetchedOverHttpsWithItsPathAsWritten()
        {
            SystemSettings.Current.LocalUserDataDirectory = Path.Combine(_folder, "Data");
            ClientContext.Ensure();
            var web = new Mock<IObbetixWebClient>();
            var requested = new TaskCompletionSource<string>();
            // The mocked client returns an empty request and records the first URL asked for, so
            // the test sees the address without any network traffic.
            web.Setup(w => w.CreateRequest(It.IsAny<string>(), null)).Returns(Mock.Of<IObbetixHttpWebRequest>())
                .Callback<string, System.Collections.Generic.IDictionary<string, string>>((url, p) => requested.TrySetResult(url));
            var kml = new KmlFile(@"<kml xmlns=""http://www.opengis.net/kml/2.2""><Document>
  <Style id=""tower""><IconStyle><Icon><href>http://127.0.0.1:9/Icons/RadioTower.png</href></Icon></IconStyle></Style>
</Document></kml>", KmlManager.Instance, null);
            // The private web client is swapped for the mock before Read, which is what starts the
            // icon download.
            typeof(KmlFile).GetField("_webClient", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(kml, web.Object);
            ReadWhileOnline(kml);

            Assert.True(requested.Task.Wait(5000));
            // The http address from the style is requested as https, with the capitals in its path
            // kept.
            Assert.Equal("https://127.0.0.1:9/Icons/RadioTower.png", requested.Task.Result);
        }

        [Fact]
        public void AnIntervalNetworkLinkReportsItsContentDownloadedOnlyOnceTheDownloadHasFinished()
        {
            SystemSettings.Current.LocalUserDataDirectory = Path.Combine(_folder, "Data");
            ClientContext.Ensure();
            var download = new TaskCompletionSource<bool>();
            var downloader = new Mock<IKmlDownloader>();
            // The download task stays unfinished until the test completes it, so the moment the
            // event fires can be checked against it.
            downloader.Setup(d => d.DownloadKmlFileAsync("https://127.0.0.1:9/live.kml", It.IsAny<KmlFile>())).Returns(download.Task);
            var kml = new KmlFile(@"<kml xmlns=""http://www.opengis.net/kml/2.2""><Document><NetworkLink><name>Live</name>
  <Link><href>https://127.0.0.1:9/live.kml</href><refreshMode>onInterval</refreshMode><refreshInterval>60</refreshInterval></Link>
</NetworkLink></Document></kml>", KmlManager.Instance, null);
            // the link's content comes from the downloader above, on a machine that is online
            typeof(KmlFile).GetField("_kmlDownloader", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(kml, downloader.Object);
            var downloadEndedBeforeTheEvent = new TaskCompletionSource<bool>();
            // Records whether the download had finished when NetworkDataDownloaded was raised;
            // true is required below.
            kml.NetworkDataDownloaded += (s, e) => downloadEndedBeforeTheEvent.TrySetResult(download.Task.IsCompleted);

            ReadWhileOnline(kml);
            try
            {
                // Waits up to five seconds for the single download call that reading the
                // onInterval link starts.
                Assert.True(SpinWait.SpinUntil(() => downloader.Invocations.Count == 1, 5000));
                // Only now does the download finish, so an event raised before this line would
                // have recorded false.
                download.SetResult(true);

                Assert.True(downloadEndedBeforeTheEvent.Task.Wait(5000));
                Assert.True(downloadEndedBeforeTheEvent.Task.Result);
            }
            finally
            {
                // the manager's timer would otherwise fetch the link for real in later tests
                typeof(KmlManager).GetMethod("RemoveKml", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(KmlManager.Instance, new object[] { kml });
            }
        }
    }
}
