/*
 * A TcpListener on a free loopback port plays the server, and the settings point the updater at it
 * with SSL off and user id 42. The test reads the updater's CONNECT and shows that a location
 * given before ConnectionEstablished is not sent, while one given after it arrives with a negative
 * speed sent as 0. It then checks that peer packets reach the Receiver in order and that a
 * DeleteByUser naming user 42 produces no call. The Read and Write helpers come from
 * LiveCommsClientTests through using static.
 */
using System;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Garvelin.Core;
using Garvelin.MissionControl.Tests.Settings;
using Garvelin.ThunderCloud.Client;
using Garvelin.ThunderCloud.LiveComms.CommsPacket;
using Xunit;
using static Garvelin.MissionControl.Tests.LiveComms.LiveCommsClientTests;

namespace Garvelin.MissionControl.Tests.LiveComms
{
    /// <summary>
    /// The peer-location client, pointed by the settings at a listener on 127.0.0.1 that plays the
    /// live-comms server.
    /// </summary>
    [Collection("Settings store")]
    public class PeerLocationClientTests
    {
        /// <summary>
        /// The fixture is taken only so the class joins the "Settings store" collection, which
        /// xUnit does not run in parallel with other tests in that collection.
        /// </summary>
        public PeerLocationClientTests(SettingsStoreFixture store)
        {
        }

        /// <summary>
        /// Records each callback as a string in a blocking queue, so the test can wait, in order,
        /// for calls made on the updater's own thread.
        /// </summary>
        private class Receiver : IPeerLocationUpdateReceiver
        {
            public readonly BlockingCollection<string> Calls = new BlockingCollection<string>();

            public void PeerLocationUpdated(LocationUpdateData data) => Calls.Add($"location {data.Id} {data.Latitude} {data.Longitude}");

            public void PeerDisconnected(int id) => Calls.Add("disconnected " + id);

            public void RemovePeer(int id) => Calls.Add("remove " + id);
        }

        [Fact]
        public void SendsItsLocationOnlyAfterConnectionEstablishedAndPassesPeersOn()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            SettingsManager.LiveServicesServerIp = "127.0.0.1";
            SettingsManager.PeerTrackingPort = ((IPEndPoint)listener.LocalEndpoint).Port;
            SettingsManager.UseSsl = false;
            SettingsManager.ThunderCloudUserId = 42;
            var receiver = new Receiver();
            // The updater connects by itself. AcceptTcpClient below blocks until it does.
            var client = new PeerLocationUpdater(SettingsManager.LiveServicesServerIp, SettingsManager.PeerTrackingPort, SettingsManager.UseSsl, receiver, SettingsManager.ThunderCloudUserId);
            try
            {
                using (var server = listener.AcceptTcpClient())
                {
                    var stream = server.GetStream();
                    // Reads give up after 10 s instead of hanging when the updater sends nothing.
                    stream.ReadTimeout = 10000;

                    var connect = Assert.IsType<CommandPacket>(Read(stream));
                    Assert.Equal(Command.Connect, connect.Command);
                    Assert.Equal(42, connect.UserId);

                    // a position before the server accepts the connection is dropped, not queued
                    client.UpdateCurrentLocation(51.5, -0.1, 300, 90f, 20f, 3);
                    // After a half-second grace period, DataAvailable being false shows that
                    // nothing was written to the socket.
                    Thread.Sleep(500);
                    Assert.False(stream.DataAvailable);

                    Write(stream, new CommandPacket(DateTime.UtcNow.Ticks, Command.ConnectionEstablished, 42));
                    // The loop polls ConnectionActive up to 50 times at 100 ms, about 5 s. If the
                    // flag never turns true, the test goes on and the Read below times out.
                    for (var i = 0; i < 50 && !client.ConnectionActive(); i++) Thread.Sleep(100);
                    client.UpdateCurrentLocation(52.25, 1.5, 300, 90f, -1f, 3);

                    var location = Assert.IsType<LocationPacket>(Read(stream));
                    Assert.Equal(42, location.UserId);
                    Assert.Equal(52.25f, location.Latitude);
                    Assert.Equal(1.5f, location.Longitude);
                    // The -1 speed given to UpdateCurrentLocation is expected on the wire as 0.
                    Assert.Equal(0f, location.SpeedMetresPerSecond);

                    // a peer's position reaches the receiver; a removal naming this user is ignored
                    Write(stream, new LocationPacket(DateTime.UtcNow.Ticks, 7, 50.5f, -2.25f, 0, 0f, 0f, 1));
                    Write(stream, new CommandPacket(DateTime.UtcNow.Ticks, Command.DeleteByUser, 42));
                    Write(stream, new CommandPacket(DateTime.UtcNow.Ticks, Command.DeleteByUser, 7));
                    Assert.True(receiver.Calls.TryTake(out var first, 10000));
                    Assert.Equal("location 7 50.5 -2.25", first);
                    Assert.True(receiver.Calls.TryTake(out var second, 10000));
                    // "remove 7" arriving straight after the location shows that the DeleteByUser
                    // naming 42 produced no receiver call.
                    Assert.Equal("remove 7", second);
                }
            }
            finally
            {
                client.Dispose();
                listener.Stop();
            }
        }
    }
}
