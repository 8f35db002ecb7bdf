using System.Drawing;
using Garvelin.Components.Common;

namespace PRITEDEX.Freedom.Domain
{
    /// <summary>
    /// Builds domain objects from the rows the data mappers read; the one way to make an SvgShape
    /// outside this assembly.
    /// </summary>
    public static class DomainFactory
    {
        /// <summary>
        /// An airfield row with no nearest city and no public/military mark.
        /// </summary>
        public static Airfield GetAirfield(int id, string name, double latitude, double longitude, int altitude, string chartFile, int pathOrder, string code, float magneticVariation)
        {
            return GetAirfield(id, name, latitude, longitude, altitude, chartFile, pathOrder, code, magneticVariation, string.Empty, '\0');
        }

        public static Airfield GetAirfield(int id, string name, double latitude, double longitude, int altitude, string chartFile, int pathOrder, string code, float magneticVariation, string nearestCity, char publicMilitary)
        {
            return new Airfield(id, name, latitude, longitude, altitude, chartFile, pathOrder, WaypointType.Airfield, code, magneticVariation, nearestCity, publicMilitary);
        }

        public static Waypoint GetWayPoint(int id, double latitude, double longitude, float altitude, WaypointType type)
        {
            return new Waypoint(id, string.Empty, latitude, longitude, altitude, 0, type);
        }

        public static User GetUser(int id, string email, string telephone, bool loggedIn, string language, string firstName, string lastName, string registrationKey, byte[] iv, bool syncRequired, string password)
        {
            return new User(id, email, telephone, loggedIn, language, firstName, lastName, registrationKey, iv, syncRequired, password);
        }

        /// <summary>
        /// Only the spherical Mercator projection (type "SMC") is implemented; any other type
        /// gives null.
        /// </summary>
        public static IMapProjection GetMapProjection(int id, string code, double originalLatitude, double originalLongitude, double parallelOne, double parallelTwo, double falseEasting, double falseNorthing, double scaleFactor, string datum, string type, string defaultMapSeriesCode)
        {
            if (type != SphericalMercator.PROJECTION_TYPE)
                return null;

            return new SphericalMercator(id, code, originalLatitude, originalLongitude, falseEasting, falseNorthing, scaleFactor, datum, type, defaultMapSeriesCode);
        }

        public static ISvgShape SvgShape(Color fillColor, Color lineColor, int penWidth, PointF[] points, SvgShapeType type)
        {
            return new SvgShape(fillColor, lineColor, penWidth, points, type);
        }
    }
}
