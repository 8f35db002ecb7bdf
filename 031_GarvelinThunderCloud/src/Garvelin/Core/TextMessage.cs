using System;
using Garvelin.Common;
using System.Text;
using System.IO;
using System.Runtime.Serialization.Json;

namespace Garvelin.Core
{
	public class TextMessage
	{
		public const string Delimiter = "|~|";
		public string Text { get; set; }
		public long Id { get; set; }
		public string Username { get; set; }
		public DateTime TimeStamp { get; set; }
		public TextMessageType TextMessageType { get; set; }
		public int RecipientId { get; set; }
		public string RecipientName { get; set; }
		public bool Private { get; set; }

		public TextMessage(long id, string username, string text, DateTime timestamp)
		{
			this.Id = id;
			this.Username = username;
			this.Text = text;
			this.TimeStamp = timestamp;
			// Both constructors start RecipientId at -1, not 0.
			RecipientId = -1;
		}

		/// <summary>
		/// Text may carry "username|~|text|~|recipient": "ann|~| hi |~|bob" gives Username "ann",
		/// Text "hi", RecipientName "bob". Pieces after the third are ignored. Without the
		/// delimiter, Username is the user id as text.
		/// </summary>
		public TextMessage(long id, int userId, string text, DateTime timestamp)
		{
			this.Id = id;
			this.Text = text;
			this.TimeStamp = timestamp;
			if (text != null)
			{
				string[] items = Text.Split(new[] { Delimiter }, StringSplitOptions.None);
				if (items.Length > 1)
				{
					Username = items[0];
					Text = items[1].Trim();
					if (items.Length > 2)
					{
						RecipientName = items[2];
					}
				}
				else
				{
					Username = userId.ToString();
				}
			}
			else
			{
				Username = userId.ToString();
			}
			RecipientId = -1;
		}

		/// <summary>
		/// Reads the integer before the first comma, so "3,x" gives type 3 even if the enum defines
		/// no 3. Text that is not a number gives Message; a null message throws.
		/// </summary>
		public TextMessageType GetMessageType(string message)
		{
			var type = TextMessageType.Message;
			var split = message.Split(',');
			if (split.Length > 0)
			{
				int typeNumber = 0;
				if (Int32.TryParse(split[0], out typeNumber))
				{
					type = (TextMessageType)typeNumber;
				}
			}
			return type;
		}

		public bool Promoted { get; set; }

		/// <summary>
		/// Gives the full display name (alias with username) of a user id; set by the peer tracker.
		/// </summary>
		public static Func<int, string> IdentityNameResolver { get; set; }

		/// <summary>
		/// Gives the short display name (alias, else username) of a user id; set by the peer tracker.
		/// </summary>
		public static Func<int, string> IdentityShortNameResolver { get; set; }

		/// <summary>
		/// The system message that tells the group a user was added to or removed from a set of
		/// users, e.g. "pilot (Red Kite) was added to Operation 'Alpha'".
		/// </summary>
		public static string MembershipChangeText(int userId, string where, bool added)
		{
			// Falls back to the numeric id when no resolver is set or it gives an empty name.
			string name = IdentityNameResolver != null ? IdentityNameResolver(userId) : null;
			if (string.IsNullOrEmpty(name))
			{
				name = userId.ToString();
			}
			// where is inserted as given, so any quoting comes from the caller.
			return string.Format("{0} was {1} {2}", name, added ? "added" : "removed", where);
		}

	}

	public class TextMessageAlarmPayloadParser
	{
		/// <summary>
		/// Returns null after logging when the JSON is null or cannot be read.
		/// </summary>
		public static TextMessageAlarmPayload Deserialise(string json)
		{
			TextMessageAlarmPayload payload = null;
			try
			{
				var ser = new DataContractJsonSerializer(typeof(TextMessageAlarmPayload));
				using (var ms = new MemoryStream(Encoding.UTF8.GetBytes(json)))
				{
					payload = ser.ReadObject(ms) as TextMessageAlarmPayload;
				}
			}
			catch (Exception e)
			{
				Logging.Instance.LogError("TimelineAlarmPayloadParser - failed to deserialise json", e.Message);
			}
			return payload;
		}
	}

	public class TextMessageAlarmPayload
	{
		public string Message { get; set; }
		public string ForegroundColour { get; set; }

		public int ForegroundArgb
		{
			get
			{
				// Hex ARGB text: "FF00FF00" gives -16711936. Null gives 0; text that is not hex
				// throws FormatException.
				return Convert.ToInt32(ForegroundColour, 16);

			}
		}
		public string BackgroundColour { get; set; }

		public int BackgroundArgb
		{
			get
			{
				return Convert.ToInt32(BackgroundColour, 16);
			}
		}		
		public string SoundName { get; set; }
		

		public int Duration { get; set; }
	}
}
