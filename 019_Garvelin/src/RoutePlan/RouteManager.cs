using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PRITEDEX.Freedom.Service;
using PRITEDEX.Freedom.Settings;
using Garvelin.Common;
using Garvelin.Components.Common;
using Garvelin.Components.Navigation;
using Garvelin.Core;
using Garvelin.IO;
using Garvelin.RoutePlan.Gpx;

namespace Garvelin.RoutePlan
{
    /// <summary>
    /// The active route and the saved routes. The active route is kept as CurrentRoute.gpx in the
    /// data folder (the file DocumentManager shares); saved routes are GPX files, one per route
    /// and named after it, in the synchronised Routes folder.
    /// </summary>
    public class RouteManager : IRouteManager
    {
        private const string CURRENT_ROUTE_FILE_NAME = "CurrentRoute.gpx";
        private const string ROUTE_EXTENSION = ".gpx";

        private static readonly Lazy<RouteManager> s_instance = new Lazy<RouteManager>(() => new RouteManager());

        public static RouteManager Instance
        {
            get { return s_instance.Value; }
        }

        private Route _activeRoute;

        /// <summary>
        /// Raised after the active route is saved, replaced or deleted.
        /// </summary>
        public event EventHandler<RouteModifiedEventArgs> RouteModified;

        private RouteManager()
        {
        }

        private static string CurrentRoutePath
        {
            get { return Path.Combine(DocumentManager.Instance.DataDirectory, CURRENT_ROUTE_FILE_NAME); }
        }

        private static string RoutesDirectory
        {
            get { return DocumentManager.Instance.RoutesDirectory; }
        }

        /// <summary>
        /// Read from CurrentRoute.gpx the first time (an empty route where there is none or it
        /// cannot be read). Setting it stores the new route at once.
        /// </summary>
        public Route ActiveRoute
        {
            get
            {
                if (_activeRoute == null)
                {
                    _activeRoute = ReadRoute(CurrentRoutePath) ?? new Route();
                }
                return _activeRoute;
            }
            set
            {
                _activeRoute = value;
                SaveCurrentRoute();
            }
        }

        /// <summary>
        /// Writes the active route to CurrentRoute.gpx and tells the listeners.
        /// </summary>
        public void SaveCurrentRoute()
        {
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(CurrentRoutePath));
                WriteRoute(ActiveRoute, CurrentRoutePath);
            }
            catch (Exception e)
            {
                Logging.Instance.LogError("RouteManager.SaveCurrentRoute", e);
            }
            OnRouteModified();
        }

        /// <summary>
        /// Removes the stored active route (the file the group shares); the route in memory is left
        /// for the caller to clear.
        /// </summary>
        public void DeleteCurrentRoute()
        {
            if (File.Exists(CurrentRoutePath))
            {
                File.Delete(CurrentRoutePath);
            }
            OnRouteModified();
        }

        /// <summary>
        /// Nothing in this program navigates to a route waypoint, so there is none to clear.
        /// </summary>
        public void ClearActiveWaypoint()
        {
        }

        /// <summary>
        /// A route can be saved once it has a waypoint.
        /// </summary>
        public bool CanSaveRoute()
        {
            return ActiveRoute.Count > 0;
        }

        /// <summary>
        /// Saves the active route under the name (which it then takes).
        /// </summary>
        public bool TrySaveRoute(string name)
        {
            if (!TrySaveRoute(ActiveRoute, name))
            {
                return false;
            }
            SaveCurrentRoute();
            return true;
        }

        /// <summary>
        /// Saves the route in the Routes folder under the name, replacing a route saved under it
        /// before; false when the name is empty or the file cannot be written.
        /// </summary>
        public bool TrySaveRoute(Route route, string name)
        {
            if (string.IsNullOrWhiteSpace(name))
            {
                return false;
            }
            try
            {
                route.Name = name;
                Directory.CreateDirectory(RoutesDirectory);
                WriteRoute(route, Path.Combine(RoutesDirectory, FileHelper.SafeFilename(name) + ROUTE_EXTENSION));
                return true;
            }
            catch (Exception e)
            {
                Logging.Instance.LogError("RouteManager.TrySaveRoute " + name, e);
                return false;
            }
        }

        /// <summary>
        /// The names of the saved routes, in order.
        /// </summary>
        public IList<string> SavedRoutes
        {
            get
            {
                if (!Directory.Exists(RoutesDirectory))
                {
                    return new List<string>();
                }
                return Directory.GetFiles(RoutesDirectory, "*" + ROUTE_EXTENSION)
                    .Select(Path.GetFileNameWithoutExtension)
                    .OrderBy(name => name, StringComparer.CurrentCultureIgnoreCase)
                    .ToList();
            }
        }

        /// <summary>
        /// The saved route of that name; null when there is none.
        /// </summary>
        public Route LoadRoute(string name)
        {
            var route = ReadRoute(Path.Combine(RoutesDirectory, FileHelper.SafeFilename(name) + ROUTE_EXTENSION));
            if (route != null)
            {
                route.Name = name;
            }
            return route;
        }

        /// <summary>
        /// The route's name, or where it has none its first and last waypoints ("A - B").
        /// </summary>
        public static string GenerateRouteName(Route route)
        {
            if (!string.IsNullOrEmpty(route.Name))
            {
                return route.Name;
            }
            if (route.Count == 0)
            {
                return string.Empty;
            }
            return WaypointName(route[0]) + " - " + WaypointName(route[route.Count - 1]);
        }

        private static string WaypointName(Waypoint waypoint)
        {
            return string.IsNullOrEmpty(waypoint.Name)
                ? FormatService.FormatCoordinate(UnitSettings.Current.CoordinateFormat, 0, waypoint.Location)
                : waypoint.Name;
        }

        private void OnRouteModified()
        {
            var handler = RouteModified;
            if (handler != null)
            {
                handler(this, new RouteModifiedEventArgs());
            }
        }

        private static void WriteRoute(Route route, string path)
        {
            var exporter = new GpxExporter();
            exporter.AddRouteAsRte(route);
            exporter.SaveToFile(path);
        }

        /// <summary>
        /// The first route of a GPX file (or its loose waypoints); null when the file is missing or
        /// cannot be read.
        /// </summary>
        private static Route ReadRoute(string path)
        {
            if (!File.Exists(path))
            {
                return null;
            }
            try
            {
                var importer = GpxImporter.FromFile(path);
                return importer.Routes.FirstOrDefault() ?? importer.WptRoute;
            }
            catch (Exception e)
            {
                Logging.Instance.LogError("RouteManager: cannot read route " + path, e);
                return null;
            }
        }
    }
}
