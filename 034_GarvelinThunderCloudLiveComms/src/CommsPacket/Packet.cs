/*
 * Defines the abstract base of every binary packet and the byte code that names each packet type.
 * Every binary form begins with a 9-byte header: the PacketType byte, then the 8-byte PacketId.
 * BaseToBytes writes that header, GetPacketId reads the id back, and PacketFromBytes reads the
 * first byte. PacketFromBytes then passes the whole array to the matching subclass's FromBytes,
 * which reads its own body from offset 9. The static helpers read or write one value at a ref
 * offset and advance it, so a caller can walk a buffer field by field.
 */
using System;
using System.Text.Json.Serialization;
using Garvelin.ThunderCloud.LiveComms.CommsPacket;

namespace Garvelin.ThunderCloud.LiveComms.CommsPacket
{
    // The JsonDerivedType list lets System.Text.Json serialise a Packet reference polymorphically,
    // tagging each listed subclass with its name as the type discriminator. A subclass that must
    // round-trip as JSON through a Packet reference needs an entry here.
    [Serializable]
    [JsonDerivedType(typeof(AckPacket), "AckPacket")]
    [JsonDerivedType(typeof(GarvelinTrackerLocationPacket), "GarvelinTrackerLocationPacket")]
    [JsonDerivedType(typeof(AnnotationPacket), "AnnotationPacket")]
    [JsonDerivedType(typeof(AwesInitPacket), "AwesInitPacket")]
    [JsonDerivedType(typeof(AwesClearAreaWeaponsPacket), "AwesClearAreaWeaponsPacket")]
    [JsonDerivedType(typeof(CommandPacket), "CommandPacket")]
    [JsonDerivedType(typeof(AwesControlMeasureDeletePacket), "AwesControlMeasureDeletePacket")]
    [JsonDerivedType(typeof(AwesControlMeasurePacket), "AwesControlMeasurePacket")]
    [JsonDerivedType(typeof(DeleteAllAnnotationsPacket), "DeleteAllAnnotationsPacket")]
    [JsonDerivedType(typeof(DeletePacket), "DeletePacket")]
    [JsonDerivedType(typeof(AwesDirectFirePacket), "AwesDirectFirePacket")]
    [JsonDerivedType(typeof(GroupInvitePacket), "GroupInvitePacket")]
    [JsonDerivedType(typeof(AwesGroupOrgPacket), "AwesGroupOrgPacket")]
    [JsonDerivedType(typeof(AwesIndirectFirePacket), "AwesIndirectFirePacket")]
    [JsonDerivedType(typeof(LinePacket), "LinePacket")]
    [JsonDerivedType(typeof(LinePacket2), "LinePacket2")]
    [JsonDerivedType(typeof(LocationPacket), "LocationPacket")]
    [JsonDerivedType(typeof(AwesNbcMissionPacket), "AwesNbcMissionPacket")]
    [JsonDerivedType(typeof(NotificationPacket), "NotificationPacket")]
    [JsonDerivedType(typeof(PlaybackAnnotationPacket), "PlaybackAnnotationPacket")]
    [JsonDerivedType(typeof(PlaybackAnnotationPacket2), "PlaybackAnnotationPacket2")]
    [JsonDerivedType(typeof(PlaybackPacket), "PlaybackPacket")]
    [JsonDerivedType(typeof(AwesPlayerOrgPacket), "AwesPlayerOrgPacket")]
    [JsonDerivedType(typeof(AwesPlayerStatusPacket), "AwesPlayerStatusPacket")]
    [JsonDerivedType(typeof(AwesReinitialisePacket), "AwesReinitialisePacket")]
    [JsonDerivedType(typeof(RoutePacket), "RoutePacket")]
    [JsonDerivedType(typeof(SierraPacket), "SierraPacket")]
    [JsonDerivedType(typeof(TextPacket), "TextPacket")]
    [JsonDerivedType(typeof(TextPacket2), "TextPacket2")]
    [JsonDerivedType(typeof(SecureCommandPacket), "SecureCommandPacket")]
    public abstract class Packet
    {
        // Subclasses return the exact byte length ToBytes produces, including the 9-byte header.
        public abstract int GetSize();

        public abstract byte[] ToBytes();

        // Written as the first byte of the binary form; PacketFromBytes uses it to choose the
        // subclass.
        public PacketType PacketType { get; set; }

        public long PacketId { get; set; }

        protected Packet()
        {
        }

        public static int GetBaseSize()
        {
            // 1 byte for type, 8 bytes for packet id
            return 9;
        }

        // Writes the header at offset and returns the offset just after it, for example 0 becomes
        // 9, and subclasses keep writing from the returned value. BitConverter is used, so
        // PacketId's byte order is the host's.
        public int BaseToBytes(byte[] bytes, int offset)
        {
            bytes[offset] = (byte)this.PacketType;
            offset++;

            BitConverter.GetBytes(PacketId).CopyTo(bytes, offset);
            offset += 8;

            return offset;
        }

        // Reads from the fixed position 1, so it assumes the header sits at the very start of the
        // array.
        public static long GetPacketId(byte[] bytes)
        {
            return BitConverter.ToInt64(bytes, 1);
        }

        // Returns null for an empty array or an unrecognised type byte, logging a message in
        // either case; otherwise the subclass parser receives the whole array, header included.
        public static Packet PacketFromBytes(byte[] data)
        {
            Packet packet = null;

            if (data.Length == 0)
            {
                Console.WriteLine("Packet length is 0");
                return packet;
            }

            // The cast accepts any byte, so a value with no enum member falls through to the
            // default branch.
            PacketType type = (PacketType)data[0];

            switch (type)
            {
                case PacketType.Command:
                    packet = CommandPacket.FromBytes(data);
                    break;
                case PacketType.SecureCommand:
                    packet = SecureCommandPacket.FromBytes(data);
                    break;
                case PacketType.Playback:
                    packet = PlaybackPacket.FromBytes(data);
                    break;
                case PacketType.PlaybackAnnotation:
                    packet = PlaybackAnnotationPacket.FromBytes(data);
                    break;
                case PacketType.PlaybackAnnotation2:
                    packet = PlaybackAnnotationPacket2.FromBytes(data);
                    break;
                case PacketType.Line:
                    packet = LinePacket.FromBytes(data);
                    break;
                case PacketType.Line2:
                    packet = LinePacket2.FromBytes(data);
                    break;
                case PacketType.Text:
                    packet = TextPacket.FromBytes(data);
                    break;
                case PacketType.Location:
                    packet = LocationPacket.FromBytes(data);
                    break;
                case PacketType.Delete:
                    packet = DeletePacket.FromBytes(data);
                    break;
                case PacketType.Ack:
                    packet = AckPacket.FromBytes(data);
                    break;
                case PacketType.Annotation:
                    packet = AnnotationPacket.FromBytes(data);
                    break;
                case PacketType.DeleteAnnotation:
                    packet = DeleteAllAnnotationsPacket.FromBytes(data);
                    break;
                case PacketType.AwesPlayerOrg:
                    packet = AwesPlayerOrgPacket.FromBytes(data);
                    break;
                case PacketType.AwesGroupOrg:
                    packet = AwesGroupOrgPacket.FromBytes(data);
                    break;
                case PacketType.AwesInit:
                    packet = AwesInitPacket.FromBytes(data);
                    break;
                case PacketType.Route:
                    packet = RoutePacket.FromBytes(data);
                    break;
                case PacketType.Text2:
                    packet = TextPacket2.FromBytes(data);
                    break;
                case PacketType.Reinitialise:
                    // Some parsers take a start offset, and passing 0 makes them begin at the
                    // start of the array like the others.
                    packet = AwesReinitialisePacket.FromBytes(data, 0);
                    break;
                case PacketType.DirectFire:
                    packet = AwesDirectFirePacket.FromBytes(data, 0);
                    break;
                case PacketType.IndirectFire:
                    packet = AwesIndirectFirePacket.FromBytes(data);
                    break;
                case PacketType.ObstacleOrMinefield:
                    packet = AwesObstaclePacket.FromBytes(data);
                    break;
                case PacketType.NbcMission:
                    packet = AwesNbcMissionPacket.FromBytes(data);
                    break;
                case PacketType.ControlMeasure:
                    packet = AwesControlMeasurePacket.FromBytes(data);
                    break;
                case PacketType.DeleteMeasure:
                    packet = AwesControlMeasureDeletePacket.FromBytes(data);
                    break;
                case PacketType.PlanName:
                    packet = AwesPlanNamePacket.FromBytes(data);
                    break;
                case PacketType.PlayerStatus:
                    packet = AwesPlayerStatusPacket.FromBytes(data);
                    break;
                case PacketType.GarvelinTrackerLocation:
                    packet = GarvelinTrackerLocationPacket.FromBytes(data);
                    break;
                case PacketType.GroupInvite:
                    packet = GroupInvitePacket.FromBytes(data);
                    break;
                case PacketType.SierraModem:
                    packet = SierraPacket.FromBytes(data);
                    break;
                case PacketType.Notification:
                    packet = NotificationPacket.FromBytes(data);
                    break;
                case PacketType.ClearAreaWeapons:
                    packet = AwesClearAreaWeaponsPacket.FromBytes(data, 0);
                    break;
                case PacketType.Location2:
                    packet = LocationPacket2.FromBytes(data);
                    break;
                // Types that have no case here, such as G4sLocation and FlightCellTracker, also
                // land in this branch and produce null.
                default:
                    Console.WriteLine("Unknown packet type {0}", type);
                    break;
            }

            return packet;
        }

        // Returns exactly size bytes: shorter data is padded with 32 (ASCII space) and longer data
        // is truncated. Example: data {65, 66} with size 4 gives {65, 66, 32, 32}.
        public static byte[] GetSafeArray(byte[] data, int size)
        {
            byte[] result = new byte[size];

            for (int i = 0; i < size; i++)
            {
                if (i < data.Length)
                {
                    result[i] = data[i];
                }
                else
                {
                    // pad with spaces
                    result[i] = 32;
                }
            }

            return result;
        }

        // These readers return the value at offset and move offset past it: 2 bytes for ushort, 4
        // for int, 1 for byte and count for an array. Successive calls therefore read consecutive
        // fields.
        public static ushort ToUshort(byte[] data, ref int offset)
        {
            ushort value = BitConverter.ToUInt16(data, offset);
            offset += 2;
            return value;
        }

        public static int ToInt(byte[] data, ref int offset)
        {
            int value = BitConverter.ToInt32(data, offset);
            offset += 4;
            return value;
        }

        public static byte ToByte(byte[] data, ref int offset)
        {
            return data[offset++];
        }

        public static byte[] ToArray(byte[] data, ref int offset, int count)
        {
            byte[] result = new byte[count];
            Buffer.BlockCopy(data, offset, result, 0, count);
            offset += count;
            return result;
        }

        // Writes obj at offset, advances offset and returns the number of bytes written. Matching
        // is on the exact boxed type, so only byte, ushort, int and byte[] are accepted and
        // anything else throws ApplicationException. A number boxed as int always takes 4 bytes,
        // so cast to ushort or byte first to get the narrower width.
        public static int CopyToBuffer(byte[] buffer, ref int offset, object obj)
        {
            int size = 0;

            if (obj is byte)
            {
                buffer[offset] = (byte)obj;
                size = 1;
            }
            else if (obj is ushort)
            {
                BitConverter.GetBytes((ushort)obj).CopyTo(buffer, offset);
                size = 2;
            }
            else if (obj is int)
            {
                BitConverter.GetBytes((int)obj).CopyTo(buffer, offset);
                size = 4;
            }
            else if (obj is byte[])
            {
                byte[] array = (byte[])obj;
                Buffer.BlockCopy(array, 0, buffer, offset, array.Length);
                size = array.Length;
            }
            else
            {
                throw new ApplicationException("Unsupported data type " + obj.GetType());
            }

            offset += size;
            return size;
        }
    }

	/// <summary>
	/// Codes written as the first byte of every packet and mapped back to subclasses by
	/// PacketFromBytes; changing a value breaks decoding of bytes produced with the old one.
	/// </summary>
	public enum PacketType : byte
    {
        Command = 0x00,
        Line    = 0x01,
        Playback = 0x02,
        Text    = 0x03,
        Location = 0x04,
        Delete = 0x05,
        Ack = 0x06,
        Annotation = 0x07,
        PlaybackAnnotation = 0x08,
        DeleteAnnotation = 0x09,
        AwesPlayerOrg = 0x0a,
        AwesGroupOrg =  0x0b,
        AwesInit = 0x0c,
        Route = 0x0d,
        Text2 = 0x0e,
        DirectFire = 0x0f,
        Reinitialise = 0x10,
        IndirectFire = 0x11,
        ObstacleOrMinefield = 0x12,
        NbcMission = 0x13,
        ControlMeasure = 0x14,
        DeleteMeasure = 0x15,
        PlanName  = 0x16,
        PlayerStatus = 0x17,
        /// <summary>
        /// Keeps code 0x18 reserved even though it is marked unused; PacketFromBytes has no case
        /// for it.
        /// </summary>
        [Obsolete("Not Used")]
        G4sLocation = 0x18,
        GarvelinTrackerLocation = 0x19,
		GroupInvite = 0x1a,
		SierraModem = 0x1b,
        Line2 = 0x1c,
        Notification = 0x1d,
        FlightCellTracker = 0x1e,
        ClearAreaWeapons = 0x1f,
        Location2 = 0x20,
        PlaybackAnnotation2 = 0x21,
        
		/// <summary>
		/// Jumps to 0x28, leaving 0x22 to 0x27 unassigned.
		/// </summary>
		SecureCommand	= 0x28
    }
}
