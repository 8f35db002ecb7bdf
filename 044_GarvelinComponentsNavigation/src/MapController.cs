/*
 * Keeps a registry of map extensions and fronts the route manager's active route, raising an event
 * when the auto-route flag changes. Adding a waypoint appends it to the active route, saves the
 * route, runs the completion callback and then switches auto-routing off. NavigateTo first clears
 * the route. It then either asks a road-routing extension for a route from the last GPS fix, or
 * builds a two-waypoint route from that fix to the target.
 */
namespace Garvelin.Components.Navigation
{
    using Talnotix.Core;
    using Garvelin.Components.Common;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public class MapController : IMapController
    {
        private readonly ITalnotixSettingsManager _settingsManager;
        private readonly IRouteManager _routeManager;
        private bool _autoRouteEnabled;
        private readonly ICurrentLocationManager _currentLocationManager;

        /// <summary>
        /// Keys are the concrete runtime types from GetType, so a lookup by an interface or base
        /// type T matches only when T is exactly the registered class.
        /// </summary>
        private readonly IDictionary<Type, IMapExtension> _mapExtensions = new Dictionary<Type, IMapExtension>();

        public MapController(ITalnotixSettingsManager settingsManager, IRouteManager routeManager, ICurrentLocationManager currentLocationManager)
        {
            _settingsManager = settingsManager;
            _routeManager = routeManager;
            _currentLocationManager = currentLocationManager;
        }

        /// <summary>
        /// Hands out a new list each call, so callers can enumerate it while extensions are being
        /// added.
        /// </summary>
        public IEnumerable<IMapExtension> MapExtensions => _mapExtensions.Values.ToList();

        public event EventHandler<bool> AutoRouteEnabledChanged;


        public bool AutoRouteEnabled
        {
            get
            {
                return _autoRouteEnabled;
            }
            set
            {
                // The event fires only on an actual change, so setting the same value twice raises
                // it at most once.
                var changed = value != _autoRouteEnabled;
                _autoRouteEnabled = value;
                if (changed)
                {
                    AutoRouteEnabledChanged?.Invoke(this, value);
                }
            }
        }

        public Route ActiveRoute
        {
            get
            {
                return _routeManager.ActiveRoute;
            }
        }

        public void AddWaypoint(Waypoint waypoint, Action completion)
        {
            _routeManager.ActiveRoute.Add(waypoint);

            this._routeManager.SaveCurrentRoute();

            if (completion != null)
            {
                completion();
            }

            // This runs after the completion callback, so that callback still sees the previous
            // flag value; any added waypoint ends auto-routing.
            AutoRouteEnabled = false;
        }

        public void ClearRoute()
        {
            AutoRouteEnabled = false;
            ActiveRoute.Clear();
            ActiveRoute.Name = "";

            // The in-memory route is emptied first, then the saved copy and the active waypoint
            // are removed.
            _routeManager.DeleteCurrentRoute();
            _routeManager.ClearActiveWaypoint();
        }

        public T GetMapExtension<T>() where T : IMapExtension
        {
            if (_mapExtensions.ContainsKey(typeof(T)))
            {
                return (T)_mapExtensions[typeof(T)];
            }
            // Returns null for reference types when nothing is registered under exactly T.
            return default(T);

        }

        public void NavigateTo(Location location, IGoogleMapsMapExtension mapExtension)
        {
            ClearRoute();
            if (mapExtension.ShouldUseRoadRouting)
            {
                // Both callbacks are empty, so success and failure go unreported here; false is
                // passed for appendToCurrentRoute.
                mapExtension.MakeRoadRoute(_currentLocationManager.LastLocationGpsData.Location.ToDecimalLatitudeLongitudeString(), location.ToDecimalLatitudeLongitudeString(), () => { }, ()=> { } , false);
            }
            else
            {
                // The start waypoint gets the ActiveRoute icon only when the current speed is
                // above Speed.Five_Knots, otherwise InactiveRoute.
                var waypointIcon = _currentLocationManager.LastLocationGpsData.Speed.MetresPerSecond > Speed.Five_Knots.MetresPerSecond ? WaypointIcon.ActiveRoute : WaypointIcon.InactiveRoute;
                // Each AddWaypoint call saves the route and sets AutoRouteEnabled to false, so the
                // route is saved twice, once after each waypoint. Both waypoints use the
                // configured default altitude.
                AddWaypoint(new Waypoint(0, "", _currentLocationManager.LastLocationGpsData.Latitude, _currentLocationManager.LastLocationGpsData.Longitude, _settingsManager.DefaultWaypointAltitude.Metres, 0) { Icon = waypointIcon }, null);
                AddWaypoint(new Waypoint(0, "", location.Latitude, location.Longitude, _settingsManager.DefaultWaypointAltitude.Metres, 0), null);
            }

        }

        public void AddMapExtension(IMapExtension mapExtension)
        {

            // Dictionary.Add throws ArgumentException if an extension of the same concrete type is
            // already registered, and Added is then never called.
            _mapExtensions.Add(mapExtension.GetType(), mapExtension);
            mapExtension.Added();

        }

        public bool HasMapExtension<T>() where T : IMapExtension
        {
            return _mapExtensions.ContainsKey(typeof(T));
        }
    }

    public interface ICurrentLocationManager
    {
        GpsData LastLocationGpsData { get; }
    }

    public interface IGoogleMapsMapExtension : IMapExtension
    {
        Action<string> NotificationAction { get; set; }
        bool ShouldUseRoadRouting { get; }
        void MakeRoadRoute(string from, string to, Action completeAction, Action failAction, bool appendToCurrentRoute = false);

    }

    public interface IMapController
    {
        event EventHandler<bool> AutoRouteEnabledChanged;
        IEnumerable<IMapExtension> MapExtensions { get; }

        Route ActiveRoute { get; }

        void AddMapExtension(IMapExtension mapExtension);

        bool HasMapExtension<T>() where T : IMapExtension;

        bool AutoRouteEnabled { get; set; }

        void ClearRoute();

        T GetMapExtension<T>() where T : IMapExtension;

        void AddWaypoint(Waypoint waypoint, Action completion);


        void NavigateTo(Location location, IGoogleMapsMapExtension mapExtension);
    }

    public interface IMapExtension
    {
        string Identifier { get; }

        void Added();

        void Setup();

        void UpdateFollow(float courseDegrees, double latitude, double longitude, Speed speed);

        void MapViewAppeared();
        void MapViewDisappeared();
    }

    public interface IRouteManager
    {
        Route ActiveRoute { get; }
        void SaveCurrentRoute();

        void DeleteCurrentRoute();

        void ClearActiveWaypoint();
    }
}
