/*
 * Exposes, read-only, the user id a packet carries; TextPacket implements it.
 */
namespace Garvelin.ThunderCloud.LiveComms.CommsPacket
{
    public interface IOnBehalfOfUserPacket
    {
        int UserId { get; }
    }
}
