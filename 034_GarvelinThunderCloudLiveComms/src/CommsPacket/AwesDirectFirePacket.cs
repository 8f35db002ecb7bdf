/*
 * Carries a list of direct fire events as a DirectFire packet: the base header, a one-byte event
 * count, then each event at its fixed size. FromBytes reverses ToBytes. FromTorvavanPacket builds
 * the same packet from an AwesPacket's raw Data and stamps it with the current UTC time as its id.
 */
using System;
using System.Linq;

namespace Garvelin.ThunderCloud.LiveComms.CommsPacket
{
    public class AwesDirectFirePacket : Packet
    {
        public AwesDirectFireEvent[] Events { get; set; }

        public AwesDirectFirePacket(long packetId, AwesDirectFireEvent[] events) 
        {
            PacketId = packetId;
            PacketType = PacketType.DirectFire;
            Events = events;
        }

        public override int GetSize()
        {
            // The extra 1 is the count byte written before the events.
            return GetBaseSize() + (Events.Count() * AwesDirectFireEvent.GetSize()) + 1;
        }

        public override byte[] ToBytes()
        {
            byte[] buffer = new byte[GetSize()];
            int offset = 0;

            offset = BaseToBytes(buffer, offset);

            // The count is cast to a byte, so it round-trips only for up to 255 events; 256 events
            // would write a count of 0 while GetSize still sizes the buffer for all 256.
            Packet.CopyToBuffer(buffer, ref offset, (byte)Events.Count());

            foreach(var e in Events)
            {
                e.CopyToBuffer(buffer, ref offset);
            }

            return buffer;
        }

        public static AwesDirectFirePacket FromBytes(byte[] data, int offset = 0)
        {
            offset += GetBaseSize();
            long packetId = GetPacketId(data);

            var count = ToByte(data, ref offset);
            var events = new AwesDirectFireEvent[count];

            for(int i = 0; i < count; i++)
            {
                events[i] = AwesDirectFireEvent.FromBytes(data, ref offset);
            }

            return new AwesDirectFirePacket(packetId, events);
        }

        public static AwesDirectFirePacket FromTorvavanPacket(AwesPacket awesPkt)
        {
            // Data[1] must be 0x06 or an ArgumentException is thrown; Data[2] is the event count.
            if (awesPkt.Data[1] != 0x06)
            {
                throw new ArgumentException("Bad packet id byte");
            }

            byte numEvents = awesPkt.Data[2];
            var events = new AwesDirectFireEvent[numEvents];
            // Events start at index 3 and take 5 bytes each (a ushort lat, a ushort lon and a byte
            // radius), so two events occupy indexes 3 to 12.
            int offset = 3;
            for (int i = 0; i < numEvents; i++)
            {
                ushort lat = AwesPacket.ToUshort(awesPkt.Data, offset);
                offset += 2;
                ushort lon = AwesPacket.ToUshort(awesPkt.Data, offset);
                offset += 2;
                byte radius = awesPkt.Data[offset++];

                events[i] = new AwesDirectFireEvent(lat, lon, radius);
            }

            // The packet id is the current UTC time in ticks, taken from the clock rather than
            // from the source packet.
            var now = DateTime.Now.ToUniversalTime();
            return new AwesDirectFirePacket(now.Ticks, events);
        }

    }
}
