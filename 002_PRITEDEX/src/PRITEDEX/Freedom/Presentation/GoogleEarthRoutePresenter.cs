using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Security;
using System.Text;
using Garvelin.Common;
using Garvelin.Components.Common;
using Garvelin.IO;
using Garvelin.RoutePlan;

namespace PRITEDEX.Freedom.Presentation
{
    /// <summary>
    /// Hands a route to Google Earth: the route is written as a KML file (a line through its
    /// waypoints and a placemark on each) and opened with the program the system gives KML files.
    /// </summary>
    public static class GoogleEarthRoutePresenter
    {
        /// <summary>
        /// False when no program could open the route.
        /// </summary>
        public static bool OpenRouteInGoogleEarth(Route route)
        {
            try
            {
                string path = Path.Combine(Path.GetTempPath(), FileHelper.SafeFilename(RouteManager.GenerateRouteName(route)) + ".kml");
                File.WriteAllText(path, ToKml(route), Encoding.UTF8);
                Process.Start(new ProcessStartInfo(path) { UseShellExecute = true });
                return true;
            }
            catch (Exception ex)
            {
                Logging.Instance.LogError("GoogleEarthRoutePresenter.OpenRouteInGoogleEarth", ex);
                return false;
            }
        }

        private static string ToKml(Route route)
        {
            var coordinates = new StringBuilder();
            var placemarks = new StringBuilder();
            foreach (Waypoint waypoint in route)
            {
                var location = waypoint.Location;
                string point = string.Format(CultureInfo.InvariantCulture, "{0},{1},{2}", location.Longitude, location.Latitude, location.AltitudeMetres);
                coordinates.Append(point).Append(' ');
                placemarks.AppendFormat("<Placemark><name>{0}</name><Point><coordinates>{1}</coordinates></Point></Placemark>", SecurityElement.Escape(waypoint.Name), point);
            }

            return "<?xml version=\"1.0\" encoding=\"UTF-8\"?><kml xmlns=\"http://www.opengis.net/kml/2.2\"><Document>" +
                "<name>" + SecurityElement.Escape(RouteManager.GenerateRouteName(route)) + "</name>" +
                "<Placemark><name>Route</name><LineString><tessellate>1</tessellate><coordinates>" + coordinates.ToString().Trim() + "</coordinates></LineString></Placemark>" +
                placemarks + "</Document></kml>";
        }
    }
}
