/*
 * Connects to the whiteboard service through the ThunderCloud network client and turns the
 * shared-annotation protocol into .NET events and send calls. Incoming traffic arrives through the
 * overridden ProcessCommand and ProcessMessage. These decode each packet and raise the matching
 * event, so the UI only subscribes. Outgoing drawing, deletion, chat, routing and notification
 * calls each build packets and hand them to SendPacket. Once the connection is up, a one-second
 * timer runs Playback, which clears local drawings and sends a PlaybackPacket. Chat-style messages
 * are encoded as "type,username|~|text" strings and sent as TextPackets through the static
 * Instance.
 */
using System;
using System.Collections.Generic;
using Garvelin.Common;
using Garvelin.ThunderCloud.Client.RealtimeServices;
using Garvelin.ThunderCloud.LiveComms.CommsPacket;
using Garvelin.Core;
using Garvelin.Components.ThunderCloud.Client;

namespace Garvelin.ThunderCloud.Client.Whiteboard
{
	public class WhiteboardClient : ThunderCloudNetworkClient
	{
		/// <summary>
		/// Set by the constructor, so it refers to the most recently created client; SendMessage
		/// sends through it rather than through the current object.
		/// </summary>
		public static WhiteboardClient Instance;
		public override string Name
		{
			get { return "Whiteboard"; }
		}
		
		public event EventHandler<Common.EventArgs<LinePacket>> LineReceived;
		public event EventHandler<Common.EventArgs<LinePacket2>> Line2Received;
		public event EventHandler<Common.EventArgs<DeletePacket>> DeleteReceived;
		public event EventHandler<Common.EventArgs<TextPacket>> TextReceived;
		public event EventHandler<Common.EventArgs<TextPacket2>> PrivateTextReceived;
		public event EventHandler<Common.EventArgs<RoutePacket>> RouteReceived;
		public event EventHandler DeleteAll;
		public event EventHandler<DeleteChatEventArgs> DeleteAllChat;
		public event EventHandler<Common.EventArgs<int>> GroupChanged;
		public event EventHandler GroupInviteReceived;
		public event EventHandler<Common.EventArgs<NotificationPacket>> NotificationReceived;
		public WhiteboardClient(string ip, int port, bool useSsl, int thunderCloudUserId, bool connectImmediately)
			: base(thunderCloudUserId, ip, port, useSsl, connectImmediately)
		{
			Instance = this;
			_cachePackets = true;
		}
		
		/// <summary>
		/// Handles control commands: each listed command raises its event only when it has
		/// subscribers, and any other command value is ignored. DeleteAllText and DeletePrivateText
		/// both raise DeleteAllChat, each with a different single flag set.
		/// </summary>
		protected override void ProcessCommand(CommandPacket command)
		{
			Console.WriteLine("ProcessPacket: {0}", command.Command);
			switch (command.Command)
			{
				case Command.DeleteAll:
					if (DeleteAll != null)
						DeleteAll(this, EventArgs.Empty);
					break;
				case Command.DeleteAllText:
					if (DeleteAllChat != null)
						DeleteAllChat(this, new DeleteChatEventArgs(false, true));
					break;
				case Command.DeletePrivateText:
					if (DeleteAllChat != null)
						DeleteAllChat(this, new DeleteChatEventArgs(true, false));
					break;
				case Command.GroupChanged:
					if (GroupChanged != null)
						GroupChanged(this, new Common.EventArgs<int>(command.UserId));
					break;
				case Command.GroupInviteArrived:
					if (GroupInviteReceived != null)
						GroupInviteReceived(this, EventArgs.Empty);
					break;
			}
		}
		
		/// <summary>
		/// Dispatches on the first byte of data rather than on packetType, and each case parses the
		/// whole array with that packet's FromBytes before raising its event. Types not listed are
		/// dropped without notice.
		/// </summary>
		protected override void ProcessMessage(PacketType packetType, byte[] data)
		{
			// This guard is needed because the type is read from data[0] next.
			if (data.Length == 0)
				return;
			
			switch ((PacketType)data[0])
			{
				case PacketType.Line:
					LinePacket linePacket = LinePacket.FromBytes(data);
					if (LineReceived != null)
						LineReceived(this, new Common.EventArgs<LinePacket>(linePacket));
					break;
					
				case PacketType.Line2:
					LinePacket2 linePacket2 = LinePacket2.FromBytes(data);
					if (Line2Received != null)
						Line2Received(this, new Common.EventArgs<LinePacket2>(linePacket2));
					break;
					
				case PacketType.Delete:
					DeletePacket deletePacket = DeletePacket.FromBytes(data);
					if (DeleteReceived != null)
						DeleteReceived(this, new Common.EventArgs<DeletePacket>(deletePacket));
					break;
				
				case PacketType.Text:
					TextPacket textPacket = TextPacket.FromBytes(data);
					if (TextReceived != null)
						TextReceived(this, new Common.EventArgs<TextPacket>(textPacket));
					break;
				
				case PacketType.Text2:
					TextPacket2 textPacket2 = TextPacket2.FromBytes(data);
					if (PrivateTextReceived != null)
						PrivateTextReceived(this, new Common.EventArgs<TextPacket2>(textPacket2));
					break;
				
				case PacketType.Route:
					RoutePacket routePacket = RoutePacket.FromBytes(data);
					if (RouteReceived != null)
						RouteReceived(this, new Common.EventArgs<RoutePacket>(routePacket));
					break;
				// Invite replies are not raised as events: the invite details are fetched
				// asynchronously and the outcome is posted to the group as a system message.
				case PacketType.GroupInvite:
					GroupInvitePacket invitePacket = GroupInvitePacket.FromBytes(data);
					UIContext.Actx.GetService<IThunderCloudService>(false).GetInviteInfoAsync(invitePacket.SenderId, invitePacket.RecipientId, invitePacket.SetId, r =>
					                                                                          	{
					                                                                          		// On a lookup error only a log entry is written and
					                                                                          		// no message is sent.
					                                                                          		if (!String.IsNullOrEmpty(r.Error))
					                                                                          		{
					                                                                          			Logging.Instance.LogError("SendGroupInvite: ", r.Error);
					                                                                          			return;
					                                                                          		}
					                                                                          		
					                                                                          		// With Accepted true the text reads "Invite from 'A'
					                                                                          		// to join 'B' was accepted by 'C'", where A, B and C
					                                                                          		// are the names returned by the lookup.
					                                                                          		string by = invitePacket.Accepted ? "accepted" : "declined";
					                                                                          		SendSystemMessage(SettingsManager.ThunderCloudUsername, String.Format("Invite from '{0}' to join '{1}' was {2} by '{3}'", r.InviteInfo.Sender.Name, r.InviteInfo.Set.Name, by, r.InviteInfo.Recipient.Name));
					                                                                          	});
					break;
				case PacketType.Notification:
					NotificationPacket notificationPacket = NotificationPacket.FromBytes(data);
					Console.WriteLine("WhiteboardClient Notification received: UserId {0}, Type {1}, Param1 {2}, Text{3}", notificationPacket.UserId, notificationPacket.NotificationType, notificationPacket.Param1, notificationPacket.Text);
					if (NotificationReceived != null)
						NotificationReceived(this, new Common.EventArgs<NotificationPacket>(notificationPacket));
					break;
			}
		}
		
		/// <summary>
		/// Waits one second after connecting, then runs Playback once; the handler stops the timer,
		/// so its default repeating behaviour does not fire a second time.
		/// </summary>
		protected override void ConnectionEstablished()
		{
			var playbackTimer = new System.Timers.Timer(1000);
			playbackTimer.Elapsed += (sender, e) => { playbackTimer.Stop(); Playback(); };
			
			Logging.Instance.LogInformation("WhiteboardClient:ConnectionEstablished - Starting Playback Timer");
			playbackTimer.Start();
		}
		
		/// <summary>
		/// Clears the local board through the DeleteAll subscribers first, so that whatever arrives
		/// afterwards is not drawn over old annotations, then sends a PlaybackPacket stamped with
		/// local ticks.
		/// </summary>
		public void Playback()
		{
			Console.WriteLine("*****************************");
			Logging.Instance.LogInformation("WhiteboardClient:Playback");
			Console.WriteLine("*****************************");
			if (DeleteAll != null)
				DeleteAll(this, EventArgs.Empty);
			var playbackPacket = new PlaybackPacket(DateTime.Now.Ticks, 500);
			SendPacket(playbackPacket);
		}

		/// <summary>
		/// packetId is chosen by the caller; SendMessage passes the current UTC tick count.
		/// </summary>
		public void SendTextMessage(long packetId, string text)
		{
			Console.WriteLine("Sending text: " + text);
			TextPacket textPacket = new TextPacket(packetId, ThunderCloudUserId, text);
			SendPacket(textPacket);
		}
		public void SendPrivateTextMessage(long packetId, string text, int recipientId)
		{
			Console.WriteLine("Sending private text to {0} : {1} ", recipientId, text);
			TextPacket2 textPacket = new TextPacket2(packetId, ThunderCloudUserId, recipientId, text);
			SendPacket(textPacket);
		}
		
		/// <summary>
		/// Sent as an ordinary TextPacket; the System type exists only as the number prefix inside
		/// the text.
		/// </summary>
		public void SendSystemMessage(string username, string text)
		{
			SendMessage(TextMessageType.System, username, text);
		}

		/// <summary>
		/// Seconds the document refresh message waits, so that an upload started with it is on the
		/// server before the others synchronise.
		/// </summary>
		private const int RefreshMessageDelaySeconds = 10;

		/// <summary>
		/// Tells the group's other clients, after <see cref="RefreshMessageDelaySeconds"/>, that the
		/// shared documents changed (a Document message), so that they synchronise them again.
		/// </summary>
		public void SendDelayedRefreshMessage()
		{
			// With AutoReset false the timer fires once, and the handler disposes it, so each call
			// owns a separate timer.
			var refreshTimer = new System.Timers.Timer(RefreshMessageDelaySeconds * 1000) { AutoReset = false };
			refreshTimer.Elapsed += (sender, e) =>
			{
				refreshTimer.Dispose();
				SendMessage(TextMessageType.Document, SettingsManager.ThunderCloudUsername, "Refresh");
			};
			refreshTimer.Start();
		}

		/// <summary>
		/// Builds "&lt;type number&gt;,&lt;username&gt;|~|&lt;text&gt;". For example, Document with
		/// user "u1" and text "Refresh" gives "6,u1|~|Refresh".
		/// </summary>
		public void SendMessage(TextMessageType messageType, string username, string text)
		{
			var fullText = String.Format("{0},{1}{2}{3}", (int)messageType, username, "|~|", text);
			WhiteboardClient.Instance.SendTextMessage(DateTime.UtcNow.Ticks, fullText);
		}

		/// <summary>
		/// latLonPoints is a flat array of coordinate pairs: 6 floats become 3 LinePoints from
		/// indices (0,1), (2,3) and (4,5). An even length is expected because the loop reads index
		/// i + 1. The point count is sent as a ushort.
		/// </summary>
		public void SendAnnotation(long packetId, byte brush, uint colourRgba, uint fillColourRgba, float zoomScale, float[] latLonPoints, float topLatitude, float bottomLatitude, float leftLongitude, float rightLongitude, ushort lineThickness, bool arrowAtStart, bool arrowAtEnd, bool isDashed, byte hatchStyle)
		{
			List<LinePoint> linePoints = new List<LinePoint>(latLonPoints.Length / 2);
			
			for (int i = 0; i < latLonPoints.Length; i += 2)
				linePoints.Add(new LinePoint(latLonPoints[i], latLonPoints[i + 1]));
			
			Console.WriteLine("Sending annotation {0}", packetId);
			LinePacket2 linePacket = new LinePacket2(packetId, ThunderCloudUserId, brush, colourRgba, fillColourRgba, zoomScale, topLatitude, bottomLatitude, leftLongitude, rightLongitude, (ushort)linePoints.Count, linePoints, lineThickness, arrowAtStart, arrowAtEnd, isDashed, hatchStyle);
			SendPacket(linePacket);
		}
		/// <summary>
		/// Sends one RoutePacket per recipient, all carrying the same packetId; an empty list sends
		/// nothing.
		/// </summary>
		public void SentRoutePacket(long packetId, List<int> recipientsId)
		{
			foreach(int id in recipientsId)
			{
				RoutePacket routePacket = new RoutePacket(packetId, id);
				SendPacket(routePacket);
			}
		}

		/// <summary>
		/// The DeletePacket gets its own id from local ticks and carries packetId as the annotation
		/// to remove.
		/// </summary>
		public void DeleteAnnotation(long packetId)
		{
			Console.WriteLine("Deleting annotation: {0}", packetId);
			DeletePacket dp = new DeletePacket(DateTime.Now.Ticks, packetId);
			SendPacket(dp);
		}

		/// <summary>
		/// Only sends a DeleteAll command tagged with this user's id; this method raises no local
		/// event itself.
		/// </summary>
		public void DeleteAllAnnotations()
		{
			Console.WriteLine("Deleting all annotations");
			CommandPacket packet = new CommandPacket(DateTime.Now.Ticks, Command.DeleteAll, ThunderCloudUserId);
			SendPacket(packet);
		}

		/// <summary>
		/// Each flag sends its own command packet, with the private one first; when both flags are
		/// false nothing is sent.
		/// </summary>
		public void DeleteAllText(bool deletePrivate, bool deleteGroup)
		{
			if (deletePrivate)
			{
				Console.WriteLine("Deleting private text");
				CommandPacket privateChatPacket = new CommandPacket(DateTime.Now.Ticks, Command.DeletePrivateText, ThunderCloudUserId);
				SendPacket(privateChatPacket);
			}
			if (deleteGroup)
			{
				Console.WriteLine("Deleting group text");
				CommandPacket groupChatPacket = new CommandPacket(DateTime.Now.Ticks, Command.DeleteAllText, ThunderCloudUserId);
				SendPacket(groupChatPacket);
			}
		}
		
		/// <summary>
		/// Unlike most other outgoing packets in this class, the id comes from UTC ticks rather
		/// than local ticks.
		/// </summary>
		public void SendNotificationPacket(int userId, NotificationType type, int param1, string text)
		{
			var packet = new NotificationPacket(DateTime.Now.ToUniversalTime().Ticks, userId, type, param1, text);
			SendPacket(packet);
		}
	}

	#region Event Args

	public class MessageArrivedEventArgs : EventArgs
	{
		public byte[] Data;

		public MessageArrivedEventArgs(byte[] data)
		{
			Data = data;
		}
	}

	#endregion
}
