/*
 * Single-byte codes for connection, group, deletion, playback and secure-connection commands. The
 * values run 0 to 15, then 20 and 21, so 16 to 19 are unassigned.
 */
namespace Garvelin.ThunderCloud.LiveComms.CommsPacket
{
	public enum Command : byte
    {
		Connect							= 0x00,
		Disconnect						= 0x01,
		Ping							= 0x02,
		PingResponse					= 0x03,
		DeleteByUser					= 0x04,
		DeleteAll						= 0x05,
		ConnectionEstablished			= 0x06,
		ConnectionRefused				= 0x07,
		DeleteAllText					= 0x08,
		UserDisconnected				= 0x09,
		DeletePrivateText				= 10,
		OrbatUpdated					= 11,
		Test							= 12,
		GroupChanged 					= 13,
		GroupInviteArrived 				= 14,
		
		// Secure Connection Commands
		
		SecureConnect					= 20,
		UpdateToken				   		= 21,

		// Annotation playback

		CompleteLiveAnnotationPlayback	= 15
    }
}
