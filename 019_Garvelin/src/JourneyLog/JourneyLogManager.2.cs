using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Xml.Serialization;
using Garvelin.Common;
using Garvelin.Components.Common;
using Garvelin.Core;
using Garvelin.IO;
using Garvelin.IO.Serialisation;
using Garvelin.iOS.MapEngine;
using PRITEDEX.Freedom.Service;
using PRITEDEX.Freedom.Service.Formatting;
using PRITEDEX.Freedom.Domain;

namespace Garvelin.JourneyLog
{
	public class JourneyLogManager
	{
		private CurrentLocationManager _currentLocationManager = null;
		private Log _log = null;
		public event EventHandler LogWasArchived = null;

		/// <summary>
		/// The archived logs path.
		/// </summary>
		private readonly string _archivedLogsPath = Path.Combine(DocumentManager.Instance.CustomDocumentsDirectoryPath, "Journey Logs");

		/// <summary>
		/// Loads the saved current log if one exists, otherwise starts an empty one, and makes sure
		/// the archive folder exists.
		/// </summary>
		public JourneyLogManager(CurrentLocationManager currentLocationManager)
		{
			_currentLocationManager = currentLocationManager;

			// Handle the flight log events so the user knows whenever they start recording or stop
			FlightLogService.Instance.FlightLogStarted += HandleFlightLogStarted;
			// These handlers stay attached to the singleton service for the rest of the process,
			// which keeps this manager alive.
			FlightLogService.Instance.FlightLogWasClosed += HandleFlightLogWasClosed;

			// Obtain an existing log.
			if (File.Exists(CurrentLogPath))
			{
				_log = Log.FromFile(CurrentLogPath);
			}
			else
			{
				_log = new Log();
			}

			if (!Directory.Exists(_archivedLogsPath))
			{
				Directory.CreateDirectory(_archivedLogsPath);
			}
		}

		private void HandleFlightLogStarted(object sender, EventArgs e)
		{
			// Nothing is logged until the location manager has a GPS fix.
			var gpsData = _currentLocationManager.LastLocationGpsData;
			if (gpsData == null)
			{
				return;
			}
			_log.AddItem(gpsData.Location, "Position log started", "");
		}

		private void HandleFlightLogWasClosed(object sender, EventArgs<FlightLog> e)
		{
			var gpsData = _currentLocationManager.LastLocationGpsData;
			if (gpsData == null)
			{
				return;
			}
			_log.AddItem(gpsData.Location, "Position log ended", "");
		}

		public Log CurrentLog 
		{
			get 
			{ 
				return _log; 
			}

			set 
			{
				_log = value;
			}
		}

		/// <summary>
		/// Overwrites the single current-log file; archiving relies on this file existing.
		/// </summary>
		public void SaveCurrentLog()
		{
			_log.Save(this.CurrentLogPath);
		}

		public string CurrentLogPath
		{
			get
			{
				// The current log always lives at one fixed name in the personal folder, separate
				// from the archive directory.
				var path = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
				return Path.Combine(path, string.Format("JourneyLog{0}", Log.FileExtension));
			}
		}

		/// <summary>
		/// Archive the current log by moving it to a separate location.
		/// </summary>
		public void ArchiveCurrentLog()
		{
			// Saving first ensures the file exists and holds the latest entries before it is
			// moved.
			SaveCurrentLog();	

			// Named by local time to the millisecond; when a file of that name already exists, a
			// random suffix keeps the move from failing.
			var newFilePath = Path.Combine(_archivedLogsPath, DateTime.Now.ToString("yyyy-MM-dd HH.mm.ss.fff") + Log.FileExtension);
			if (File.Exists(newFilePath))
			{
				newFilePath = Path.Combine(_archivedLogsPath, DateTime.Now.ToString("yyyy-MM-dd HH.mm.ss.fff") + Path.GetRandomFileName() + Log.FileExtension);
			}

			File.Move(this.CurrentLogPath, newFilePath);

			// After the move the in-memory log is replaced with an empty one, so the next save
			// starts a fresh current file.
			_log = new Log();

			if (LogWasArchived != null)
			{
				LogWasArchived(this, EventArgs.Empty);
			}						
		}
	}

	/// <summary>
	/// The XML-serialised shape of a log file; properties need public setters and the parameterless
	/// constructor for deserialisation.
	/// </summary>
	public class JourneyLogStore
	{
		public JourneyLogStore()
		{
			this.Items = new List<LogItem>();
		}

		[System.Xml.Serialization.XmlArray]
		public List<LogItem> Items { get; set; }

		public int Page { get; set; }
		public int Sector { get; set; }
		public string Registration { get; set; }
		public string SerialNumber { get; set; }
	}

	public class Log
	{
		/// <summary>
		/// The extension used by journey log files.
		/// </summary>
		public const string FileExtension = ".abjl";

		/// <summary>
		/// The date format for parsing DateTimes in log.
		/// </summary>
		const string DATE_FORMAT = "yyyyMMddHHmmss";

		/// <summary>
		/// Contains the details regarding items within the log.
		/// </summary>
		private JourneyLogStore _store;

		/// <summary>
		/// Initializes a new instance of the Log class.
		/// </summary>
		/// <param name="store">The stored log contents.</param>
		Log(JourneyLogStore store)
		{
			// A file that deserialises to null still yields a usable empty log.
			if (store == null)
			{
				_store = new JourneyLogStore();
			}
			else
			{
				_store = store;
			}
		}

		/// <summary>
		/// Initializes a new instance of the class with an empty log.
		/// </summary>
		public Log() : this(new JourneyLogStore())
		{
		}

		public static Log FromFile(string path)
		{
			// Any read or format error from the file propagates to the caller.
			return new Log(XmlSerialisationSupport.DeserialiseFromFile<JourneyLogStore>(path));
		}

		public void Save(string path)
		{
			XmlSerialisationSupport.SerialiseToFile(_store, path);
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
			// Automatic entries are stamped in UTC and marked as not edited.
			AddItem(new LogItem(DateTime.UtcNow, location, name, text, false));
		}

		public LogItem this[int index]
		{
			get
			{
				return _store.Items[index];
			}		
		}

		public void Remove(LogItem logItem)
		{
			_store.Items.Remove(logItem);
		}

		public int Count
		{
			get { return _store.Items.Count; }
		}


		/// <summary>
		/// Parses the date time from a shortened date time format with no spacing between them to a valid C# DateTime.
		/// </summary>
		/// <param name="dateTime">Date time to parse.</param>
		/// <returns>The date time represented by this string.</returns>
		private static DateTime ParseDateTime(string dateTime)
		{
			return DateTime.ParseExact(dateTime, DATE_FORMAT, CultureInfo.InvariantCulture);
		}

      /// <summary>
        /// Converts a DateTime into a shortened string format with no spacing between them for use within an OZIJLF file.
        /// </summary>
        /// <param name="dt">DateTime to convert to string.</param>
        /// <returns>String representation of he pass in date time.</returns>
		private static string DateTimeToString(DateTime dt)
		{
			return dt.ToString(DATE_FORMAT, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Columns come out in the order given; a part not handled in the switch adds no cell,
		/// which would shift later columns in that row.
		/// </summary>
		public string ExportToCsv(ExportFormatPart[] csvExportColumns, string csvDateTimeExportFormat)
		{
		    var rows = new List<List<string>>(_store.Items.Count);
		    for (int i = 0; i < _store.Items.Count; i++)
		    {
		        var l = _store.Items[i];
                var row = new List<string>(csvExportColumns.Length);
                rows.Add(row);

                for (var j = 0; j < csvExportColumns.Length; ++j)
                {
                    switch (csvExportColumns[j])
                    {
                        case ExportFormatPart.DateAndTime:
                            // Formatted with the invariant culture so month and day names and
                            // digits do not depend on the device locale.
                            row.Add(l.DateTime.ToString(csvDateTimeExportFormat, CultureInfo.InvariantCulture));
                            break;
                        case ExportFormatPart.Name:
                            row.Add(l.Name ?? "");
                            break;
                        case ExportFormatPart.Data:
                            row.Add(l.Text ?? "");
                            break;
                        case ExportFormatPart.Wgs84Latitude:
                            row.Add(l.Location.Latitude.ToString(CultureInfo.InvariantCulture));
                            break;
                        case ExportFormatPart.Wgs84Longitude:
                            row.Add(l.Location.Longitude.ToString(CultureInfo.InvariantCulture));
                            break;
                        case ExportFormatPart.OrdnanceSurvey:
                            // The final argument is the precision of the grid reference passed to
                            // the convertor.
                            row.Add(OrdnanceSurveyGridConvertor.OsGridRefFromWgs84LatLon(l.Location.Latitude, l.Location.Longitude, 8));
                            break;
                    }
                }
		    }
		    return DelimitedTextWriter.WriteToString(rows, ',');
		}

		public int Page
		{
			get { return _store.Page; }
			set { _store.Page = value; }
		}

		public int Sector
		{
			get { return _store.Sector; }
			set { _store.Sector = value; }
		}
	}

	/// <summary>
	/// Represents an item in a journey log.
	/// </summary>
	public class LogItem
	{
		private const int MaxTextLength = 2000;

		public LogItem()
		{
		}
		/// <summary>
		/// Initializes a new instance of the LogItem class.
		/// </summary>
		/// <param name="dt">DateTime associated with the log item.</param>
		/// <param name="location">Location on the map.</param>
		/// <param name="name">Name associated with the item.</param>
		/// <param name="text">Item additional text.</param>
		/// <param name="edited">Whether the item has been edited by the user</param>
		public LogItem(DateTime dt, Location location, string name, string text, bool edited)
		{
			this.DateTime = dt;
			this.Location = location;
			this.Name = name;
			this.Text = text;
			this.Edited = edited;
		}

		public DateTime DateTime { get; set; }

		[XmlIgnore]
		public Location Location
		{
			get
			{
				// Altitude is not stored, so the returned Location always has zero altitude and is
				// a new instance on every read.
				return new Location(Latitude, Longitude, 0);
			}
			set
			{
				Latitude = value.Latitude;
				Longitude = value.Longitude;
			}
		}

		public double Latitude { get; set; }
		public double Longitude { get; set; }


		public string Name { get; set; }

		/// <summary>
		/// Excluded from XML; CleanText serialises it under the element name Text instead.
		/// </summary>
		[XmlIgnore]
		public string Text { get; set; }

		[XmlElement("Text")]
		public string CleanText
		{
			get
			{
				// Text is truncated to 2000 characters before encoding, so saved notes can be
				// shorter than in memory; a null Text is passed straight to Truncate.
				return WebUtility.HtmlEncode(Text.Truncate(MaxTextLength));
			}
			set
			{
				// HtmlDecode is the anti-HtmlEncode.
				Text = WebUtility.HtmlDecode(value); 
			}
		}

		public bool Edited { get; set; }
	}
}
