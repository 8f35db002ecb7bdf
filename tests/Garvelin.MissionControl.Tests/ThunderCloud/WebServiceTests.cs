/*
 * Runs the signed-in client features through the client's own singletons, against a WebServiceHost
 * process and the live-comms server beside it, with one host per test. The constructor points the
 * user data directory into the settings-store fixture's folder and ensures the client context.
 * Dispose logs the document manager out and puts the stored access token back to "token-1",
 * because DocumentManager, the peer trackers and the settings are process-wide and carry over
 * between tests. SignIn switches the client to one of the host's users. Wait turns the client's
 * callback methods into blocking calls, and other users are simulated with CodecClient connections
 * on the live-comms ports.
 */
extern alias server;

using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Garvelin.Common;
using Garvelin.Components.Common;
using Garvelin.Components.Microservice;
using Garvelin.Components.ThunderCloud.Client;
using Garvelin.Core;
using Garvelin.iOS.MapEngine;
using Garvelin.MissionControl.Tests.LiveComms;
using Garvelin.MissionControl.Tests.Settings;
using Garvelin.ThunderCloud.Client.Whiteboard;
using PRITEDEX.Freedom.Settings;
using Xunit;
using ServerPackets = server::Garvelin.ThunderCloud.LiveComms.CommsPacket;

namespace Garvelin.MissionControl.Tests.ThunderCloud
{
    /// <summary>
    /// The signed-in jobs through the client's own classes against the web service stand-in, whose
    /// users pilot1 (id 1) and pilot2 (id 2) share the mission Exercise (set 1), signed in with
    /// tokens of its identity provider.
    /// </summary>
    [Collection("Settings store")]
    public class WebServiceTests : IDisposable
    {
        /// <summary>
        /// The context is set here: Mono initialises DocumentManager when it compiles a test method.
        /// </summary>
        public WebServiceTests(SettingsStoreFixture store)
        {
            SystemSettings.Current.LocalUserDataDirectory = Path.Combine(store.Folder, "Data");
            ClientContext.Ensure();
        }

        public void Dispose()
        {
            // DocumentManager.Instance is shared by every test in the collection, so the login
            // that the sync tests turn on is cleared here, together with the access token.
            DocumentManager.Instance.UserLoggedIn = false;
            ClientContext.StoreAccessToken("token-1");
        }

        /// <summary>
        /// AccessToken rewrites the host's SignInUser setting before asking for a code, so the
        /// token belongs to the given user. The stored id and name are set to the same user.
        /// Calling it again in the middle of a test switches users against the same host.
        /// </summary>
        private static void SignIn(WebServiceHost host, string user, int userId)
        {
            ClientContext.ServerUrl = host.Url;
            ClientContext.StoreAccessToken(host.AccessToken(user));
            SettingsManager.ThunderCloudUserId = userId;
            SettingsManager.ThunderCloudUsername = user;
        }

        private static IThunderCloudService Service => UIContext.Actx.GetService<IThunderCloudService>();

        /// <summary>
        /// Passes SetResult as the callback. The assert fails unless it is called within 20 s, and
        /// Result is read only after that, so it never blocks. A second callback would make
        /// SetResult throw.
        /// </summary>
        private static T Wait<T>(Action<Action<T>> call)
        {
            var done = new TaskCompletionSource<T>();
            call(done.SetResult);
            Assert.True(done.Task.Wait(20000));
            return done.Task.Result;
        }

        [Fact]
        public void UsersOfTheMissionSeeEachOthersPositionAndName()
        {
            using (var host = new WebServiceHost())
            {
                SignIn(host, "pilot1", 1);
                SettingsManager.LiveServicesServerIp = "127.0.0.1";
                SettingsManager.PeerTrackingPort = host.LiveComms.LocationPort;
                SettingsManager.UseSsl = false;
                var tracker = PeerTracker.Instance;
                var located = new TaskCompletionSource<TrackedPeerInfo>();
                // Only an update for peer 2 completes the task. TrySetResult ignores the further
                // updates that arrive while the loop is still sending.
                EventHandler<EventArgs<TrackedPeerInfo>> onLocated = (s, e) => { if (e.Value.Id == 2) located.TrySetResult(e.Value); };
                tracker.LocationsUpdated += onLocated;
                try
                {
                    tracker.Setup(new CurrentLocationManager(), 1, 3, true);
                    using (var pilot2 = new CodecClient(host.LiveComms.LocationPort, 2))
                    {
                        // The simulated user 2 waits for ConnectionEstablished before it sends any
                        // positions.
                        Assert.NotNull(pilot2.ReceiveCommand(ServerPackets.Command.ConnectionEstablished));
                        var until = DateTime.UtcNow.AddSeconds(20);
                        // Positions are resent every 500 ms for up to 20 s and stop as soon as the
                        // peer is located, so packets sent before the tracker is ready cannot fail
                        // the test.
                        while (!located.Task.IsCompleted && DateTime.UtcNow < until)
                        {
                            pilot2.Send(new ServerPackets.LocationPacket(DateTime.UtcNow.Ticks, 2, 50.5f, -2.25f, 120, 270f, 40f, 1));
                            Thread.Sleep(500);
                        }
                        // 50.5f is exact in float, and comparing to 4 decimal places also absorbs
                        // the widening to double.
                        Assert.Equal(50.5, located.Task.Result.Location.Latitude, 4);
                        until = DateTime.UtcNow.AddSeconds(20);
                        // The username is filled in separately from the position, so it is polled
                        // every 200 ms for up to 20 s after the location has arrived.
                        while (tracker.GetPeer(2).Username == null && DateTime.UtcNow < until)
                        {
                            Thread.Sleep(200);
                        }
                        Assert.Equal("pilot2", tracker.GetPeer(2).Username);
                        Assert.Contains(2, tracker.GetGroupMemberIdsSnapshot());
                    }
                }
                finally
                {
                    // PeerTracker.Instance outlives the test, so the handler is removed and the
                    // tracker disconnected even when an assert fails.
                    tracker.LocationsUpdated -= onLocated;
                    tracker.Disconnect();
                }
            }
        }

        [Fact]
        public void DiscoveryFindsTheMicroservicesAtTheStandIn()
        {
            using (var host = new WebServiceHost())
            {
                SignIn(host, "pilot1", 1);
                var actx = UIContext.Actx;
                // Built from the services registered in the context, so discovery works with the
                // settings and web client that SignIn pointed at this host.
                var discovery = new DiscoveryService(actx.GetService<ITalnotixSettingsManager>(), actx.GetService<IThunderCloudWebClient>(),
                    actx.GetService<IXmlSerialisationService>(), actx.GetService<ITalnotixNetworkManager>(), actx.GetService<ITalnotixLogManager>(),
                    actx.GetService<ITalnotixJsonManager>());

                Assert.Equal(host.Url + "ms/appsecret/secrets", discovery.GetAddress("garvelin.appsecret", "get app secrets", null));
                // The assetId value is placed into the path, giving host.Url +
                // "ms/assetmanager/assets/7".
                Assert.Equal(host.Url + "ms/assetmanager/assets/7", discovery.GetAddress("garvelin.assetmanager", "patch asset by id", new NameValueCollection { { "assetId", "7" } }));
            }
        }

        [Fact]
        public void ADocumentSharedBySyncReachesTheOtherUserAndFollowsItsRename()
        {
            using (var host = new WebServiceHost())
            {
                SignIn(host, "pilot1", 1);
                SettingsManager.SyncDocuments = true;
                SettingsManager.SyncOn3g = true;
                var manager = DocumentManager.Instance;
                var shared = Directory.CreateDirectory(Path.Combine(manager.DataDirectory, "UserDocuments", "Shared")).FullName;
                File.WriteAllText(Path.Combine(shared, "brief.txt"), "the brief");
                var uploaded = new TaskCompletionSource<DocumentUpload>();
                var renamed = new TaskCompletionSource<bool>();
                // Completes only for brief.txt, so any other upload during the same sync leaves
                // the task unset.
                EventHandler onUpload = (s, e) => { if (((DocumentUpload)s).Document.FileName == "brief.txt") uploaded.TrySetResult((DocumentUpload)s); };
                EventHandler onRename = (s, e) => renamed.TrySetResult(true);
                manager.UploadCompleted += onUpload;
                manager.DocumentRenamed += onRename;
                try
                {
                    // The login is set before the sync starts, and Dispose clears it again.
                    manager.UserLoggedIn = true;
                    manager.SynchroniseDocuments();
                    Assert.True(uploaded.Task.Wait(30000));
                    Assert.Null(uploaded.Task.Result.Error);
                    var document = uploaded.Task.Result.Document;
                    // A rename goes through NewName and the renaming queue, and DocumentRenamed
                    // signals that it is done.
                    document.NewName = "orders.txt";
                    manager.EnqueueForRenaming(document);
                    Assert.True(renamed.Task.Wait(20000));

                    // Signs in as the other user on the same host. The shared fileset must list
                    // the old name as deleted and the new name as a live file whose originator is
                    // pilot1.
                    SignIn(host, "pilot2", 2);
                    var files = Service.GetUserFilesets(false, "SharedDocuments").Filesets.Single().Files;
                    Assert.True(files.Single(f => f.Name == "brief.txt").Deleted);
                    var orders = files.Single(f => f.Name == "orders.txt");
                    Assert.False(orders.Deleted);
                    Assert.Equal("pilot1", orders.OriginatorName);
                }
                finally
                {
                    manager.UploadCompleted -= onUpload;
                    manager.DocumentRenamed -= onRename;
                }
            }
        }

        [Fact]
        public void ARouteSharedWithAUserReachesHisClientOnItsNextSync()
        {
            using (var host = new WebServiceHost())
            {
                SignIn(host, "pilot1", 1);
                var manager = DocumentManager.Instance;
                // UploadRoute is expected to send this CurrentRoute.gpx from the data directory,
                // which is created first if it is missing. Its content is compared after the
                // download.
                File.WriteAllText(Path.Combine(Directory.CreateDirectory(manager.DataDirectory).FullName, "CurrentRoute.gpx"), "<gpx />");
                // sent off the test's synchronisation context, as from the menu (xunit waits for the
                // launcher's async void there)
                Assert.Equal(1, Wait<int>(done => Task.Run(() => manager.UploadRoute(new List<int> { 2 }, done))));

                // Switches to user 2, whose next sync should download the route shared with that
                // id.
                SignIn(host, "pilot2", 2);
                var downloaded = new TaskCompletionSource<Document>();
                EventHandler<DocumentDownloadEventArgs> onDownload = (s, e) => downloaded.TrySetResult(e.Download.Document);
                manager.DownloadCompleted += onDownload;
                try
                {
                    manager.UserLoggedIn = true;
                    manager.SynchroniseDocuments();
                    Assert.True(downloaded.Task.Wait(30000));
                    // CheckForNewRoute is given the downloaded file's name and must report a new
                    // route, with the content copied unchanged into LocalRoutesDirectory as
                    // CurrentRoute.gpx.
                    Assert.True(manager.CheckForNewRoute(downloaded.Task.Result.FileName));
                    Assert.Equal("<gpx />", File.ReadAllText(Path.Combine(manager.LocalRoutesDirectory, "CurrentRoute.gpx")));
                }
                finally
                {
                    manager.DownloadCompleted -= onDownload;
                }
            }
        }

        [Fact]
        public void AnAcceptedGroupInviteIsAnnouncedWithItsUsersAndMission()
        {
            using (var host = new WebServiceHost())
            {
                SignIn(host, "pilot1", 1);
                // The board connects as user 1 and the simulated client as user 2 on the same
                // whiteboard port. The board's connection is polled for up to 20 s before the
                // invite is sent.
                using (var board = new WhiteboardClient("127.0.0.1", host.LiveComms.WhiteboardPort, false, 1, true))
                using (var pilot2 = new CodecClient(host.LiveComms.WhiteboardPort, 2))
                {
                    var playedBack = new ManualResetEventSlim();
                    board.DeleteAll += (s, e) => playedBack.Set();
                    Assert.NotNull(pilot2.ReceiveCommand(ServerPackets.Command.ConnectionEstablished));
                    var until = DateTime.UtcNow.AddSeconds(20);
                    while (!board.ConnectionActive() && DateTime.UtcNow < until)
                    {
                        Thread.Sleep(200);
                    }

                    // pilot1 invited pilot2 to the mission; pilot2 tells pilot1 that he accepted
                    pilot2.Send(new ServerPackets.GroupInvitePacket(DateTime.UtcNow.Ticks, 1, 2, 1, true));

                    // Receive skips packets until a text containing "Invite" arrives. EndsWith
                    // allows for anything placed before the announcement.
                    var text = pilot2.Receive<ServerPackets.TextPacket>(t => t.Text.Contains("Invite"));
                    Assert.EndsWith("Invite from 'pilot1' to join 'Exercise' was accepted by 'pilot2'", text.Text);

                    // the board asks for its playback a second after connecting; once the server has
                    // acknowledged it, the cache of unacknowledged packets (which the next client sends) is gone.
                    // DeleteAll is raised just before the playback packet is queued and written to that cache.
                    Assert.True(playedBack.Wait(10000));
                    var cache = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), Garvelin.ThunderCloud.Client.PacketSerialiser._file);
                    // Waits up to 1 s for the cache to be written, then up to 5 s for it to go. If
                    // it never appears, the second loop ends at once.
                    for (var i = 0; i < 10 && !File.Exists(cache); i++) Thread.Sleep(100);
                    for (var i = 0; i < 50 && File.Exists(cache); i++) Thread.Sleep(100);
                    Assert.False(File.Exists(cache));
                }
            }
        }

        [Fact]
        public void TheOrbatIsTheDataFoldersFileAndTheSituationalDataEmptyWithoutOne()
        {
            using (var host = new WebServiceHost())
            {
                // Orbat.xml is written into the host's own Data folder before signing in. No
                // situational data file is written, so that reply is expected to be empty.
                Directory.CreateDirectory(Path.Combine(host.Folder, "Data"));
                File.WriteAllText(Path.Combine(host.Folder, "Data", "Orbat.xml"), "<orbat><groups><group id=\"1\" groupname=\"Blue\" forcetype=\"1\" colour=\"255\" parentid=\"0\" /></groups>" +
                    "<players><player id=\"5\" forcename=\"Blue\" forcetype=\"1\" colour=\"255\" parentid=\"1\" platformname=\"3\" platformtype=\"2\" callsign=\"Alpha\" instrumentation=\"0\" /></players></orbat>");
                SignIn(host, "pilot1", 1);

                // The callback-taking method is passed as a method group, and Wait blocks until it
                // answers.
                var orbat = Wait<ThunderCloudResponse>(Service.GetOrbatAsync);
                Assert.Null(orbat.Error);
                Assert.Equal("Blue", orbat.Orbat.Groups.Single().GroupName);
                Assert.Equal("Alpha", orbat.Orbat.Players.Single().Callsign);

                var situation = Wait<ThunderCloudResponse>(Service.GetSituationalDataAsync);
                Assert.Null(situation.Error);
                // Without a file the reply still parses without error, with empty obstacle and
                // control-measure lists.
                Assert.Empty(situation.Situation.Obstacles);
                Assert.Empty(situation.Situation.ControlMeasures);
            }
        }

        [Fact]
        public void AnOrbatDownloadDropsAPlayerNoLongerInItOnlyOnceThePeerTrackersLockIsFree()
        {
            using (var host = new WebServiceHost())
            {
                var orbatFile = Path.Combine(Directory.CreateDirectory(Path.Combine(host.Folder, "Data")).FullName, "Orbat.xml");
                var groups = "<groups><group id=\"1\" groupname=\"Blue\" forcetype=\"1\" colour=\"255\" parentid=\"0\" /></groups>";
                File.WriteAllText(orbatFile, "<orbat>" + groups + "<players><player id=\"5\" forcename=\"Blue\" forcetype=\"1\" colour=\"255\" " +
                    "parentid=\"1\" platformname=\"3\" platformtype=\"2\" callsign=\"Alpha\" instrumentation=\"0\" /></players></orbat>");
                SignIn(host, "pilot1", 1);
                // Saved here and restored in finally, because the settings outlive the test.
                var feed = SettingsManager.EnableAwesFeed;
                SettingsManager.EnableAwesFeed = true;
                SettingsManager.LiveServicesServerIp = "127.0.0.1";
                SettingsManager.AwesPort = host.LiveComms.AwesPort;
                SettingsManager.UseSsl = false;
                var tracker = TorvavanPeerTracker.Instance;
                // Counts OrbatReceived events, so each wait below consumes exactly one received
                // orbat.
                var received = new SemaphoreSlim(0);
                EventHandler onReceived = (s, e) => received.Release();
                OrbatManager.Instance.OrbatReceived += onReceived;
                try
                {
                    // Setup runs off the test's thread, and its first orbat download brings in
                    // player 5.
                    Wait<bool>(done => Task.Run(() => { tracker.Setup(1); done(true); }));
                    Assert.True(received.Wait(20000));
                    Assert.NotNull(tracker.GetPeer(5));

                    // The same group is kept but no players, so player 5 should be dropped.
                    File.WriteAllText(orbatFile, "<orbat>" + groups + "<players></players></orbat>");
                    // While the tracker's lock is held, DownloadOrbat still returns, yet no
                    // OrbatReceived follows within 3 s and player 5 stays. So applying the new
                    // orbat waits for that lock.
                    lock (tracker)
                    {
                        Wait<bool>(done => Task.Run(() => { tracker.DownloadOrbat(); done(true); }));
                        Assert.False(received.Wait(3000));
                        Assert.NotNull(tracker.GetPeer(5));
                    }
                    // Once the lock is released, the pending orbat arrives and player 5 is gone.
                    Assert.True(received.Wait(20000));
                    Assert.Null(tracker.GetPeer(5));
                }
                finally
                {
                    OrbatManager.Instance.OrbatReceived -= onReceived;
                    // TorvavanPeerTracker.Instance is shared, so it is disconnected and the feed
                    // setting restored even when an assert fails.
                    tracker.Disconnect();
                    SettingsManager.EnableAwesFeed = feed;
                }
            }
        }
    }
}
