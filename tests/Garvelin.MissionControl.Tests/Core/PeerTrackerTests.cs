/*
 * Tests the PeerTracker singleton against a TcpListener that plays the live-comms server. Settings
 * point the tracker at the listener's loopback port with SSL off. The test reads the tracker's
 * Connect command, then replies with ConnectionEstablished and a location packet for peer 7, using
 * the packet helpers from LiveCommsClientTests. Task completion sources turn the tracker's added
 * and removed events into waits with timeouts.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Garvelin.Common;
using Garvelin.Core;
using Garvelin.iOS.MapEngine;
using Garvelin.MissionControl.Tests.Settings;
using Garvelin.ThunderCloud.LiveComms.CommsPacket;
using PRITEDEX.Freedom.Settings;
using Xunit;
using static Garvelin.MissionControl.Tests.LiveComms.LiveCommsClientTests;

namespace Garvelin.MissionControl.Tests.Core
{
    /// <summary>
    /// The peer tracker on its live-comms client, pointed by the settings at a listener on
    /// 127.0.0.1 that plays the live-comms server.
    /// </summary>
    [Collection("Settings store")]
    public class PeerTrackerTests
    {
        /// <summary>
        /// The context is set here: Mono initialises PeerTracker when it compiles the test method.
        /// </summary>
        public PeerTrackerTests(SettingsStoreFixture store)
        {
            // The user data folder must sit inside the fixture's folder before the context is
            // built.
            SystemSettings.Current.LocalUserDataDirectory = Path.Combine(store.Folder, "Data");
            ClientContext.Ensure();
        }

        [Fact]
        public void APeerIsAddedFromALocationPacketAndDroppedAfterItsTimeout()
        {
            // Port 0 lets the system choose a free port, which is read back from LocalEndpoint
            // once the listener has started.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            SettingsManager.LiveServicesServerIp = "127.0.0.1";
            SettingsManager.PeerTrackingPort = ((IPEndPoint)listener.LocalEndpoint).Port;
            SettingsManager.UseSsl = false;
            var tracker = PeerTracker.Instance;
            var added = new TaskCompletionSource<TrackedPeerInfo>();
            var removed = new TaskCompletionSource<TrackedPeerInfo>();
            // TrySetResult keeps a repeated event from throwing once the result is set.
            EventHandler<EventArgs<TrackedPeerInfo>> onAdded = (s, e) => added.TrySetResult(e.Value);
            EventHandler<EventArgs<TrackedPeerInfo>> onRemoved = (s, e) => removed.TrySetResult(e.Value);
            tracker.PeerWasAdded += onAdded;
            tracker.PeerWasRemoved += onRemoved;
            try
            {
                // The tracker is given 42, and 42 is also the value the server's reply carries.
                tracker.Setup(new CurrentLocationManager(), 42, 3, true);
                using (var server = listener.AcceptTcpClient())
                {
                    var stream = server.GetStream();
                    // With a read timeout, a missing Connect fails the test instead of hanging it.
                    stream.ReadTimeout = 10000;
                    Assert.Equal(Command.Connect, Assert.IsType<CommandPacket>(Read(stream)).Command);
                    Write(stream, new CommandPacket(DateTime.UtcNow.Ticks, Command.ConnectionEstablished, 42));
                    Write(stream, new LocationPacket(DateTime.UtcNow.Ticks, 7, 50.5f, -2.25f, 120, 270f, 40f, 1));

                    Assert.True(added.Task.Wait(10000));
                    var peer = added.Task.Result;
                    Assert.Equal(7, peer.Id);
                    Assert.Same(peer, tracker.GetPeer(7));
                    // The packet carries floats, so the coordinates are compared to four decimal
                    // places.
                    Assert.Equal(50.5, peer.Location.Latitude, 4);
                    Assert.Equal(-2.25, peer.Location.Longitude, 4);

                    // still within its timeout it stays; past it the next sweep drops it
                    peer.DeadTimeout = 1;
                    tracker.RemoveExpiredPeers();
                    Assert.Same(peer, tracker.GetPeer(7));
                    Thread.Sleep(1500);
                    tracker.RemoveExpiredPeers();
                    Assert.True(removed.Task.Wait(1000));
                    Assert.Same(peer, removed.Task.Result);
                    Assert.Null(tracker.GetPeer(7));
                }
            }
            finally
            {
                // The tracker is a singleton shared with later tests, so the handlers are removed
                // and the connection and listener are closed even when an assertion fails.
                tracker.PeerWasAdded -= onAdded;
                tracker.PeerWasRemoved -= onRemoved;
                tracker.Disconnect();
                listener.Stop();
            }
        }
    }
}
