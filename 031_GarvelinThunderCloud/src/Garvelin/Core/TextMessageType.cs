/*
 * Defines the categories of whiteboard text messages and the kinds of status change.
 */
using Garvelin.Common;
using Garvelin.ThunderCloud.Client;
using Garvelin.ThunderCloud.LiveComms.CommsPacket;

namespace Garvelin.Core
{
	/// <summary>
	/// The numeric value becomes the leading field of SendMessage's text, so System is sent as
	/// "4,".
	/// </summary>
	public enum TextMessageType
	{
		Message = 1,
		UserConnected = 2,
		PointOfInterest = 3,
		System = 4,
		Geofence = 5,
		Document = 6,
		CallStrike = 7,
		PromoteExistingMessage = 8,
		DemoteExistingMessage = 9,
		Alarm = 10,
	}
	
	public enum StatusChangeTextMessage
	{
		Created = 1,
		Deleted = 2,
		Modified = 3,
	}
}
