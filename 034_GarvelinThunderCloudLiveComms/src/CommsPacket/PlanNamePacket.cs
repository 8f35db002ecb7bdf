/*
 * Frames one PlanNameData record as a Packet of type PlanName. Its size varies with the name, so
 * ToBytes allocates the header size plus 5 plus the name length. It then writes the header
 * followed by the record. FromBytes reads the packet id and parses the record from just past the
 * header.
 */
using System;
using System.Collections.Generic;

namespace Garvelin.ThunderCloud.LiveComms.CommsPacket
{
    public class PlanNamePacket : Packet
    {
        public PlanNamePacket(Int64 packetId, PlanNameData planName)
        {
            this.PacketId = packetId;
            this.PacketType = PacketType.PlanName;
            this.PlanNameData = planName;
        }

        public PlanNameData PlanNameData { get; private set; }

        public override int GetSize()
        {
            return GetBaseSize() + PlanNameData.GetSize();
        }

        public override byte[] ToBytes()
        {
            byte[] buffer = new byte[GetSize()];
            int offset = 0;
            offset = base.BaseToBytes(buffer, offset);
            this.PlanNameData.CopyTo(buffer, offset);
            return buffer;
        }

        public static PlanNamePacket FromBytes(byte[] buffer)
        {
            // The record's own length byte tells FromBytes how many name bytes to read.
            int offset = Packet.GetBaseSize();
            Int64 packetId = Packet.GetPacketId(buffer);
            var planName = Garvelin.ThunderCloud.LiveComms.CommsPacket.PlanNameData.FromBytes(buffer, ref offset);
            return new PlanNamePacket(packetId, planName);
        }
    }
}
