/*
 * Carries a list of player organisation records after the shared Packet header: one count byte,
 * then each record at its fixed 32-byte width. ToBytes writes the header, the count and the
 * records in sequence, stepping by AwesPlayerOrgData.GetSize because CopyToBuffer does not return
 * an offset. FromBytes reads the count and decodes that many records one after another through a
 * shared ref offset.
 */
using System;
using System.Linq;

namespace Garvelin.ThunderCloud.LiveComms.CommsPacket
{
    public class AwesPlayerOrgPacket : Packet
    {
        public AwesPlayerOrgData[] PlayerOrgData { get; private set; }
        /// <summary>
        /// Set from the array length in the constructor but publicly settable. ToBytes writes this
        /// value while GetSize and the record loop use the array, so the two must agree for
        /// FromBytes to read back the same records.
        /// </summary>
        public byte PlayerCount { get; set; }

        public AwesPlayerOrgPacket(long packetId, AwesPlayerOrgData[] playerData)
        {
            PacketId = packetId;
            PacketType = PacketType.AwesPlayerOrg;

            PlayerOrgData = playerData;
            // The byte cast keeps only the low 8 bits, so 256 records give a count of 0.
            PlayerCount = (byte)playerData.Count();
        }

        public override int GetSize()
        {
            // For 3 players this is header + 32 * 3 + 1 count byte = header + 97 bytes.
            return
                GetBaseSize() +
                AwesPlayerOrgData.GetSize() * PlayerOrgData.Count() +
                1;
        }

        public override byte[] ToBytes()
        {
            var rawBytes = new byte[GetSize()];

            var offset = 0;
            offset = BaseToBytes(rawBytes, offset);

            Packet.CopyToBuffer(rawBytes, ref offset, PlayerCount);

            foreach (var data in PlayerOrgData)
            {
                data.CopyToBuffer(rawBytes, offset);
                offset += AwesPlayerOrgData.GetSize();
            }

            return rawBytes;
        }

        public static AwesPlayerOrgPacket FromBytes(byte[] buffer)
        {
            var offset = GetBaseSize();

            var packetId = GetPacketId(buffer);

            var count = ToByte(buffer, ref offset);

            var playerData = new AwesPlayerOrgData[count];
            for (var i = 0; i < count; i++)
            {
                playerData[i] = AwesPlayerOrgData.FromBytes(buffer, ref offset);
            }

            return new AwesPlayerOrgPacket(packetId, playerData);
        }
    }
}
