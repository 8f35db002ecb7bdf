/*
 * Describes one manifest entry: the file name is the element's text, with an md5 attribute and a
 * timestamp attribute.
 */
using System;
using System.Xml.Serialization;

namespace Garvelin.Components.ThunderCloud.Client.SubscriptionInfo
{
	[XmlRoot("file")]
	public class ManifestFile
	{
		#region Constructor

		public ManifestFile()
		{
		}

		#endregion

		#region Public Properties

		[XmlAttribute("md5")]
		public string Md5 { get; set; }

		[XmlIgnore]
		public DateTime Timestamp { get; set; }

		/// <summary>
		/// Unlike Feed's dates, this uses DateTime.Parse and ToString with the current culture, so
		/// the accepted and written text depends on the machine's culture settings.
		/// </summary>
		[XmlAttribute("Timestamp")]
		public string TimestampString
		{
			get => Timestamp.ToString();
			set
			{
				try
				{
					Timestamp = DateTime.Parse(value);
				}
				catch (FormatException e)
				{
					throw new Exception("ManifestFile.TimestampString setter: invalid date format " + value, e);
				}
			}
		}

		[XmlText]
		public string File { get; set; }
		#endregion
	}
}
