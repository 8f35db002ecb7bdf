/*
 * Simulates a moving fix for demo mode. SetLastLocation seeds the start point, heading and speed,
 * and Enable starts a one-second timer that calls Move. Each Move advances the position along
 * HeadingDegrees by speed times the time since the last move, using
 * CalculationService.PointAtBearingFrom. It then passes the old and new fixes to
 * CurrentLocationManager.LocationsUpdated. All state is shared under _lock, and Move does nothing
 * until SetLastLocation has been called.
 */
using System;
using System.Threading;
using CoreLocation;
using Foundation;
using Garvelin.Components.Common;

namespace Garvelin.iOS.MapEngine
{
    /// <summary>
    /// Demo mode: a simulated track that starts at the last location and moves along
    /// HeadingDegrees at Speed, fed to the current location manager once a second as if it were a
    /// real fix.
    /// </summary>
    public class DemoModeLocationManager
    {
        private const int UpdateIntervalMilliseconds = 1000;

        private readonly CurrentLocationManager _currentLocationManager;
        private readonly object _lock = new object();
        private Timer _timer;
        private CLLocation _lastLocation;
        /// <summary>
        /// UTC time of the last advance. Distance comes from the real time elapsed since then, so a
        /// late timer tick still covers the right ground.
        /// </summary>
        private DateTime _lastMoved;

        public DemoModeLocationManager(CurrentLocationManager currentLocationManager)
        {
            _currentLocationManager = currentLocationManager;
            // 100 knots is about 51.44 m/s, roughly 51 metres per one-second tick.
            Speed = new Speed(100, SpeedUnit.Knots);
        }

        public bool Enabled { get; private set; }

        public double HeadingDegrees { get; set; }

        public Speed Speed { get; set; }

        /// <summary>
        /// Where the simulated track goes on from.
        /// </summary>
        public void SetLastLocation(double latitude, double longitude, double altitude, double headingDegrees, Speed speed)
        {
            lock (_lock)
            {
                HeadingDegrees = headingDegrees;
                Speed = speed;
                // Horizontal and vertical accuracy are both given as 10. Heading and speed ride
                // along as course and speed.
                _lastLocation = new CLLocation(new CLLocationCoordinate2D(latitude, longitude), altitude, 10, 10,
                    headingDegrees, speed.MetresPerSecond, new NSDate(DateTime.UtcNow));
                _lastMoved = DateTime.UtcNow;
            }
        }

        public void Enable()
        {
            lock (_lock)
            {
                Enabled = true;
                // Reset here so the first tick after enabling does not count the time spent
                // disabled as distance travelled.
                _lastMoved = DateTime.UtcNow;
                // Repeated Enable calls keep a single timer.
                if (_timer == null)
                {
                    _timer = new Timer(state => Move(), null, UpdateIntervalMilliseconds, UpdateIntervalMilliseconds);
                }
            }
        }

        public void Disable()
        {
            lock (_lock)
            {
                Enabled = false;
                // The timer is null when Enable was never called.
                _timer?.Dispose();
                _timer = null;
            }
        }

        /// <summary>
        /// Moves the track on by the distance covered since the last move and reports it.
        /// </summary>
        private void Move()
        {
            CLLocation previous;
            CLLocation next;
            lock (_lock)
            {
                if (!Enabled || _lastLocation == null)
                {
                    return;
                }

                DateTime now = DateTime.UtcNow;
                // Example: 51.44 m/s × 1.02 s elapsed gives about 52.5 m.
                double metres = Speed.MetresPerSecond * (now - _lastMoved).TotalSeconds;
                _lastMoved = now;

                previous = _lastLocation;
                Location moved = CalculationService.PointAtBearingFrom(
                    new Location(previous.Coordinate.Latitude, previous.Coordinate.Longitude, (float)previous.Altitude),
                    new Bearing(HeadingDegrees, BearingUnit.Degrees),
                    new Distance(metres, DistanceUnit.Metres));
                // Altitude is carried over from the previous fix, not taken from the moved
                // location.
                next = new CLLocation(new CLLocationCoordinate2D(moved.Latitude, moved.Longitude), previous.Altitude, 10, 10,
                    HeadingDegrees, Speed.MetresPerSecond, new NSDate(now));
                _lastLocation = next;
            }

            // Called outside the lock so the location manager's handling never runs while _lock is
            // held. The array lists the previous fix first, then the new one.
            _currentLocationManager.LocationsUpdated(new[] { previous, next });
        }
    }
}
