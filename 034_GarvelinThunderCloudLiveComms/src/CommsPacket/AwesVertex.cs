/*
 * Defines two small records, a vertex of two int coordinates and a direct-fire event of shooter,
 * target and event type. Both are written into and read from packet buffers field by field through
 * Packet's helpers, which advance a shared offset. Each GetSize gives the byte count of the fields
 * it writes. AwesVertex can also be read from a raw frame with the big-endian AwesPacket.ToInt.
 */
using System;

namespace Garvelin.ThunderCloud.LiveComms.CommsPacket
{
    public class AwesVertex
    {
        public int Lat { get; set; }
        public int Lon { get; set; }

        public AwesVertex(int vLat, int vLon)
        {
            Lat = vLat;
            Lon = vLon;
        }

        public void CopyToBuffer(byte[] buffer, ref int offset)
        {
            Packet.CopyToBuffer(buffer, ref offset, Lat);
            Packet.CopyToBuffer(buffer, ref offset, Lon);
        }

        public static AwesVertex FromBytes(byte[] buffer, ref int offset)
        {
            int lat = Packet.ToInt(buffer, ref offset);
            int lon = Packet.ToInt(buffer, ref offset);
            return new AwesVertex(lat, lon);
        }

        /// <summary>
        /// Takes offset by value, so the caller's offset does not move; step it by GetSize() to
        /// read the next vertex.
        /// </summary>
        public static AwesVertex FromRawBytes(byte[] buffer, int offset)
        {
            int vLat = AwesPacket.ToInt(buffer, offset);
            offset += 4;
            int vLon = AwesPacket.ToInt(buffer, offset);
            offset += 4;
            return new AwesVertex(vLat, vLon);
        }

        /// <summary>
        /// Returns the size in bytes for packet, pts coordinates are 2 int values each int is 4 bytes = 8
        /// </summary>
        /// <returns></returns>
        public static int GetSize() { return 4 * 2; }

        /// <summary>
        /// Reads pointCount vertices back to back from the start of data; a count of 0 gives an
        /// empty array.
        /// </summary>
        public static AwesVertex[] ArrayFromBytes(byte[] data, int pointCount)
        {
            AwesVertex[] pts = new AwesVertex[pointCount];
            int offset = 0;
            for (int i = 0; i < pointCount; i++)
            {
                pts[i] = AwesVertex.FromBytes(data, ref offset);
            }
            return pts;
        }
    }

    public class AwesDirectFireEvent
    {
        public ushort ShooterId { get; set; }
        public ushort TargetId { get; set; }
        public byte EventType { get; set; }
        /// <summary>
        /// Expiry is neither written by CopyToBuffer nor set by FromBytes.
        /// </summary>
        public DateTime Expiry { get; set; }

        public AwesDirectFireEvent(ushort shooter, ushort target, byte eventType)
        {
            ShooterId = shooter;
            TargetId = target;
            EventType = eventType;
        }

        public void CopyToBuffer(byte[] buffer, ref int offset)
        {
            Packet.CopyToBuffer(buffer, ref offset, ShooterId);
            Packet.CopyToBuffer(buffer, ref offset, TargetId);
            Packet.CopyToBuffer(buffer, ref offset, EventType);
        }

        public static AwesDirectFireEvent FromBytes(byte[] buffer, ref int offset)
        {
            ushort shooter = Packet.ToUshort(buffer, ref offset);
            ushort target = Packet.ToUshort(buffer, ref offset);
            byte type = Packet.ToByte(buffer, ref offset);
            return new AwesDirectFireEvent(shooter, target, type);
        }

        /// <summary>
        /// Two ushort ids of 2 bytes each plus one event-type byte.
        /// </summary>
        public static int GetSize() { return 5; }
    }
}
