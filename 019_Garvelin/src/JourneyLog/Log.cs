/*
 * Wraps a JourneyLogStore with list operations, XML load and save, and CSV export of its entries.
 * FromFile deserialises a store and Save serialises it back to the given path. Page and Sector
 * read and write the store directly, so their values are written by the next Save. Entries added
 * from a location get the current UTC time and are marked unedited.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using PRITEDEX.Freedom.Service.Formatting;
using Garvelin.Common;
using Garvelin.Components.Common;
using Garvelin.IO;

namespace Garvelin.JourneyLog
{
	public class Log
	{
		public const string FileExtension = ".abjl";
		
		JourneyLogStore _store;
		const string DATE_FORMAT = "yyyyMMddHHmmss";

		/// <summary>
		/// A null store is replaced by an empty one, so _store is never null after construction.
		/// </summary>
		Log(JourneyLogStore store)
		{
			if (store == null)
			{
				_store = new JourneyLogStore();
				return;
			}
			
			_store = store;
		}

		public Log() : this(new JourneyLogStore())
		{
		}

		public static Log FromFile(string path)
		{
			var store = IO.Serialisation.XmlSerialisationSupport.DeserialiseFromFile<JourneyLogStore>(path);
			return new Log(store);
		}
		
		public void Save(string path)
		{
			IO.Serialisation.XmlSerialisationSupport.SerialiseToFile(_store, path);
		}

		public void AddItem(LogItem item)
		{
			_store.Items.Add(item);
		}
		
		public void RemoveItemAtIndex(int index)
		{
			_store.Items.RemoveAt(index);
		}

		public void AddItem(Location location, string name, string text)
		{
			AddItem(new LogItem(DateTime.UtcNow, location, name, text, false));
		}

		public LogItem this[int index]
		{
			get { return _store.Items[index]; }
		}
		
		/// <summary>
		/// Removes the first entry equal to logItem. LogItem does not override Equals, so only that
		/// same instance matches; an item not in the list is ignored.
		/// </summary>
		public void Remove(LogItem logItem)
		{
			_store.Items.Remove(logItem); 
		}

		public int Count
		{
			get 
			{
				return _store.Items.Count;
			}
		}

		/// <summary>
		/// ParseExact accepts only the fourteen-digit DATE_FORMAT form under the invariant culture
		/// and throws FormatException for anything else.
		/// </summary>
		static DateTime ParseDateTime(string dateTime)
		{
			return DateTime.ParseExact(
				dateTime,
				DATE_FORMAT,
				CultureInfo.InvariantCulture);
		}

		static string DateTimeToString(DateTime dt)
		{
			return dt.ToString(DATE_FORMAT, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Builds one row per entry and one cell per requested column, in the order given, then
		/// joins the cells with commas; no header row is written. Null names and text become empty
		/// cells, and coordinates use the invariant culture so decimals keep a dot. A column value
		/// the switch does not handle adds no cell, so that row comes out shorter.
		/// </summary>
		public string ExportToCsv(ExportFormatPart[] csvExportColumns, string csvDateTimeExportFormat)
		{
			var data = 
				new List<List<string>>(_store.Items.Count);
			
			for (var i = 0; i < _store.Items.Count; i++)
			{
				var item = _store.Items[i];
				var line = new List<string>(csvExportColumns.Length);
				data.Add(line);
				
				for (var j = 0; j < csvExportColumns.Length; j++)
				{
					switch (csvExportColumns[j])
					{
						case ExportFormatPart.DateAndTime:
							line.Add(item.DateTime.ToString(csvDateTimeExportFormat, CultureInfo.InvariantCulture));
							break;
						case ExportFormatPart.Name:
							line.Add(item.Name == null ? "" : item.Name);
							break;
						case ExportFormatPart.Data: 
							line.Add(item.Text == null ?  "" : item.Text);
							break;
						case ExportFormatPart.Wgs84Latitude: 
							line.Add(item.Location.Latitude.ToString(CultureInfo.InvariantCulture));
							break;
						case ExportFormatPart.Wgs84Longitude: 
							line.Add(item.Location.Longitude.ToString(CultureInfo.InvariantCulture));
							break;
						case ExportFormatPart.OrdnanceSurvey:
							line.Add(OrdnanceSurveyGridConvertor.OsGridRefFromWgs84LatLon(item.Location.Latitude, item.Location.Longitude, 8));
							break;
					}
				}
			}
			
			return DelimitedTextWriter.WriteToString(data, ',');
		}
		
		public int Page
		{
			get
			{
				return _store.Page;
			}
			set
			{
				_store.Page = value;
			}
		}
		
		public int Sector
		{
			get
			{
				return _store.Sector;
			}
			set
			{
				_store.Sector = value;
			}
		}
	}
}
