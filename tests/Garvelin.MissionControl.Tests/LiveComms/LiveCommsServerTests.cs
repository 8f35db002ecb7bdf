/*
 * Each test starts its own host, seeds it with group 10 (type 2, location), group 11 (type 3,
 * drawing) and users 1 and 2 in both groups, then drives CodecClients against its ports. The tests
 * cover four cases: location and chat relayed between group members, whiteboard playback skipping
 * a deleted item, an unknown user refused, and connections refused once an unreadable licence is
 * stored. A receive waits up to 10 s, so a failed expectation shows up as a null after that wait.
 */
extern alias server;

using System;
using System.Threading;
using server::Garvelin.ThunderCloud.LiveComms.CommsPacket;
using Xunit;

namespace Garvelin.MissionControl.Tests.LiveComms
{
    /// <summary>
    /// The live-comms server program started on free loopback ports; its clients are made of the
    /// 034 codec's socket classes (the 031 clients are not in the build yet).
    /// </summary>
    public class LiveCommsServerTests
    {
        private const int LocationGroup = 10;
        private const int DrawingGroup = 11;

        /// <summary>
        /// Both users are in both groups, so each one sees the other's traffic on the location port
        /// and on the whiteboard port.
        /// </summary>
        private static LiveCommsHost StartHostWithTwoUsersOfOneGroup()
        {
            var host = new LiveCommsHost();
            host.AddGroup(LocationGroup, 2);
            host.AddGroup(DrawingGroup, 3);
            host.AddUser(1, "alice", LocationGroup, DrawingGroup);
            host.AddUser(2, "bob", LocationGroup, DrawingGroup);
            return host;
        }

        [Fact]
        public void UsersOfOneGroupReceiveEachOthersLocationAndChat()
        {
            using (var host = StartHostWithTwoUsersOfOneGroup())
            using (var alice = new CodecClient(host.LocationPort, 1))
            using (var bob = new CodecClient(host.LocationPort, 2))
            {
                // Each client sends CONNECT in its constructor. Waiting for ConnectionEstablished
                // here ensures the packets below go over connections the server has accepted.
                Assert.NotNull(alice.ReceiveCommand(Command.ConnectionEstablished));
                Assert.NotNull(bob.ReceiveCommand(Command.ConnectionEstablished));

                var location = new LocationPacket(DateTime.UtcNow.Ticks, 1, 51.5f, -0.12f, 300, 90f, 25f, 3);
                alice.Send(location);

                // Receive<LocationPacket> skips any command or ack packets that bob receives
                // first.
                var peer = bob.Receive<LocationPacket>();
                Assert.Equal(1, peer.UserId);
                Assert.Equal(51.5f, peer.Latitude);
                Assert.Equal(-0.12f, peer.Longitude);
                // the server acknowledges the packet it handled to its sender
                Assert.NotNull(alice.Receive<AckPacket>(a => a.AckId == location.PacketId));

                // The whiteboard clients are separate connections on another port, but they use
                // the same user ids 1 and 2.
                using (var aliceBoard = new CodecClient(host.WhiteboardPort, 1))
                using (var bobBoard = new CodecClient(host.WhiteboardPort, 2))
                {
                    Assert.NotNull(aliceBoard.ReceiveCommand(Command.ConnectionEstablished));
                    Assert.NotNull(bobBoard.ReceiveCommand(Command.ConnectionEstablished));

                    // The chat text, including its prefix and separator, is expected to reach bob
                    // unchanged.
                    aliceBoard.Send(new TextPacket(DateTime.UtcNow.Ticks, 1, "0,alice|~|hello"));

                    Assert.Equal("0,alice|~|hello", bobBoard.Receive<TextPacket>().Text);
                }
            }
        }

        [Fact]
        public void WhiteboardPlaysBackWhatWasNotDeleted()
        {
            using (var host = StartHostWithTwoUsersOfOneGroup())
            using (var alice = new CodecClient(host.WhiteboardPort, 1))
            {
                Assert.NotNull(alice.ReceiveCommand(Command.ConnectionEstablished));
                var first = new TextPacket(DateTime.UtcNow.Ticks, 1, "0,alice|~|first");
                // The ids are consecutive. If first has id T, then second has T+1 and the delete
                // packet has T+2, and the delete targets T.
                var second = new TextPacket(first.PacketId + 1, 1, "0,alice|~|second");
                alice.Send(first);
                alice.Send(second);
                alice.Send(new DeletePacket(second.PacketId + 1, first.PacketId));
                // Waiting for the delete packet's ack (id T+2) gives the server time to handle all
                // three packets before bob joins and asks for playback.
                Assert.NotNull(alice.Receive<AckPacket>(a => a.AckId == second.PacketId + 1));

                using (var bob = new CodecClient(host.WhiteboardPort, 2))
                {
                    Assert.NotNull(bob.ReceiveCommand(Command.ConnectionEstablished));
                    bob.Send(new PlaybackPacket(DateTime.UtcNow.Ticks, 500));

                    Assert.Equal("0,alice|~|second", bob.Receive<TextPacket>().Text);
                    // A second receive must time out after 10 s or hit a close, which shows that
                    // only one text item was played back.
                    Assert.Null(bob.Receive<TextPacket>());
                }
            }
        }

        [Fact]
        public void UnknownUserIsRefused()
        {
            using (var host = StartHostWithTwoUsersOfOneGroup())
            using (var stranger = new CodecClient(host.LocationPort, 99))
            {
                // User 99 has no Users row. The null result alone could be a timeout, so the
                // Closed check confirms that the server dropped the connection.
                Assert.Null(stranger.ReceiveCommand(Command.ConnectionEstablished));
                Assert.True(stranger.Closed);
            }
        }

        [Fact]
        public void LicenceThatCannotBeReadRefusesConnections()
        {
            using (var host = StartHostWithTwoUsersOfOneGroup())
            {
                // A stored licence that does not decrypt counts as expired. The server checks it
                // at its housekeeping, every 30 s.
                host.Execute("INSERT INTO WebsiteSettings (Auth1, Auth2) VALUES (@p0, @p1)", "unreadable", "");

                // The 50 s window covers at least one 30 s housekeeping pass. An attempt that is
                // not refused waits up to 10 s for ConnectionRefused (ConnectionEstablished is
                // skipped), then pauses 2 s before a new client tries again.
                var until = DateTime.UtcNow.AddSeconds(50);
                var refused = false;
                while (!refused && DateTime.UtcNow < until)
                {
                    using (var alice = new CodecClient(host.LocationPort, 1))
                    {
                        refused = alice.ReceiveCommand(Command.ConnectionRefused) != null;
                    }
                    if (!refused)
                    {
                        Thread.Sleep(2000);
                    }
                }

                Assert.True(refused);
            }
        }
    }
}
