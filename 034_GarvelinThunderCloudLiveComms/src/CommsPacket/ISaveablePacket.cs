/*
 * Requires a readable and writable long PacketId, the same property Packet already declares.
 */
namespace Garvelin.ThunderCloud.LiveComms.CommsPacket
{
    public interface ISaveablePacket
    {
        long PacketId { get; set; }
    }
}
