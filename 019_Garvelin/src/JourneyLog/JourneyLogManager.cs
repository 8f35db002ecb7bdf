/*
 * Keeps one current journey log, stored as JourneyLog.abjl in the personal folder, and moves it
 * into a timestamped archive file when asked. The constructor reloads that file if it exists,
 * creates the archive folder if it is missing, and subscribes to the flight log service.
 * Position-log start and close events then add an entry at the last known location.
 * ArchiveCurrentLog saves the log before it moves the file, then starts a new empty log and raises
 * LogWasArchived.
 */
using System;
using System.IO;
using PRITEDEX.Freedom.Service;
using Garvelin.Common;
using Garvelin.iOS.MapEngine;

namespace Garvelin.JourneyLog
{
	public class JourneyLogManager
	{
		public event EventHandler LogWasArchived;
		/// <summary>
		/// Archive folder under the custom documents directory; the constructor creates it when
		/// missing, so ArchiveCurrentLog can move files into it.
		/// </summary>
		readonly string _archivedLogsPath = Path.Combine(
			Core.DocumentManager.Instance.CustomDocumentsDirectoryPath, "Journey Logs");
		private readonly CurrentLocationManager _currentLocationManager;
		Log _log;

		public JourneyLogManager(CurrentLocationManager currentLocationManager)
		{
			_currentLocationManager = currentLocationManager;
			
			FlightLogService.Instance.FlightLogStarted += HandleFlightLogStarted;
			FlightLogService.Instance.FlightLogWasClosed += HandleFlightLogWasClosed;
			
			if (File.Exists(CurrentLogPath))
			{
				_log = Log.FromFile(CurrentLogPath);
			}
			else
			{
				_log = new Log();
			}

			if (!Directory.Exists(_archivedLogsPath))
				Directory.CreateDirectory(_archivedLogsPath);
		}

		void HandleFlightLogStarted(object sender, System.EventArgs e)
		{
			// Uses the last known fix, which may be older than the event; nothing is logged
			// without one.
			if (_currentLocationManager.LastLocationGpsData == null)
				return;
			_log.AddItem(_currentLocationManager.LastLocationGpsData.Location,
				"Position log started", "");
		}

		void HandleFlightLogWasClosed(object sender, EventArgs<PRITEDEX.Freedom.Domain.FlightLog> e)
		{
			if (_currentLocationManager.LastLocationGpsData == null)
				return;
			_log.AddItem(_currentLocationManager.LastLocationGpsData.Location,
				"Position log ended", "");
		}

		public Log CurrentLog
		{
			get { return _log; }
			set { _log = value; }
		}

		public void SaveCurrentLog()
		{
			_log.Save(CurrentLogPath);
		}

		public string CurrentLogPath
		{
			get
			{
				var documentsFolder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
				return Path.Combine(documentsFolder, "JourneyLog" + Log.FileExtension);
			}
		}

		public void ArchiveCurrentLog()
		{
			SaveCurrentLog();
			// Names take the form year-month-day hour.minute.second.millisecond; if that name
			// already exists, a random file name is added before the extension.
			var fileName = Path.Combine(_archivedLogsPath, DateTime.Now.ToString("yyyy-MM-dd HH.mm.ss.fff") + ".abjl");
			if (File.Exists(fileName))
			{
				fileName = Path.Combine(_archivedLogsPath, DateTime.Now.ToString("yyyy-MM-dd HH.mm.ss.fff") +
					System.IO.Path.GetRandomFileName() + ".abjl");
			}
			// The save just above guarantees there is a file to move. A new empty log then
			// replaces the archived one before listeners are told.
			File.Move(CurrentLogPath, fileName);
			_log = new Log();
			if (LogWasArchived != null)
				LogWasArchived(this, EventArgs.Empty);
		}
	}
}
