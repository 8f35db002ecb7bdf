using System;
using Garvelin.ThunderCloud.Client.Whiteboard;

namespace Garvelin.Core
{
	/// <summary>
	/// The shared map session's side of the client: what is said to the group goes out through
	/// the whiteboard connection (WhiteboardClient.Instance).
	/// </summary>
	public class MapAnnotationManager
	{
		public static readonly MapAnnotationManager Instance = new MapAnnotationManager();

		MapAnnotationManager()
		{
		}

		/// <summary>
		/// Sends a chat message to the group under this user's name; nothing is sent while no
		/// whiteboard connection has been made.
		/// </summary>
		public void SendTextMessage(string text)
		{
			var whiteboard = WhiteboardClient.Instance;
			if (whiteboard == null)
				return;
			whiteboard.SendMessage(TextMessageType.Message, SettingsManager.ThunderCloudAliasOrUsername, text);
		}
	}
}
