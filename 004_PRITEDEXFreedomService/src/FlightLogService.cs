/*
 * Records GPS fixes into flight log files (extension abfl, one CSV row per fix) in the flight logs
 * directory, and keeps a CSV summary file with one row per log. The single static Instance is fed
 * fixes through Log, which starts a log when speed allows, thins fixes to the configured interval
 * and closes the log after a long slow spell. The open writer lives in the static
 * s_flightLogWriter, so every static read and summary method can tell the open file apart from
 * closed ones. Static helpers read logs back, rebuild the summary from the directory listing, and
 * delete, merge or convert logs from a legacy database file.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Garvelin.Common;
using Garvelin.Components.Common;
using Garvelin.Components.Common.Extensions;
using Garvelin.IO;
using PRITEDEX.Freedom.DataAccess.Airfields;
using PRITEDEX.Freedom.DataAccess.Mappers;
using PRITEDEX.Freedom.Domain;
using PRITEDEX.Freedom.Settings;

namespace PRITEDEX.Freedom.Service
{
    public class FlightLogService
    {
        /// <summary>
        /// Used both for log file names and for every timestamp field in log and summary rows, so
        /// it is fourteen digits with no separators.
        /// </summary>
        internal const string FILENAME_DATE_FORMAT = "yyyyMMddHHmmss";
        public const string FILE_EXTENSION = "abfl";

        /// <summary>
        /// Captured once in the constructor and read by LoggingEnabled; Initialise and the other
        /// speed rules read DeviceSettings.Current directly instead.
        /// </summary>
        private readonly DeviceSettings _deviceSettings;

        /// <summary>
        /// The open log, shared by the whole type. It is null when no flight is being recorded, and
        /// read methods refuse its file while it is set.
        /// </summary>
        private static FlightLogWriter s_flightLogWriter;
        /// <summary>
        /// Time of the first fix in the current run of fixes below _logStopBelowSpeed. It is null
        /// while moving, and StartFlightLog clears it.
        /// </summary>
        private DateTime? _wentUnderSpeedLimit;

        /// <summary>
        /// Earliest time the next fix may be written. It starts at MinValue so the very first fix
        /// always passes the interval check in Log.
        /// </summary>
        private DateTime _nextLog = DateTime.MinValue;

        private Speed _logStopBelowSpeed;
        /// <summary>
        /// A flight must exceed this speed before closing it raises FlightLogWasClosed, so short
        /// taxi-only logs end without the event.
        /// </summary>
        private readonly Speed _enableEndingFlightLogMinSpeed = new Speed(30, SpeedUnit.Knots);

        private TimeSpan _timeLimit;
        private TimeSpan _loggingInterval;
        /// <summary>
        /// Latched true by any fix above 30 knots and cleared only when the close event is raised.
        /// </summary>
        private bool _hasExceededEnableFlightLogEndingSpeed;
        /// <summary>
        /// Kept in a field so that Unsubscribe can detach the exact delegate that was attached.
        /// </summary>
        private EventHandler _preSaveHandler;

        public event EventHandler<EventArgs<FlightLog>> FlightLogWasClosed;
        public event EventHandler FlightLogStarted;

        /// <summary>
        /// An interval of zero seconds means logging is off; Log then closes any open log on its
        /// next call.
        /// </summary>
        public bool LoggingEnabled => _deviceSettings.FlightLoggingInterval != 0;

        public bool LogAtAllSpeeds { get; set; }

        public static readonly FlightLogService Instance;

        // Locking this ensures no thread file access issues
        public static object FlightLogLockObject = new object();

        /// <summary>
        /// Builds the singleton up to three times. An IOException is logged and ends the loop
        /// without a retry or rethrow. Other exceptions are retried, and the third failure is
        /// rethrown, which makes the type unusable.
        /// </summary>
        static FlightLogService()
        {
            Console.WriteLine("Instantiating FlightLogService...");
            const int attempts = 3;
            for (int i = 1; i <= attempts; ++i) {
                FlightLogService instance = null;
                try {
                    instance = new FlightLogService();
                    // Instance is published before the integrity check, so an exception thrown by
                    // the check leaves Instance set.
                    Instance = instance;
                    CheckFlightLogSummaryIntegrity();
                } catch (IOException ex) {
                    if (Instance == null) {
                        // This runs only when an instance was built but never published as
                        // Instance, and it detaches that instance's handlers.
                        instance?.Unsubscribe();
                    }
                    Logging.Instance.LogError("Sharing Violation instantiating FlightLogService", ex);
                } catch (Exception ex) {
                    if (Instance == null) {
                        instance?.Unsubscribe();
                    }
                    Logging.Instance.LogError(String.Format("Error instantiating FlightLogService (attempt {0}/{1})", i, attempts), ex);
                    if (i == attempts) { throw; }
                    continue;
                }
                break;
            }
        }

        /// <summary>
        /// Order matters. The directory must exist before the legacy upgrade writes into it, and
        /// Initialise must run before the first Log call. Subscribing last means that a failure
        /// while attaching undoes any handler already attached, then rethrows.
        /// </summary>
        private FlightLogService()
        {
            if (!Directory.Exists(SystemSettings.Current.FlightLogsDirectory)) {
                Directory.CreateDirectory(SystemSettings.Current.FlightLogsDirectory);
            }

            UpgradeFlightLogs(null);
            _deviceSettings = DeviceSettings.Current;
            Initialise();

            CloseOpenFlightLog();

            // Saving device or display settings re-reads the thresholds and the interval, so a
            // changed logging interval takes effect without a restart.
            _preSaveHandler = (obj, args) => Initialise();
            try {
                DeviceSettings.Current.PreSave += _preSaveHandler;
                DisplaySettings.Current.PreSave += _preSaveHandler;
            }
            catch {
                Unsubscribe();
                throw;
            }
        }

        /// <summary>
        /// The field is cleared before detaching, so a second call returns at once. Each detach is
        /// tried on its own, so a failure on one settings object still lets the other be detached.
        /// </summary>
        private void Unsubscribe()
        {
            var handler = _preSaveHandler;
            if (handler == null) { return; }
            _preSaveHandler = null;
            try {
                DeviceSettings.Current.PreSave -= handler;
            }
            catch (Exception ex) {
                Logging.Instance.LogError("FlightLogService.Unsubscribe DeviceSettings", ex);
            }
            try {
                DisplaySettings.Current.PreSave -= handler;
            }
            catch (Exception ex) {
                Logging.Instance.LogError("FlightLogService.Unsubscribe DisplaySettings", ex);
            }
        }

        /// <summary>
        /// Expects exactly fourteen digits in the form yyyyMMddHHmmss, which are taken as UTC. Any
        /// other text throws a FormatException.
        /// </summary>
        private static DateTime ParseFlightLogDateTime([NotNull] string str)
        {
            return DateTime.ParseExact(str, FILENAME_DATE_FORMAT, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal);
        }

        /// <summary>
        /// Rebuilds the summary when it is missing or when its count of well-formed rows differs
        /// from the number of abfl files. For example, 12 files against 11 good rows triggers a
        /// full rebuild.
        /// </summary>
        public static void CheckFlightLogSummaryIntegrity()
        {
            if (!File.Exists(SystemSettings.Current.FlightLogsSummaryFile)) {
                //AAJ-2599 don't count on this in winCE, regenerate file if it doesn't exist
                GenerateFlightLogsSummary();
                return;
            }
            FlightLogCollection savedFlightLogs = GetAllFlightLogs();
            string[] filenamesInDirectory = Directory.GetFiles(SystemSettings.Current.FlightLogsDirectory, "*." + FILE_EXTENSION);
            if (filenamesInDirectory.Length != savedFlightLogs.Count) {
                GenerateFlightLogsSummary();
            }
        }

        [NotNull]
        public static FlightLogCollection GetAllFlightLogs()
        {
            return GetFlightLogs();
        }

        [NotNull]
        public static FlightLogCollection GetRecentFlightLogs()
        {
            return GetFlightLogs(recentOnly: true);
        }

        /// <summary>
        /// Reads summary rows of six fields: file name, start time, end time, distance in metres,
        /// departure and arrival. Rows with any other field count are skipped. A bad time or
        /// distance in a six-field row throws out of the method. A missing summary file gives an
        /// empty collection.
        /// </summary>
        private static FlightLogCollection GetFlightLogs(bool recentOnly = false)
        {
            var output = new FlightLogCollection();

            if (File.Exists(SystemSettings.Current.FlightLogsSummaryFile)) {
                List<List<string>> lines = DelimitedTextReader2.ParseFromFile(SystemSettings.Current.FlightLogsSummaryFile, ',');
                for (int i = 0; i < lines.Count; ++i) {
                    List<string> line = lines[i];
                    if (line.Count != 6) { continue; }
                    DateTime endDate = ParseFlightLogDateTime(line[2]);
                    if (recentOnly) {
                        DateTime now = DateTime.UtcNow;
                        // A recent log is one that ended no more than seven days before now. One
                        // that ended eight days ago is left out.
                        if (now - endDate > TimeSpan.FromDays(7)) {
                            continue;
                        }
                    }
                    output.Add(new FlightLog(
                        line[0],
                        ParseFlightLogDateTime(line[1]),
                        endDate,
                        new Distance(float.Parse(line[3], CultureInfo.InvariantCulture), DistanceUnit.Metres),
                        line[4],
                        line[5]));
                }

                // The comparison has y before x, so it sorts in descending order by file name. For
                // names made from the timestamp format, this puts the newest log first.
                output.Sort((x, y) => StringComparer.CurrentCulture.Compare(y.LogFileName, x.LogFileName));
            }

            return output;
        }

        /// <summary>
        /// Appends the open log's summary row and drops the writer. It returns the closed file's
        /// path so the caller can read it back now that it is no longer open, and returns null when
        /// nothing was open.
        /// </summary>
        public string CloseOpenFlightLog()
        {
            if (s_flightLogWriter != null) {
                var currentlyOpenFlightLogPath = s_flightLogWriter.FlightLogPath;
                Logging.Instance.LogInformation("Closing flight log " + Path.GetFileName(currentlyOpenFlightLogPath));
                s_flightLogWriter.AddFlightLogToSummary();
                s_flightLogWriter = null;
                return currentlyOpenFlightLogPath;
            }
            return null;
        }

        /// <summary>
        /// Sets the fixed thresholds: stop logging below 5 knots and end the log after 5 minutes
        /// under that speed. It also converts the interval setting from seconds; for example, a
        /// setting of 10 allows one fix per 10 seconds.
        /// </summary>
        public void Initialise()
        {
            _logStopBelowSpeed = new Speed(5, SpeedUnit.Knots);
            _timeLimit = new TimeSpan(0, 5, 0);
            _loggingInterval = TimeSpan.FromSeconds((double) DeviceSettings.Current.FlightLoggingInterval);
        }

        /// <summary>
        /// Called for every fix. A fix is dropped when it arrives more than 250 ms before _nextLog.
        /// For example, with _nextLog at 12:00:10, a fix at 12:00:09.8 is taken and one at
        /// 12:00:09.7 is dropped. Slow fixes never start a log. Once a log is open, the first slow
        /// fix starts the timer and is still written. A slow fix more than five minutes after that
        /// first one is written last, then the log is closed.
        /// </summary>
        public void Log(GpsData gpsData)
        {
            if (gpsData == null) {
                return;
            }

            if (!LoggingEnabled) {
                CloseOpenFlightLog();
                return;
            }

            if ((_nextLog - gpsData.Date).TotalMilliseconds > 250) {
                return;
            }

            if (!LogAtAllSpeeds) {
                // Re-read from application settings on each call until it becomes true. After that
                // it stays true unless a caller sets it back.
                LogAtAllSpeeds = ApplicationSettings.Current.LogLocationWhileStationary == OnOff.On;
            }

            if (!LogAtAllSpeeds) {
                if (gpsData.Speed < _logStopBelowSpeed) {
                    if (s_flightLogWriter == null) {
                        return;
                    }
                    else if (!_wentUnderSpeedLimit.HasValue) {
                        _wentUnderSpeedLimit = gpsData.Date;
                    }
                    else if (gpsData.Date > _wentUnderSpeedLimit.Value + _timeLimit) {
                        s_flightLogWriter.WriteGpsData(gpsData);
                        var oldLogPath = CloseOpenFlightLog();
                        // The closed log is read back from disk for the event, and its value may
                        // be null when an end of the flight has no nearest airfield.
                        if (FlightLogWasClosed != null && _hasExceededEnableFlightLogEndingSpeed) {
                            _hasExceededEnableFlightLogEndingSpeed = false;
                            FlightLogWasClosed(this, new EventArgs<FlightLog>(GetFlightLogFromFile(oldLogPath)));
                        }
                        return;
                    }
                }
                else {
                    if (gpsData.Speed > _enableEndingFlightLogMinSpeed) {
                        _hasExceededEnableFlightLogEndingSpeed = true;
                    }
                    // Any fix at or above the stop speed ends the slow spell, so the five-minute
                    // timer restarts from zero on the next slow fix.
                    _wentUnderSpeedLimit = null;
                }
            }

            if (s_flightLogWriter == null) {
                StartFlightLog(gpsData);
                // StartFlightLog swallows its exceptions, so the writer can still be null here;
                // the fix is then dropped and the next fix tries again.
                if (s_flightLogWriter == null) {
                    return;
                }
            }

            // check if we are allowed to log the current gpsData
            if (gpsData.Speed >= _logStopBelowSpeed || this.LogAtAllSpeeds || _wentUnderSpeedLimit != null) {
                s_flightLogWriter.WriteGpsData(gpsData);
                // The interval counts from this fix's own timestamp, not from wall-clock time, so
                // gaps in the GPS feed do not build up a backlog.
                _nextLog = gpsData.Date.Add(_loggingInterval);
            }
        }

        private void StartFlightLog(GpsData gpsData)
        {
            Logging.Instance.LogInformation(String.Format("StartFlightLog - Speed {0} kn ", gpsData.Speed.Knots));
            AirfieldWrapper departureAirfield = AirfieldService.Instance.GetClosestAirfield(gpsData.Location);
            var newLog = new FlightLog(-1, gpsData.Date, gpsData.Date, DateTime.MinValue, -1, new Distance(0, DistanceUnit.Metres), string.Empty, departureAirfield == null ? "" : departureAirfield.Name,
                                       string.Empty, -1, false);
            StartFlightLog(gpsData, newLog);
        }

        /// <summary>
        /// Any log already open has its summary row appended before it is replaced. The new writer
        /// is keyed on the fix time in UTC and gets this fix as its first row. Failures are logged,
        /// not thrown.
        /// </summary>
        public void StartFlightLog(GpsData gpsData, FlightLog newLog)
        {
            try {
                if (s_flightLogWriter != null) {
                    s_flightLogWriter.AddFlightLogToSummary();
                }
                s_flightLogWriter = new FlightLogWriter(gpsData.Date.ToUniversalTime());
                s_flightLogWriter.WriteGpsData(gpsData);
                _wentUnderSpeedLimit = null;
                if (FlightLogStarted != null) {
                    FlightLogStarted(this, System.EventArgs.Empty);
                }
            }
            catch (Exception ex) {
                Logging.Instance.LogError(String.Format("Unable to start flightLog: {0}\n{1}", ex.Message, ex.StackTrace), ex);
            }
        }

        /// <summary>
        /// The extension is added when missing, and Path.GetFileName strips any directory part, so
        /// only a file directly in the logs directory can be deleted. Passing false lets a caller
        /// delete several logs and rebuild the summary once.
        /// </summary>
        public void DeleteFlightLog(string filename, bool regenerateSummary = true)
        {
            if (filename == null) {
                return;
            }
            if (!filename.EndsWith("." + FILE_EXTENSION)) {
                filename += "." + FILE_EXTENSION;
            }

            File.Delete(Path.Combine(SystemSettings.Current.FlightLogsDirectory, Path.GetFileName(filename)));
            if (regenerateSummary) { GenerateFlightLogsSummary(); }
        }

        [NotNull]
        public static string GetFlightLogDetails([NotNull] FlightLog flightLog)
        {
            // The localized word for "at" is placeholder {2} and is used in both the takeoff and
            // landing lines. Dates use the vocabulary's date format and time format joined by a
            // space.
            return String.Format("{0}:" +
                    "\r\n    {1} {2} {3}" +
                    "\r\n\r\n{4}:" +
                    "\r\n    {5} {2} {6}" +
                    "\r\n\r\n{7}:" +
                    "\r\n    {8}",
                    VocabularyService.Instance.GetText("FlightLog.Takeoff"), flightLog.From, VocabularyService.Instance.GetText("FlightLog.At"), flightLog.StartDate.ToString(VocabularyService.Instance.GetText("DateFormat") + " " + VocabularyService.Instance.GetText("TimeFormat")),
                    VocabularyService.Instance.GetText("FlightLog.Landing"), flightLog.To, flightLog.EndDate.ToString(VocabularyService.Instance.GetText("DateFormat") + " " + VocabularyService.Instance.GetText("TimeFormat")),
                    VocabularyService.Instance.GetText("FlightLog.MinutesFlown"), flightLog.MinutesLogged);
        }

        [CanBeNull]
        public FlightLog GetFlightLogFromFile([NotNull] string path)
        {
            var gpsDataArray = GetFlightLogDataFromPath(path);
            if (gpsDataArray == null || gpsDataArray.Length == 0) {
                return null;
            }
            AirfieldWrapper from = AirfieldService.Instance.GetClosestAirfield(gpsDataArray[0].Location);
            AirfieldWrapper to = AirfieldService.Instance.GetClosestAirfield(gpsDataArray[gpsDataArray.Length - 1].Location);

            if ((from == null) || (to == null)) {
                return null;
            }

            return new FlightLog(Path.GetFileNameWithoutExtension(path), gpsDataArray[0].Date, gpsDataArray[gpsDataArray.Length - 1].Date,
                                 GetTotalDistance(gpsDataArray), from.Name, to.Name);
        }

        /// <summary>
        /// Sums the distances between each fix and the next. Three fixes give two legs, and zero or
        /// one fix gives 0 metres.
        /// </summary>
        internal static Distance GetTotalDistance([NotNull] GpsData[] gpsDataArray)
        {
            float totalMetres = 0;
            for (int i = 0; i < gpsDataArray.Length - 1; i++) {
                GpsData curPos = gpsDataArray[i];
                GpsData nextPos = gpsDataArray[i + 1];
                Distance dist = CalculationService.DistanceBetween(curPos, nextPos);
                totalMetres += dist.Metres;
            }
            return new Distance(totalMetres, DistanceUnit.Metres);
        }

        [CanBeNull]
        public static GpsData[] GetFlightLogDataForFlightLog([NotNull] FlightLog flightLog)
        {
            return GetFlightLogDataFromFile(flightLog.LogFileName);
        }

        [CanBeNull]
        private static GpsData[] GetFlightLogDataFromFile([NotNull] string filename)
        {
            if (!filename.EndsWith("." + FILE_EXTENSION)) {
                filename += "." + FILE_EXTENSION;
            }
            try {
                if (File.Exists(Path.Combine(SystemSettings.Current.FlightLogsDirectory, filename))) {
                    return GetFlightLogDataFromPath(Path.Combine(SystemSettings.Current.FlightLogsDirectory, filename));
                }
                GenerateFlightLogsSummary();
            }
            catch (FileNotFoundException ex) {
                Logging.Instance.LogError("Flight log not found", ex);
                GenerateFlightLogsSummary();
            }
            catch (Exception ex) {
                Logging.Instance.LogError(String.Format("Failed to parse Flightlog {0}", filename), ex.Message);
                // DO NOT regenerate the flight log summary! if it missed a flight log then regenerating it might break the program!
            }
            return new GpsData[] {};
        }

        public static Route GetSimplifiedRouteFromFlightLog([NotNull] FlightLog flightLog)
        {
            var flightLogData = GetFlightLogDataFromFile(flightLog.LogFileName);
            return GetSimplifiedRouteFromGpsData(flightLogData);
        }

        /// <summary>
        /// Keeps every 60th fix starting with the first. For example, 150 fixes give waypoints from
        /// indices 0, 60 and 120, so the final fix is kept only when its index is a multiple of 60.
        /// Null or empty data gives an empty route.
        /// </summary>
        public static Route GetSimplifiedRouteFromGpsData([CanBeNull] GpsData[] data)
        {
            var route = new Route();
            if (data == null || data.Length == 0) {
                return route;
            }
            for (int i = 0; i < data.Length; i += 60) {
                route.Add(new Waypoint(data[i]));
            }
            return route;
        }

        [CanBeNull]
        private static GpsData[] GetFlightLogDataFromPath([NotNull] string filePath)
        {
            // Returns null for the file the open writer is using, so no reader touches it while
            // fixes are still being appended. The comparison is an exact string match on the full
            // path.
            if (s_flightLogWriter != null && filePath == s_flightLogWriter.FlightLogPath) {
                return null;
            }

            string str;
            FileInfo file = null;
            try {
                file = new FileInfo(filePath);
                str = Garvelin.IO.FileHelper.ReadAllText(filePath);
            }
            catch (Exception ex) {
                Logging.Instance.LogError("Failed to read file: " + filePath, ex);
                if (file != null) {
                    // File attributes are logged to help diagnose the read failure. The method
                    // still returns null.
                    string info =
                        $"Exists: {file.Exists}\n" +
                        $"Read Only: {file.IsReadOnly}\n" +
                        $"Attributes: {file.Attributes}\n" +
                        $"Creation Time: {file.CreationTime}\n" +
                        $"Last Access Time: {file.LastAccessTime}\n" +
                        $"Last Write Time: {file.LastWriteTime}\n" +
                        $"Size: {file.Length} bytes\n";
                    Logging.Instance.LogInformation(info);
                }
                return null;
            }

            return GetFlightLogDataFromString(str);
        }

        [NotNull]
        private static GpsData[] GetFlightLogDataFromString([NotNull] string str)
        {
            List<List<string>> lines = DelimitedTextReader2.Parse(str, ',');
            var data = new List<GpsData>(lines.Count);
            for (int i = 0; i < lines.Count; i++) {
                GpsData gpsData = GpsDataFromCsvLine(lines[i]);
                if (gpsData != null) {
                    data.Add(gpsData);
                }
            }

            return data.ToArray();
        }

        [NotNull]
        public static string[] GetSavedFlightLogFilePaths()
        {
            string[] filenamesInDirectory = Directory.GetFiles(SystemSettings.Current.FlightLogsDirectory, "*." + FILE_EXTENSION);
            return filenamesInDirectory;
        }

        [CanBeNull]
        private static GpsData GpsDataFromCsvLine([NotNull] List<string> line)
        {
            if (line.Count < 6) {
                return null;
            }
            if (line.Count >= 8) {
                return new GpsData(
                    DateTime.ParseExact(line[0], FILENAME_DATE_FORMAT, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal),
                    Double.Parse(line[1], CultureInfo.InvariantCulture), Double.Parse(line[2], CultureInfo.InvariantCulture),
                    Single.Parse(line[3], CultureInfo.InvariantCulture), Single.Parse(line[4], CultureInfo.InvariantCulture),
                    Single.Parse(line[5], CultureInfo.InvariantCulture), Single.Parse(line[6], CultureInfo.InvariantCulture), Single.Parse(line[7], CultureInfo.InvariantCulture)
                    );
            }
            else {
                return new GpsData(
                    DateTime.ParseExact(line[0], FILENAME_DATE_FORMAT, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal),
                    Double.Parse(line[1], CultureInfo.InvariantCulture), Double.Parse(line[2], CultureInfo.InvariantCulture),
                    Single.Parse(line[3], CultureInfo.InvariantCulture), Single.Parse(line[4], CultureInfo.InvariantCulture),
                    Single.Parse(line[5], CultureInfo.InvariantCulture), 0, 0
                    );
            }
        }

        /// <summary>
        /// A null path means a startup check. It does nothing when a summary already exists. When
        /// there is no legacy FlightLog file in the user directory, it only makes sure a summary
        /// exists. Otherwise each visible log from the mapper has its entries reversed and written
        /// to a new abfl file, unless a file with that start-time name already exists.
        /// </summary>
        public static void UpgradeFlightLogs([CanBeNull] string databasePath)
        {
            if (databasePath == null) {
                if (File.Exists(SystemSettings.Current.FlightLogsSummaryFile)) {
                    return;
                }
                if (!File.Exists(Path.Combine(SystemSettings.Current.UserDirectory, "FlightLog"))) {
                    if (!File.Exists(SystemSettings.Current.FlightLogsSummaryFile)) {
                        GenerateFlightLogsSummary();
                    }
                    return;
                }
            }
            try {
                var logMapper = databasePath == null ? new FlightLogMapper() : new FlightLogMapper(databasePath);
                var logs = logMapper.GetVisibleFlightLogs();
                for (int i = 0; i < logs.Count; ++i) {
                    FlightLog log = logs[i];
                    IList<GpsData> gpsData = logMapper.GetLogEntries(log.Id).Reverse();
                    if (!File.Exists(Path.Combine(SystemSettings.Current.FlightLogsDirectory,
                                                  log.StartDate.ToString(FILENAME_DATE_FORMAT) + "." + FILE_EXTENSION))) {
                        var flightLogWriter = new FlightLogWriter(log.StartDate);
                        for (int j = 0; j < gpsData.Count; ++j) {
                            flightLogWriter.WriteGpsData(gpsData[j]);
                        }
                    }
                }
                // The summary is rebuilt here only for an explicit database path. In the startup
                // case the summary is still missing, so CheckFlightLogSummaryIntegrity in the
                // static constructor rebuilds it.
                if (databasePath != null) {
                    GenerateFlightLogsSummary();
                }
                logMapper = null;
                // Forces finalizers of the dropped mapper to run before the finally block moves
                // the legacy file.
                GC.Collect();
                GC.WaitForPendingFinalizers();
            }
            catch (Exception ex) {
                Logging.Instance.LogError("Failed to upgrade flight logs.", ex);
            }
            finally {
                // Runs even when the conversion failed, so the legacy file is moved aside and is
                // not converted again at the next start. It takes the first free suffix, such as
                // FlightLog.old0, then FlightLog.old1.
                if (databasePath == null) {
                    var oldPath = Path.Combine(SystemSettings.Current.UserDirectory, "FlightLog") + ".old";
                    int counter;
                    for (counter = 0; File.Exists(oldPath + counter.ToString()); ++counter) {}
                    oldPath += counter.ToString();
                    File.Move(Path.Combine(SystemSettings.Current.UserDirectory, "FlightLog"), oldPath);
                }
            }
        }

        /// <summary>
        /// Deletes and rewrites the summary under FlightLogLockObject, adding one row per abfl file
        /// found. With no files the method returns before writing, so the summary stays absent
        /// until a later rebuild or append.
        /// </summary>
        public static void GenerateFlightLogsSummary()
        {
            Console.WriteLine("GenerateFlightLogsSummary");
            lock (FlightLogLockObject) {
                if (File.Exists(SystemSettings.Current.FlightLogsSummaryFile)) {
                    File.Delete(SystemSettings.Current.FlightLogsSummaryFile);
                }

                string[] filenamesInDirectory = GetSavedFlightLogFilePaths();
                if (filenamesInDirectory.Length == 0) {
                    return;
                }
                using (var file = File.OpenWrite(SystemSettings.Current.FlightLogsSummaryFile)) {
                    using (var sw = new StreamWriter(file)) {
                        for (int i = 0; i < filenamesInDirectory.Length; ++i) {
                            AddFlightLogToSummary(sw, Path.GetFileName(filenamesInDirectory[i]));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Appends a single row, creating the summary file if it does not exist. Errors are logged
        /// rather than thrown, so closing a log never fails because of the summary.
        /// </summary>
        internal static void AddFlightLogToSummary([NotNull] string filename)
        {
            try {
                using (var file = new FileStream(SystemSettings.Current.FlightLogsSummaryFile, FileMode.Append, FileAccess.Write)) {
                    using (var sw = new StreamWriter(file)) {
                        AddFlightLogToSummary(sw, filename);
                    }
                }
            }
            catch (Exception ex) {
                Logging.Instance.LogError("FlightLogService.AddFlightLogToSummary() Failed to add flight log " + filename + " " + ex.Message, ex);
            }
        }

        /// <summary>
        /// A log needs at least two fixes to get a row such as
        /// `name.abfl,&lt;start&gt;,&lt;end&gt;,1523.4,"A","B"`, with both times in UTC in the
        /// file-name format and the metres in invariant culture. Departure and arrival names are
        /// quoted and fall back to "Unknown".
        /// </summary>
        internal static void AddFlightLogToSummary([NotNull] TextWriter textWriter, [NotNull] string filename)
        {
            GpsData[] flightLogGpsData = GetFlightLogDataFromFile(filename);
            if (flightLogGpsData != null && flightLogGpsData.Length > 1) {
                var fromAirfield = AirfieldService.Instance.GetClosestAirfield(flightLogGpsData[0].Location);
                var toAirfield = AirfieldService.Instance.GetClosestAirfield(flightLogGpsData[flightLogGpsData.Length - 1].Location);

                string fromName = fromAirfield == null ? "Unknown" : fromAirfield.Name;
                string toName = toAirfield == null ? "Unknown" : toAirfield.Name;

                textWriter.Write(String.Format(CultureInfo.InvariantCulture, "{0},{1},{2},{3},\"{4}\",\"{5}\"\r\n",
                                               filename,
                                               flightLogGpsData[0].Date.ToUniversalTime().ToString(FILENAME_DATE_FORMAT),
                                               flightLogGpsData[flightLogGpsData.Length - 1].Date.ToUniversalTime().ToString(FILENAME_DATE_FORMAT),
                                               GetTotalDistance(flightLogGpsData).Metres,
                                               fromName,
                                               toName));
            }
            else {
                var curLog = Path.Combine(SystemSettings.Current.FlightLogsDirectory, filename);

                // NOTE file contention with FlightLogWriter.WaitForFileAccess when trying to add current flight log to summary
                if (s_flightLogWriter != null && s_flightLogWriter.FlightLogPath != curLog) {
                    File.Delete(curLog);
                }
            }
        }

        public static bool IsFlightLogInstalled([NotNull] string name)
        {
            // Only a name with no dot at all gets the extension; any name containing a dot is
            // looked up unchanged.
            if (!name.Contains(".")) {
                name += "." + FILE_EXTENSION;
            }
            return File.Exists(Path.Combine(SystemSettings.Current.FlightLogsDirectory, name));
        }

        public static void DeleteAll()
        {
            // Removes every log and then recreates the empty directory, so later writers and
            // directory listings still find it.
            Directory.Delete(SystemSettings.Current.FlightLogsDirectory, true);
            if (!Directory.Exists(SystemSettings.Current.FlightLogsDirectory)) {
                Directory.CreateDirectory(SystemSettings.Current.FlightLogsDirectory);
            }
        }

        public void SoftDeleteFlightLog(string name)
        {
            var filename = Path.Combine(SystemSettings.Current.FlightLogsDirectory, name);
            // The added suffix takes the file out of the abfl listing, so a summary rebuild drops
            // it while its data stays on disk.
            File.Move(filename, filename + ".deletedflightlog");
        }

        /// <summary>
        /// Fewer than two logs leaves everything unchanged. Logs with no readable fixes are also
        /// removed from the caller's list. For example, three logs where the middle one is empty
        /// leave two, and those are merged. The originals are soft-deleted, then one new log, named
        /// by the first fix of the first log, gets all fixes in list order.
        /// </summary>
        public void MergeFlightLogs([NotNull] IList<FlightLog> flightLogs)
        {
            if (flightLogs.Count <= 1) {
                return;
            }

            var gpsDataArr = new List<GpsData[]>(flightLogs.Count);
            foreach (FlightLog log in flightLogs) {
                GpsData[] data = GetFlightLogDataForFlightLog(log);
                if (data != null) {
                    gpsDataArr.Add(data);
                } else {
                    gpsDataArr.Add(new GpsData[] {});
                }
            }

            // Empty logs are removed from both lists in step so indices stay matched. Logs whose
            // data came back null were added as empty, so they are removed here as well.
            for (int i = 0; i < gpsDataArr.Count; ++i) {
                if (gpsDataArr[i].Length == 0) {
                    flightLogs.RemoveAt(i);
                    // Stepping i back makes the loop re-check the element that slid down into slot
                    // i.
                    gpsDataArr.RemoveAt(i--);
                }
            }

            if (gpsDataArr.Count < 2) {
                return;
            }

            foreach (FlightLog f in flightLogs) {
                SoftDeleteFlightLog(f.LogFileName);
            }
            // The merged file is named from the first remaining log in list order, so the caller's
            // order decides both the name and the order of the fixes.
            var writer = new FlightLogWriter(gpsDataArr.First()[0].Date);
            foreach (GpsData[] gpsDataCollection in gpsDataArr) {
                for (int j = 0; j < gpsDataCollection.Length; ++j) {
                    writer.WriteGpsData(gpsDataCollection[j]);
                }
            }
            // The rebuild drops the rows of the soft-deleted originals and adds the merged log.
            GenerateFlightLogsSummary();
        }
    }
}
