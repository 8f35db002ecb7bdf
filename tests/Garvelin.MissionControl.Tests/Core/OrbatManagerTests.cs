/*
 * Feeds encoded feed packets to OrbatManager.ProcessPacket and checks the ORBAT and the
 * situational data. Every packet is first turned into bytes and parsed back by Received, so it
 * goes through the same encode and decode as a live one. The tests cover a control measure added
 * then deleted, a group and a player joined into the group and force tree, filter state passed
 * from a sole subgroup to its parent, and a CSV platform lookup loaded into two symbol libraries.
 * All of them share OrbatManager.Instance, so each uses its own group, player or plan ids.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Garvelin.Core;
using Garvelin.ThunderCloud.LiveComms.CommsPacket;
using Xunit;

namespace Garvelin.MissionControl.Tests.Core
{
    /// <summary>
    /// The AWES feed's packets, as they arrive (encoded and decoded by the codec), applied to the
    /// ORBAT and the situational data through OrbatManager.ProcessPacket.
    /// </summary>
    public class OrbatManagerTests
    {
        /// <summary>
        /// A fixed-length text field of the feed, padded with zero bytes.
        /// </summary>
        private static byte[] Field(string text, int length)
        {
            // Bytes past the UTF-8 text stay zero; CopyTo throws if the text is longer than the
            // field.
            var field = new byte[length];
            Encoding.UTF8.GetBytes(text).CopyTo(field, 0);
            return field;
        }

        private static Packet Received(Packet packet)
        {
            // A round trip through the wire format: ToBytes, then PacketFromBytes.
            return Packet.PacketFromBytes(packet.ToBytes());
        }

        [Fact]
        public void ControlMeasurePacketAddsAMeasureAndTheDeletePacketRemovesIt()
        {
            var data = OrbatManager.Instance.SituationalData;
            // A plan id from 7100 to 7199, since Next(100) gives 0 to 99, so this measure is
            // unlikely to match one already held by the shared singleton.
            int planId = 7100 + new Random().Next(100);
            // A circle of radius 1500 with one vertex. Going by the assertions below, vertex
            // coordinates are degrees times ten million: 515000000 reads back as 51.5 and
            // -12500000 as -1.25.
            var circle = new AwesControlMeasureData(planId, ControlMeasureCommands.CIRCLE, 1, 2, 0, 0, 0, 0x0000FF, 0, 0, 0, 1, 0, 0,
                new ControlMeasureExtensionCircle(1500), new[] { new AwesVertex(515000000, -12500000) });

            OrbatManager.Instance.ProcessPacket(Received(new AwesControlMeasurePacket(1, circle)));

            var measure = data.ControlMeasures.Data.Single(m => m.PlanId == planId);
            Assert.Equal(4, measure.Command);
            Assert.Equal(1500, measure.Extension.Radius);
            // Compared to four decimal places, since the decoded coordinates are floats.
            Assert.Equal(51.5f, measure.Verticies[0].Lat, 4);
            Assert.Equal(-1.25f, measure.Verticies[0].Lon, 4);

            // The delete packet carries only the plan id, which is how it finds the measure to
            // remove.
            OrbatManager.Instance.ProcessPacket(Received(new AwesControlMeasureDeletePacket(2, planId)));

            Assert.DoesNotContain(data.ControlMeasures.Data, m => m.PlanId == planId);
        }

        [Fact]
        public void GroupAndPlayerPacketsBuildTheOrbatTree()
        {
            ushort groupId = 900, playerId = 4321;
            // The last argument is a parent group id: 0 here, while the platoon in the next test
            // passes companyId.
            var group = new AwesGroupOrgData(groupId, Field("1 Platoon", AwesGroupOrgData.GroupNameLength), (byte)ForceType.FRIENDLY, 0x0000FF, 0);
            // groupId ties the player to the group above; 12 is passed as the player's symbol.
            var player = new AwesPlayerOrgData(playerId, Field("Blue", AwesPlayerOrgData.ForceNameLength), (byte)ForceType.FRIENDLY, 0x0000FF, groupId,
                (byte)PlatformType.VEHICLE, 12, Field("A1", AwesPlayerOrgData.CallsignLength), 1);

            // The group packet is processed before the player packet that names it.
            OrbatManager.Instance.ProcessPacket(Received(new AwesGroupOrgPacket(1, new[] { group })));
            OrbatManager.Instance.ProcessPacket(Received(new AwesPlayerOrgPacket(2, new[] { player })));

            var orbatGroup = OrbatManager.Instance.GetGroup(groupId);
            Assert.Equal("1 Platoon", orbatGroup.Name);
            var orbatPlayer = OrbatManager.Instance.GetPlayer(playerId);
            Assert.Equal("A1", orbatPlayer.Callsign);
            // The very player object returned by GetPlayer is the only entry in the group's
            // Players.
            Assert.Same(orbatPlayer, orbatGroup.Players.Single());
            // The player is also listed under its force, FRIENDLY.
            Assert.Contains(orbatPlayer, OrbatManager.Instance.Orbat.GetForce((byte)ForceType.FRIENDLY).Players);
        }

        [Fact]
        public void AGroupWithoutPlayersIsFilteredWhenItsOnlySubgroupIs()
        {
            ushort companyId = 910, platoonId = 911;
            var company = new AwesGroupOrgData(companyId, Field("A Company", AwesGroupOrgData.GroupNameLength), (byte)ForceType.FRIENDLY, 0x0000FF, 0);
            var platoon = new AwesGroupOrgData(platoonId, Field("2 Platoon", AwesGroupOrgData.GroupNameLength), (byte)ForceType.FRIENDLY, 0x0000FF, companyId);
            // Both groups come in one packet, and the platoon names the company as its parent.
            OrbatManager.Instance.ProcessPacket(Received(new AwesGroupOrgPacket(1, new[] { company, platoon })));

            // Only the subgroup is filtered; the company gets its state from it.
            OrbatManager.Instance.GetGroup(platoonId).FilterState = TriState.True;

            Assert.Equal(TriState.True, OrbatManager.Instance.GetGroup(companyId).FilterState);
        }

        [Fact]
        public void ThePlatformLookupNamesEachPlatformThatSharesASymbol()
        {
            var file = Path.GetTempFileName();
            // A header row and two platforms, 301 and 302, sharing symbol 12.
            File.WriteAllLines(file, new[] { "Code,Symbol,Kind,Role,Platform name,Platform", "V,12,Land,Recce,Jackal,301", "V,12,Land,Recce,Foxhound,302" });
            var awes = new AwesSymbolLibrary();
            var torvavan = new TorvavanSymbolLibrary();
            awes.LoadLookup(file);
            torvavan.LoadLookup(file);
            // Deleted once both libraries have loaded it, so each load has finished reading the
            // file.
            File.Delete(file);

            // Both libraries map 302 to its own name, and Torvavan also keeps 301, so the shared
            // symbol does not reduce the lookup to one name.
            Assert.Equal("Foxhound", awes.GetPlatformName(302));
            Assert.Equal("Foxhound", torvavan.GetPlatformName(302));
            Assert.Equal("Jackal", torvavan.GetPlatformName(301));
        }
    }
}
