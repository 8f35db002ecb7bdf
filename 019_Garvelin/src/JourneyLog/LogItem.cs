using System;
using System.Net;
using System.Xml.Serialization;
using Garvelin.Common;
using Garvelin.Components.Common;

namespace Garvelin.JourneyLog
{
	public class LogItem
	{
		const int MaxTextLength = 2000;
		public LogItem()
		{
		}

		public LogItem(DateTime dt, Location location, string name, string text, bool edited)
		{
			DateTime = dt;
			Location = location;
			Name = name;
			Text = text;
			Edited = edited;
		}

		public DateTime DateTime { get; set; }

		/// <summary>
		/// Not serialised: only Latitude and Longitude are saved, so altitude reads back as 0. Each
		/// get builds a new Location, so changing the returned value does not change the item.
		/// </summary>
		[XmlIgnore]
		public Location Location {
			get {
				return new Location(Latitude, Longitude, 0);
			}
			set {
				Latitude = value.Latitude;
				Longitude = value.Longitude;
			}
		}

		public double Latitude { get; set; }
		
		public double Longitude { get; set; }

		public string Name { get; set; }

		[XmlIgnore]
		public string Text { get; set; }

		/// <summary>
		/// The serialised form of Text. On save it is cut to MaxTextLength and HTML-encoded; on
		/// load it is decoded. Text longer than 2000 characters therefore loses its tail after a
		/// save and reload.
		/// </summary>
		[XmlElement("Text")]
		public string CleanText 
		{
			get 
			{
				// The max length (2000 chars) limit was added to enable text
				// values being used along with a full MPNM min string included
				// in NSData payloads without exceeed the maximum string length 
				// allowed by the target CSSWriter Ethernet-to-Serial converter hardware
				return WebUtility.HtmlEncode(Text.Truncate(MaxTextLength));
			}
			set
			{
				Text = WebUtility.HtmlDecode(value);
			}
		}

		public bool Edited { get; set; }
	}
}
