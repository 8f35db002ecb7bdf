/*
 * Wraps one AirfieldReader and turns its spatial and text lookups into domain airfields, waypoints
 * and distances. Frequency, runway and airfield detail queries skip the reader and go to a new
 * mapper on each call. Most reader results are converted either through AirfieldFromVectorWrapper
 * or by looking the airfield up again by id with GetAirfield. GetRelativePosition chains the
 * closest-airfield lookup into CreateRelativePositionDescription to build a short text made of
 * distance, compass point and name. Dispose releases the held reader.
 */
namespace PRITEDEX.Freedom.Service
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Garvelin.Common;
    using Garvelin.Components.Common;
    using Garvelin.Components.Common.Extensions;
    using Garvelin.Desktop.Common;
    using Garvelin.Vector.Domain;

    using PRITEDEX.Freedom.DataAccess.Airfields;
    using DataAccess;
    using DataAccess.Mappers;
    using Domain;
    using Settings;

    /// <summary>
    /// Provides airfield lookups based on an <see cref="AirfieldReader"/>.
    /// </summary>
    public class AirfieldService : IDisposable
    {
        /// <summary>
        /// Added to and subtracted from both latitude and longitude to form the square box that
        /// GetAirports(Location) searches around a point.
        /// </summary>
        private const double FIFTEEN_SECONDS = 0.04167;
        private const string SUPPORTED_FILES = "*.bmp";

        /// <summary>
        /// Owned by this service: Dispose disposes it, and every spatial lookup and search goes
        /// through it.
        /// </summary>
        private readonly AirfieldReader _airfieldReader;

        #region Initialisation

        /// <summary>
        /// Singleton instance of <see cref="AirfieldService"/>.
        /// </summary>
        public static readonly AirfieldService Instance = new AirfieldService(AirfieldReader.Default);

        public static AirfieldService CreateNonRenderAirfieldService()
        {
            // Builds its own reader with loaded filters rather than using AirfieldReader.Default,
            // so disposing the returned service does not dispose Instance's reader.
            var db = new AirfieldReader(false, AirfieldFilters.Load());
            return new AirfieldService(db);
        }

        /// <summary>
        /// Creates a service that uses the given airfield reader.
        /// </summary>
        private AirfieldService(AirfieldReader airfieldReader)
        {
            try
            {
                _airfieldReader = airfieldReader;
            }
            catch(Exception e)
            {
                Logging.Instance.LogError("Error instantiating AirfieldService", e);
            }
        }

        public void Dispose()
        {
            // For Instance this disposes AirfieldReader.Default itself.
            _airfieldReader.Dispose();
        }

        #endregion

        /// <summary>
        /// Callers using the reader directly get raw wrappers with none of this class's
        /// conversions.
        /// </summary>
        public AirfieldReader Reader => _airfieldReader;

        [CanBeNull]
        public AirfieldWrapper GetClosestAirfield([NotNull] Location location)
        {
            return _airfieldReader.GetClosestAirfield(location);
        }

        [NotNull]
        public IList<AirfieldDistance> GetClosestAirfields([NotNull] Location location)
        {
            // The reader's distance is kept as is, and its wrapper is converted through
            // AirfieldFromVectorWrapper; results keep the reader's order.
            return _airfieldReader.GetClosestAirfields(location).Convert(
                x => new AirfieldDistance { Airfield = AirfieldFromVectorWrapper(x.VectorWrapper), Distance = x.Distance });
        }

        [NotNull]
        public IList<AirfieldDistance> GetClosestAirfields([NotNull] Location location, Garvelin.Components.Common.Function<AirfieldDistance, bool> filter)
        {
            // The filter runs only after every result is converted, so it sees built Airfield
            // objects rather than raw wrappers.
            return _airfieldReader.GetClosestAirfields(location).Convert(
                x => new AirfieldDistance { Airfield = AirfieldFromVectorWrapper(x.VectorWrapper), Distance = x.Distance }).FindAll(filter);
        }

        [CanBeNull]
        public Airfield GetAirfield(int airfieldId)
        {
            // In an unchecked context a negative id wraps, e.g. -1 becomes 4294967295.
            return _airfieldReader.GetAirfield((uint)airfieldId);
        }



        /// <summary>
        /// Same lookup and cast as GetAirfield.
        /// </summary>
        public Airfield GetAirfieldOnly(int airfieldId)
        {
            return (_airfieldReader.GetAirfield((uint)airfieldId));
        }

        public FrequencyCollection GetFrequencies(int airportID)
        {
            // A new mapper per call, so nothing is cached between calls.
            return (new FrequencyMapper()).GetFrequencies(airportID);
        }

        public RunwayCollection GetRunways(int airportID)
        {
            return new RunwayMapper().GetRunwaysForAirportID(airportID);
        }

        public IList<RunwayDetail> GetRunwayDetails(string runwayId)
        {
            return new RunwayMapper().GetRunwayDetails(runwayId);
        }

        public RunwayCollection GetAirportRunways(int AirportID)
        {
            // Makes the same call as GetRunways.
            return new RunwayMapper().GetRunwaysForAirportID(AirportID);
        }

        public Waypoint GetAirfieldData(int AirfieldID)
        {
            // Reads through AirfieldMapper, not the reader, and returns a Waypoint.
            return (new AirfieldMapper()).GetAirfield(AirfieldID);
        }

        public IList<Airfield> GetAirports(Location location)
        {
            // For a point at 51.0, -1.0 the box runs from northWest (51.04167, -1.04167) to
            // southEast (50.95833, -0.95833).
            Location southEast = new Location(location.Latitude - FIFTEEN_SECONDS, location.Longitude + FIFTEEN_SECONDS, 0f);
            Location northWest = new Location(location.Latitude + FIFTEEN_SECONDS, location.Longitude - FIFTEEN_SECONDS, 0f);
            return GetAirports(new Region(northWest, southEast));
        }

        private Airfield AirfieldFromWrapper(AirfieldWrapper airfieldWrapper)
        {
            // Looks each airfield up again by id instead of converting the wrapper, so an entry
            // can be null if that lookup finds nothing.
            return GetAirfield(airfieldWrapper.AirfieldId);
        }

        public IList<Airfield> GetAirports(Region region)
        {
            return _airfieldReader.GetAirfieldsInRegion(region).Convert(x => AirfieldFromWrapper(x));
        }

        public IList<Location> GetAirportLocations(Region region)
        {
            // Copies latitude, longitude and altitude of each airfield's centre into new Location
            // objects.
            return _airfieldReader.GetAirfieldsInRegion(region).Convert(x => new Location(x.CenterLocation.Latitude, x.CenterLocation.Longitude, x.CenterLocation.AltitudeMetres));
        }

        public IList<AirfieldWrapper> GetAirfieldsInRegion(Region region)
        {
            return _airfieldReader.GetAirfieldsInRegion(region);
        }

        /// <summary>
        /// Creates an Airfield from a airfield VectorWrapper.
        /// </summary>
        /// <param name="vectorWrapper"></param>
        /// <returns>Airfield.</returns>
        public static Airfield AirfieldFromVectorWrapper([NotNull] VectorWrapper<AirfieldDefinition> vectorWrapper)
        {
            return new AirfieldWrapper(vectorWrapper).ToAirfield();
        }

        #region Search

        public WaypointCollection Search(string search, int maxResults)
        {
            WaypointCollection waypoints = new WaypointCollection();
            // Search and SearchForAirfields perform the same conversion and differ only in the
            // collection type they return.
            List<VectorWrapper<AirfieldDefinition>> airfieldDefinitions = _airfieldReader.GetShapes(search, maxResults);
            for (int i = 0; i < airfieldDefinitions.Count; i++)
            {
                waypoints.Add(AirfieldFromVectorWrapper(airfieldDefinitions[i]));
            }

            return waypoints;
        }

        public IList<Airfield> SearchForAirfields(string search, int maxResults)
        {
            IList<Airfield> airfields = new List<Airfield>();
            List<VectorWrapper<AirfieldDefinition>> airfieldDefinitions = _airfieldReader.GetShapes(search, maxResults);
            for (var i = 0; i < airfieldDefinitions.Count; i++)
            {
                airfields.Add(AirfieldFromVectorWrapper(airfieldDefinitions[i]));
            }
            return airfields;
        }

        public IList<AirfieldWrapper> SearchForAirfieldVectorWrappers(string search, int maxResults)
        {
            // Keeps the reader's results as wrappers without converting them to Airfield.
            return _airfieldReader.GetShapes(search, maxResults).Convert(x => new AirfieldWrapper(x));
        }

        #endregion

        #region Misc Methods

        public static string CreateRelativePositionDescription(AirfieldWrapper airfield, Location currentPosition)
        {
            // A null airfield yields an empty string.
            if (airfield != null)
            {
                var closestAirfield = airfield.ToWaypoint();
                // Bearing and distance both take the airfield's location first and the current
                // position second.
                var apBearing = CalculationService.GetBearing(closestAirfield.Location, currentPosition);
                var apDistance = CalculationService.DistanceBetween(closestAirfield.Location, currentPosition);
                var distanceUnits = UnitSettings.Current.DistanceUnit;
                // The distance is shown in the current distance unit and rounded to whole units
                // with Math.Round's default to-even rule, so 12.6 gives 13 and 2.5 gives 2,
                // followed by the unit text, the compass point text and the airfield name.
                return $"{Math.Round(apDistance.GetValue(distanceUnits), 0)}{VocabularyService.Instance.GetEnumText(distanceUnits, true)} {VocabularyService.Instance.GetEnumText(apBearing.GetCompassPoint(), true)} {closestAirfield.Name}";
            }
            return "";
        }

        public string GetRelativePosition(Location currentPosition)
        {
            var closestAirfield = GetClosestAirfield(currentPosition);
            if (closestAirfield != null)
            {
                string description = CreateRelativePositionDescription(closestAirfield, currentPosition);
                // Caps the text at 255 characters: a 300-character description becomes its first
                // 254 characters plus a final full stop.
                if (description.Length > 255)
                {
                    description = description.Substring(0, 255 - ".".Length) + ".";
                }
                return description;
            }
            return string.Empty;
        }
        #endregion

        /// <summary>
        /// Pairs a converted Airfield with the distance the reader reported; the setters are
        /// internal, so only code in this assembly fills them.
        /// </summary>
        public class AirfieldDistance
        {
            public Airfield Airfield { get; internal set; }

            public Distance Distance { get; internal set; }
        }
    }
}
