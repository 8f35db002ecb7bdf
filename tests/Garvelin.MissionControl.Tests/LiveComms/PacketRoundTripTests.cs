/*
 * Encodes one instance of each packet type with ToBytes, decodes the bytes with
 * Packet.PacketFromBytes, and requires the decoded packet to have the same runtime type,
 * PacketType and id and to re-encode to identical bytes. A second test decodes fixed-width name
 * fields that are shorter than their width. It then checks that the fields written after them
 * still read back with their values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Garvelin.ThunderCloud.LiveComms.CommsPacket;
using Xunit;

namespace Garvelin.MissionControl.Tests.LiveComms
{
    /// <summary>
    /// The client build's packet codec: every packet type Packet.PacketFromBytes knows comes back
    /// from its own bytes as the same type with the same bytes.
    /// </summary>
    public class PacketRoundTripTests
    {
        /// <summary>
        /// The fixed id lets each decoded PacketId be compared with a constant. Delete and ack
        /// packets use Id - 1 as the id they refer to.
        /// </summary>
        private const long Id = 636000000000000001;

        /// <summary>
        /// The AWES and tracker constructors take names and identifiers as raw bytes, not strings.
        /// </summary>
        private static byte[] Ascii(string text) => Encoding.ASCII.GetBytes(text);

        public static IEnumerable<object[]> Packets()
        {
            var line = new List<LinePoint> { new LinePoint(51.5f, -0.1f), new LinePoint(51.6f, -0.2f) };
            var vertices = new[] { new AwesVertex(515000, -1000), new AwesVertex(516000, -2000) };

            var packets = new Packet[]
            {
                new CommandPacket(Id, Command.Connect, 42),
                new SecureCommandPacket(Id, Command.SecureConnect, 42, "token"),
                new PlaybackPacket(Id, 500),
                new PlaybackAnnotationPacket(Id, 20, "0CC175B9C0F1B6A831C399E269772661"),
                new PlaybackAnnotationPacket2(Id, 20, "0CC175B9C0F1B6A831C399E269772661", 1),
                new LinePacket(Id, 42, 2, 0xFF0000FF, 1.5f, 51.6f, 51.5f, -0.2f, -0.1f, 2, line),
                new LinePacket2(Id, 42, 2, 0xFF0000FF, 0x00FF00FF, 1.5f, 51.6f, 51.5f, -0.2f, -0.1f, 2, line, 3, true, false, true, 4),
                new TextPacket(Id, 42, "1,alice|~|hello"),
                new TextPacket2(Id, 42, 7, "1,alice|~|hi bob"),
                new LocationPacket(Id, 42, 51.5f, -0.12f, 300, 90f, 25f, 3),
                new LocationPacket2(Id, 42, 51.5f, -0.12f, 300, 90f, 25f, 3, 1),
                new DeletePacket(Id, Id - 1),
                new AckPacket(Id, Id - 1),
                new AnnotationPacket(Id, 42, "0CC175B9C0F1B6A831C399E269772661", 1, 0xFF0000FF, 2f, 10f, 90f, 5f, 80f, 2,
                    new List<AnnotationPoint> { new AnnotationPoint(10f, 20f), new AnnotationPoint(30f, 40f) }),
                new DeleteAllAnnotationsPacket(Id, "0CC175B9C0F1B6A831C399E269772661"),
                new AwesPlayerOrgPacket(Id, new[] { new AwesPlayerOrgData(5, Ascii("BLUE"), 1, 0x0000FF, 2, 3, 77, Ascii("A1"), 1) }),
                new AwesGroupOrgPacket(Id, new[] { new AwesGroupOrgData(2, Ascii("1 PLATOON"), 1, 0x0000FF, 1) }),
                new AwesInitPacket(Id, 0),
                new RoutePacket(Id, 7),
                new AwesReinitialisePacket(Id),
                new AwesDirectFirePacket(Id, new[] { new AwesDirectFireEvent(5, 9, 2) }),
                new AwesIndirectFirePacket(Id, new AwesIndirectFireData(3, Ascii("RED"), 0xFF0000, Ascii("IF3"), 1, 2, 1, 515000, -1000, 1600, 200, 100)),
                new AwesObstaclePacket(Id, new AwesObstacleData(4, Ascii("RED"), 0xFF0000, Ascii("OB4"), 1, 1, 2, 515000, -1000, 800, 50, 60,
                    515100, -1100, 515200, -1200, 515300, -1300, 515400, -1400, 515500, -1500)),
                new AwesNbcMissionPacket(Id, new AwesNbcMissionData(6, 1, 2, 0x00FF00, 1, 2, 515000, -1000, vertices)),
                new AwesControlMeasurePacket(Id, new AwesControlMeasureData(8, 3, 2, 1, 90, 1, 0, 0x0000FF, 0, 1, 10, 1, 2, 0,
                    new ControlMeasureExtensionArc(10, 80, 500, 1), vertices)),
                new AwesControlMeasureDeletePacket(Id, 8),
                new AwesPlanNamePacket(Id, new AwesPlanNameData(9, 4, Ascii("PLAN"))),
                new AwesPlayerStatusPacket(Id, 5, 51.5f, -0.12f, 120f, 45f, 3f, 1, 0, 1),
                new GarvelinTrackerLocationPacket(Id, 11, Ascii("356938035643809"), 51.5f, -0.12f, 180f, 12f),
                new GroupInvitePacket(Id, 3, 42, 7, true),
                new SierraPacket(Id, 12, Ascii("000000356938035643809"), 51.5f, -0.12f, 150f, 270f, 8f),
                new NotificationPacket(Id, 42, NotificationType.UserAliasChanged, 7, "bob"),
                new AwesClearAreaWeaponsPacket(Id),
            };

            // Each row pairs the PacketType name with the packet, so the theory's cases are
            // labelled by type.
            return packets.Select(p => new object[] { p.PacketType.ToString(), p });
        }

        [Theory]
        [MemberData(nameof(Packets))]
        public void PacketComesBackFromItsBytes(string type, Packet packet)
        {
            var bytes = packet.ToBytes();

            var decoded = Packet.PacketFromBytes(bytes);

            Assert.NotNull(decoded);
            // IsType requires the exact class, so decoding a subtype such as LinePacket2 as its
            // base type would fail.
            Assert.IsType(packet.GetType(), decoded);
            Assert.Equal(packet.PacketType, decoded.PacketType);
            Assert.Equal(Id, decoded.PacketId);
            // Equal re-encoded bytes show that decoding kept every field ToBytes writes, including
            // ones with no assertion of their own.
            Assert.Equal(bytes, decoded.ToBytes());
        }

        [Fact]
        public void NamesShorterThanTheirFieldLeaveTheFollowingFieldsInPlace()
        {
            // The local helper encodes, decodes and casts back to the expected packet type in one
            // step.
            T Decoded<T>(Packet packet) where T : Packet => (T)Packet.PacketFromBytes(packet.ToBytes());

            // "BLUE" and "A1" are shorter than their fields. Colour lies after the first name and
            // Instrumentation is the last field; Instrumentation is set to 9 here (the theory row
            // uses 1) so a shifted read would show.
            var player = Decoded<AwesPlayerOrgPacket>(new AwesPlayerOrgPacket(Id, new[] { new AwesPlayerOrgData(5, Ascii("BLUE"), 1, 0x0000FF, 2, 3, 77, Ascii("A1"), 9) })).PlayerOrgData[0];
            Assert.Equal(0x0000FF, player.Colour);
            Assert.Equal((byte)9, player.Instrumentation);
            // "1 PLATOON" is shorter than its field. ParentId, the last field, must still decode
            // as 1.
            var group = Decoded<AwesGroupOrgPacket>(new AwesGroupOrgPacket(Id, new[] { new AwesGroupOrgData(2, Ascii("1 PLATOON"), 1, 0x0000FF, 1) })).GroupOrgData[0];
            Assert.Equal(0x0000FF, group.Colour);
            Assert.Equal((ushort)1, group.ParentId);
            // V2, the last field after both names, must come back as 100.
            var fire = Decoded<AwesIndirectFirePacket>(new AwesIndirectFirePacket(Id, new AwesIndirectFireData(3, Ascii("RED"), 0xFF0000, Ascii("IF3"), 1, 2, 1, 515000, -1000, 1600, 200, 100))).IndirectFireData;
            Assert.Equal(0xFF0000, fire.Colour);
            Assert.Equal(100, fire.V2);
            var obstacle = Decoded<AwesObstaclePacket>(new AwesObstaclePacket(Id, new AwesObstacleData(4, Ascii("RED"), 0xFF0000, Ascii("OB4"), 1, 1, 2, 515000, -1000, 800, 50, 60,
                515100, -1100, 515200, -1200, 515300, -1300, 515400, -1400, 515500, -1500))).ObstacleData;
            // ForceColour follows the first name and V7Lon is the very last value, -1500.
            Assert.Equal(0xFF0000, obstacle.ForceColour);
            Assert.Equal(-1500, obstacle.V7Lon);
        }
    }
}
