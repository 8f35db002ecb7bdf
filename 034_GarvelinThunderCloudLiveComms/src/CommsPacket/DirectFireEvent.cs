/*
 * Serializes a direct-fire record into a byte buffer and reads it back. The record holds a shooter
 * id, a target id and an event type. CopyTo and FromBytes use the same field order, and both
 * advance the shared offset past what they handle. Expiry is set by neither, so it never travels
 * in the bytes.
 */
using System;

namespace Garvelin.ThunderCloud.LiveComms.CommsPacket
{
    public class DirectFireEvent
    {
        public ushort ShooterId { get; set; }   
        public ushort TargetId { get; set; }
        public byte EventType { get; set; }
        public DateTime Expiry { get; set; }
        
        public DirectFireEvent(ushort shooter, ushort target, byte eventType)
        {
            ShooterId = shooter;
            TargetId = target;
            EventType = eventType;
        }

        public void CopyTo(byte[] buffer, ref int offset)
        {
            Packet.CopyToBuffer(buffer, ref offset, ShooterId);
            Packet.CopyToBuffer(buffer, ref offset, TargetId);
            Packet.CopyToBuffer(buffer, ref offset, EventType);
        }

        public static DirectFireEvent FromBytes(byte[] buffer, ref int offset)
        {
            ushort shooterId = Packet.ToUshort(buffer, ref offset);
            ushort targetId = Packet.ToUshort(buffer, ref offset);
            byte eventType = Packet.ToByte(buffer, ref offset);

            return new DirectFireEvent(shooterId, targetId, eventType);
        }

        public static int GetSize()
        {
            // Two ushort ids plus one event-type byte, matching the fields CopyTo writes.
            return 2 + 2 + 1; // 5
        }
    }
}
