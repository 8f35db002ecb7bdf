/*
 * Tracks the device's current position by sending fixes from a GeoCoordinateWatcher, a manual
 * position, a staleness timer and a demo simulator through one update path, LocationsUpdated. That
 * method sets LastLocation, a knots-based GpsData copy, a five-entry history and the magnetic
 * correction, and raises LocationChanged. In real mode it also writes the position to a CSV file
 * and the flight log on a background thread. The constructor reads the CSV back, so the previous
 * session's position is available before the first fix. While EnableDemoMode is on, a flag drops
 * watcher fixes so only the simulator moves the position.
 */
using System;
using System.Collections.Generic;
using PRITEDEX.Freedom.Domain;
using PRITEDEX.Freedom.Service;
using PRITEDEX.Freedom.Settings;
using Garvelin.Common;
using Garvelin.Components.Common;
using Garvelin.Core;
using Garvelin.Threading;
using CoreLocation;
using Foundation;
using System.IO;
using System.Device.Location;
using System.Threading;
using System.Globalization;

namespace Garvelin.iOS.MapEngine
{
    public class CurrentLocationManager
    {
        /// <summary>
        /// Holds the last position as "latitude,longitude" in invariant culture; it is written
        /// after every non-demo update and read once in the constructor.
        /// </summary>
        private static readonly string s_lastLocationFilePath =
            Path.Combine(Garvelin.Core.SettingsManager.DataDirectory, "LastLocation.csv");

        /// <summary>
        /// UTC time of the last update that counted as a new fix; the timer measures staleness from
        /// it, and watcher speed derivation requires it to be set.
        /// </summary>
        DateTime _lastLocationUpdateTime;
        /// <summary>
        /// Course of the last update that passed the course/accuracy check, reused when a later
        /// update fails that check.
        /// </summary>
        double _lastKnownCourse;

        public event EventHandler<LocationChangedEventArgs> LocationChanged;

        public GpsData LastLocationGpsData { get; private set; }
        public CLLocation LastLocation { get; private set; }

        /// <summary>
        /// Most recent GpsData values, oldest first, capped at five by LocationsUpdated.
        /// </summary>
        public Queue<GpsData> PreviousGpsData { get; private set; }
        public double MagneticHeading { get; private set; }
        public double TrueHeading { get; private set; }

        /// <summary>
        /// Serialises the background writes of the CSV file and flight log so that queued writes do
        /// not interleave.
        /// </summary>
        private readonly object _flightLogWriteLock = new object();
        Timer _updateTimer;
        GeoCoordinateWatcher _watcher;

        private readonly DemoModeLocationManager _demoModeLocationManager;

        public DemoModeLocationManager DemoModeLocationManager
        {
            get { return _demoModeLocationManager; }
        }

        /// <summary>
        /// Cleared while demo mode is on so that watcher fixes are dropped.
        /// </summary>
        private bool _updateRealLocation = true;

        public CurrentLocationManager()
        {
            // A restored position carries only latitude and longitude; its GpsData copy is built
            // here because LocationsUpdated has not run yet.
            LastLocation = GetPreviousSessionLastLocation();
            if (LastLocation != null)
            {
                LastLocationGpsData = new GpsData(
                    LastLocation.Timestamp.DateTime,
                    LastLocation.Coordinate.Latitude,
                    LastLocation.Coordinate.Longitude,
                    Convert.ToSingle(LastLocation.Altitude),
                    new Speed(LastLocation.Speed, SpeedUnit.MetersPerSecond).Knots,
                    (float)LastLocation.Course,
                    0,
                    0);
            }

            PreviousGpsData = new Queue<GpsData>();

            SettingsManager.TransmitCurrentLocationMinimumInterval = 1;

            // High accuracy is requested; status changes are only logged, while position changes
            // feed LocationsUpdated.
            _watcher = new GeoCoordinateWatcher(GeoPositionAccuracy.High);
            _watcher.StatusChanged += this.watcher_StatusChanged;
            _watcher.PositionChanged += this.watcher_PositionChanged;
            _watcher.Start();

            // First tick after 5 s, then every 20 s; when no counted fix has arrived for over 25
            // s, the last position is reissued with 1000 m accuracies, keeping coordinates,
            // altitude and timestamp, so LastLocationAccuracy then reads "1km".
            _updateTimer = new Timer(stateInfo =>
            {
                if (LastLocation != null)
                {
                    if ((DateTime.UtcNow - _lastLocationUpdateTime).TotalSeconds > 25)
                    {
                        LastLocation = new CLLocation(
                            LastLocation.Coordinate,
                            LastLocation.Altitude,
                            1000,
                            1000,
                            LastLocation.Timestamp);

                        // The same object is passed as old and new, so the update time is not
                        // refreshed unless LocationsUpdated substitutes the object, and the check
                        // repeats on each tick until a real fix arrives.
                        ForceUpdateLocation(LastLocation, LastLocation);
                    }
                }

            }, null, 5000, 20000);

            _demoModeLocationManager = new DemoModeLocationManager(this);
        }

        /// <summary>
        /// Opens the CSV with shared read/write access and creates it if absent; on failure it logs
        /// and returns null.
        /// </summary>
        private FileStream GetLocationFileStream()
        {
            try
            {
                return File.Open(s_lastLocationFilePath, FileMode.OpenOrCreate, FileAccess.ReadWrite,
                    FileShare.ReadWrite);
            }
            catch (Exception ex)
            {
                Logging.Instance.LogError(string.Format("{0} GetLocationFileStream cannot open file {1}", GetType(),
                    s_lastLocationFilePath), ex);
                return null;
            }
        }

        private void watcher_StatusChanged(object sender, GeoPositionStatusChangedEventArgs e)
        {
            // Status values not listed below are logged with empty text.
            string status = "";
            switch (e.Status)
            {
                case GeoPositionStatus.Initializing: status = "Working on location fix"; break;
                case GeoPositionStatus.Ready: status = "Have location"; break;
                case GeoPositionStatus.NoData: status = "No data"; break;
                case GeoPositionStatus.Disabled: status = "Disabled"; break;
            }

            Logging.Instance.LogInformation(string.Format("GeoWatcher Status: {0}", status));
        }

        private void watcher_PositionChanged(object sender, GeoPositionChangedEventArgs<GeoCoordinate> e)
        {
            // Drops fixes while demo mode is running.
            if (!_updateRealLocation) return;

            if (e == null || e.Position == null || e.Position.Location == null) return;

            var previousLocation = LastLocation;

            var loc = e.Position.Location;
            if (loc != null)
            {
                // Builds a CLLocation from the watcher fix and fills speed and course from the
                // previous location when the receiver reports them as NaN.
                var newLocation = new CLLocation();
                newLocation.Altitude = loc.Altitude;
                newLocation.Coordinate = new CLLocationCoordinate2D(loc.Latitude, loc.Longitude);
                newLocation.HorizontalAccuracy = loc.HorizontalAccuracy;

                if (!double.IsNaN(loc.Speed))
                {
                    newLocation.Speed = loc.Speed;
                }
                else
                {
                    // Derivation needs both a previous location and a prior counted fix; a
                    // restored previous-session position alone does not qualify, because
                    // _lastLocationUpdateTime is still default.
                    if (previousLocation != null && previousLocation.Timestamp != null &&
                        _lastLocationUpdateTime != default(DateTime))
                    {
                        TimeSpan time = DateTime.UtcNow - previousLocation.Timestamp.DateTime.ToUniversalTime();
                        Distance distance = CalculationService.DistanceBetween(new Location(loc.Latitude, loc.Longitude, 0), new Location(previousLocation.Coordinate.Latitude, previousLocation.Coordinate.Longitude, 0));
                        // When the receiver reports no speed, it is derived from distance over
                        // elapsed time, e.g. 500 m in 10 s gives 50 m/s. Before the first real
                        // fix, or with no time elapsed, the speed is 0.
                        newLocation.Speed = time.TotalSeconds > 0 ? distance.Metres / time.TotalSeconds : 0;
                    }
                    else
                    {
                        newLocation.Speed = 0;
                    }
                }

                newLocation.VerticalAccuracy = loc.VerticalAccuracy;

                // The timestamp is the moment of handling, and the next derived speed measures
                // elapsed time from it.
                newLocation.Timestamp = new NSDate();

                if (!double.IsNaN(loc.Course))
                {
                    newLocation.Course = loc.Course;
                }
                else
                {
                    // A missing course becomes the bearing from the previous position to this one,
                    // or 0 when there is no previous position.
                    if (previousLocation != null)
                    {
                        newLocation.Course = Convert.ToDouble(
                            CalculationService.GetBearing(
                                new Location(previousLocation.Coordinate.Latitude, previousLocation.Coordinate.Longitude, 0),
                                new Location(loc.Latitude, loc.Longitude, 0)).Degrees);
                    }
                    else
                    {
                        newLocation.Course = 0;
                    }
                }

                // Old location first and new last, since LocationsUpdated reads the newest from
                // the end; previousLocation may be null on the first fix.
                LocationsUpdated(new CLLocation[] { previousLocation, newLocation });
            }
            else
            {
                Logging.Instance.LogInformation(string.Format("GeoWatcher Position: {0}", "is null"));
            }
        }

        /// <summary>
        /// Parses the first two comma-separated fields as invariant-culture doubles and ignores any
        /// extra fields; a missing file, fewer than two fields, an unparsable value or a read error
        /// yields null.
        /// </summary>
        public CLLocation GetPreviousSessionLastLocation()
        {
            if (File.Exists(s_lastLocationFilePath))
            {
                try
                {
                    string[] latLongStrings = File.ReadAllText(s_lastLocationFilePath).Split(new[] { "," },
                        StringSplitOptions.None);
                    if (latLongStrings.Length >= 2)
                    {
                        double latitude, longitude;
                        if (double.TryParse(latLongStrings[0].Trim(), NumberStyles.Any, NumberFormatInfo.InvariantInfo,
                            out latitude) &&
                            double.TryParse(latLongStrings[1].Trim(), NumberStyles.Any, NumberFormatInfo.InvariantInfo,
                                out longitude))
                        {
                            return new CLLocation(latitude, longitude);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logging.Instance.LogError("CurrentLocationManager.GetPreviousSessionLastLocation()", ex);
                }
            }

            return null;
        }

        /// <summary>
        /// Entry point for updates that do not come from the watcher; the old location only decides
        /// whether the update time advances.
        /// </summary>
        public void ForceUpdateLocation(CLLocation newLocation, CLLocation oldLocation)
        {
            this.LocationsUpdated(new[] { oldLocation, newLocation });
        }

        /// <summary>
        /// Places the device at a user-given point with altitude 0, 1000 m accuracies and the
        /// current UTC time; because it is passed as both old and new, it does not count as a fresh
        /// fix unless LocationsUpdated substitutes the object.
        /// </summary>
        public void SetManualLocation(Location loc)
        {
            var nsDate = new NSDate();
            nsDate.DateTime = DateTime.UtcNow;
            var newLocation = new CLLocation(new CLLocationCoordinate2D(loc.Latitude, loc.Longitude), 0, 1000, 1000,
                nsDate);
            ForceUpdateLocation(newLocation, newLocation);
        }

        ///<summary>
        /// Efficient CLLocation update handler.
        /// Performs all the necessary tasks when Core Location has new data:
        /// - sets the last location, its GPS data and the magnetic correction
        /// - raises LocationChanged when location reporting is on
        /// - stores the last location and writes the flight log when not in demo mode.
        ///</summary>
        public void LocationsUpdated(CLLocation[] locations)
        {
            try
            {
                // Only the last element is the new location; the one before it, if any, only takes
                // part in the identity check below.
                CLLocation newLocation = locations[locations.Length - 1];

                // hack to work around simulator bug where Course is always 0 and HorizontalAccuracy is crazy
                if (newLocation.Course == 0 && newLocation.HorizontalAccuracy > 49)
                {
                    newLocation = new CLLocation(newLocation.Coordinate, newLocation.Altitude,
                        newLocation.HorizontalAccuracy, newLocation.VerticalAccuracy, _lastKnownCourse,
                        newLocation.Speed, newLocation.Timestamp);
                }
                else
                {
                    // stash course value for use if Course = 0 and HorizontalAccuracy > 49
                    _lastKnownCourse = newLocation.Course;
                }

                // set the new location
                LastLocation = newLocation;

                // The update time advances for a single-element call or when new and old are
                // different objects; passing the same object twice leaves it unchanged, so forced
                // refreshes do not reset the staleness timer.
                if (locations.Length == 1 || (locations.Length == 2 && newLocation != locations[locations.Length - 2]))
                {
                    _lastLocationUpdateTime = DateTime.UtcNow;
                }

                // GpsData stores speed in knots converted from m/s and leaves both accuracy fields
                // at 0.
                LastLocationGpsData = new GpsData(
                    LastLocation.Timestamp.DateTime,
                    LastLocation.Coordinate.Latitude,
                    LastLocation.Coordinate.Longitude,
                    (float)LastLocation.Altitude,
                    new Speed(LastLocation.Speed, SpeedUnit.MetersPerSecond).Knots,
                    (float)LastLocation.Course,
                    0,
                    0);

                // Keeps at most five entries: the sixth enqueue drops the oldest.
                PreviousGpsData.Enqueue(LastLocationGpsData);
                if (PreviousGpsData.Count > 5)
                {
                    PreviousGpsData.Dequeue();
                }

                // Recomputed from the new position on every update.
                MagneticCorrection = MagneticDeclinationService.GetDegrees(LastLocationGpsData.Latitude, LastLocationGpsData.Longitude);
                
                // Raised on the caller's thread, after all the state above is set.
                if (ApplicationSettings.Current.ReportLocation == OnOff.On && LocationChanged != null)
                {
                    LocationChanged.Invoke(this, new LocationChangedEventArgs(LastLocation, LastLocationGpsData));
                }

                // write to csv flight log
                if (!DemoModeLocationManager.Enabled)
                {
                    // File and flight-log writes run off the calling thread; newLocation is the
                    // possibly course-substituted object, and here the accuracies are kept, unlike
                    // in LastLocationGpsData.
                    PlatformDispatch.DispatchAsync(PlatformDispatchPriority.Background,
                        () =>
                        {
                            lock (_flightLogWriteLock)
                            {
                                string text = newLocation.Coordinate.Latitude.ToString(CultureInfo.InvariantCulture) +
                                              "," + newLocation.Coordinate.Longitude.ToString(CultureInfo.InvariantCulture);
                                // Overwrites the whole file, so it holds only the latest position,
                                // in the format GetPreviousSessionLastLocation parses.
                                File.WriteAllText(s_lastLocationFilePath, text);

                                FlightLogService.Instance.Log(new GpsData(
                                    newLocation.Timestamp.DateTime,
                                    newLocation.Coordinate.Latitude,
                                    newLocation.Coordinate.Longitude,
                                    (float)newLocation.Altitude,
                                    new Speed(newLocation.Speed, SpeedUnit.MetersPerSecond).Knots,
                                    (float)newLocation.Course,
                                    (float)newLocation.HorizontalAccuracy,
                                    (float)newLocation.VerticalAccuracy));
                            }
                        });
                }
            }
            catch (Exception ex)
            {
                // Any failure is logged and swallowed; steps already done before it stay in
                // effect, and nothing is thrown back to the watcher or timer.
                Logging.Instance.LogError(string.Format("{0} CurrentLocationManager.LocationsUpdated()", GetType()),
                    ex);
            }
        }

        public string LastLocationAccuracy
        {
            get
            {
                if (LastLocation == null)
                {
                    return "";
                }

                // Metres below 1000, otherwise whole kilometres: 35.4 gives "35m" and 2400 gives
                // "2km"; with no location the text is empty.
                return (LastLocation.HorizontalAccuracy >= 1000 ? (LastLocation.HorizontalAccuracy/1000).ToString("0") + "km" : LastLocation.HorizontalAccuracy.ToString("0") + "m");
            }
        }

        public static Location LocationFromCLLocation(CLLocation loc)
        {
            // Altitude is narrowed to float for Location.
            return new Location(loc.Coordinate.Latitude, loc.Coordinate.Longitude, Convert.ToSingle(loc.Altitude));
        }

        public float MagneticCorrection { get; private set; }

        /// <summary>
        /// Reading reflects the demo manager; writing switches between simulated and real updates.
        /// </summary>
        public bool EnableDemoMode
        {
            get { return this.DemoModeLocationManager.Enabled; }
            set
            {
                if (value == true)
                {
                    // The simulated track is seeded at the current position, when there is one,
                    // heading along the true heading at 100 knots; with none it does not move.
                    if (this.LastLocation != null)
                    {
                        this.DemoModeLocationManager.SetLastLocation(this.LastLocation.Coordinate.Latitude,
                            this.LastLocation.Coordinate.Longitude,
                            this.LastLocation.Altitude, 0, this._demoModeLocationManager.Speed);
                    }
                    DemoModeLocationManager.HeadingDegrees = TrueHeading;
                    DemoModeLocationManager.Speed = new Speed(100, SpeedUnit.Knots);

                    // Watcher fixes are cut off before the simulator starts, so the two sources do
                    // not both drive LocationsUpdated.
                    _updateRealLocation = false;
                    this.DemoModeLocationManager.Enable();
                }
                else
                {
                    // The simulator stops before real fixes are let through again.
                    this.DemoModeLocationManager.Disable();
                    _updateRealLocation = true;
                }
            }
        }
    }

    /// <summary>
    /// Carries the new position both as the CLLocation and as its knots-based GpsData copy.
    /// </summary>
    public class LocationChangedEventArgs : EventArgs
    {
        public LocationChangedEventArgs(CLLocation location, GpsData locationGpsData)
        {
            Location = location;
            LocationGpsData = locationGpsData;
        }

        public CLLocation Location { get; private set; }
        public GpsData LocationGpsData { get; private set; }
    }
}
