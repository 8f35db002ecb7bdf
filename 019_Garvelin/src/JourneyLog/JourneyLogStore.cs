/*
 * XML-serialised state of a journey log: its items as an XML array, plus page, sector,
 * registration and serial number values.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Garvelin.JourneyLog
{
	public class JourneyLogStore
	{
		 public JourneyLogStore ()
		{
			Items = new List<LogItem>();
		}
		
		[XmlArray]
		public List<LogItem> Items { get; set; }
		public int Page { get; set; }
		public int Sector { get; set; }
		public string Registration { get; set; }
		public string SerialNumber { get; set; } 
	}
}
