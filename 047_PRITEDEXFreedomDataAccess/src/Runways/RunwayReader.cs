/*
 * Serves runway vector data through a shared Default, which is renderable only in server scope and
 * paints through RunwayPainterFactory. EnsureVectorDataExists runs RunwayImporter when the vector
 * file is missing. GetAirfieldRunways finds runways by airfield id, and GetRunwaysNearLocation
 * filters them by distance between centre points.
 */
using System.Collections.Generic;
using Garvelin.Components.Common;
using Garvelin.Components.Common.Extensions;
using Garvelin.Core;
using Garvelin.Vector;
using Garvelin.Vector.Domain;
using Garvelin.Vector.Internal;

namespace PRITEDEX.Freedom.DataAccess.Runways
{
    public class RunwayReader : VectorService<RunwayDefinition>
    {
        public static RunwayReader Default = new RunwayReader(SettingsManager.AppScope == AppScope.Server);
        /// <summary>
        /// Scratch list for GetData results, cleared at the start of each GetRunwaysNearLocation
        /// call; callers get a separate list.
        /// </summary>
        private readonly IList<VectorWrapper<RunwayDefinition>> _foundRunways;

        public RunwayReader(bool isRenderable)
            : base(new StructEntityReader<RunwayDefinition>(new RunwayDefinition().GetStyleMappings()), isRenderable, 450)
        {
            _foundRunways = new List<VectorWrapper<RunwayDefinition>>();
            CustomRenderSource = new RunwayPainterFactory();
        }

        protected override void EnsureVectorDataExists()
        {
            if (!RunwayImporter.VectorFileExists())
            {
                var runwayImporter = new RunwayImporter();
                runwayImporter.Import();
            }
        }

        /// <summary>
        /// Logs the search to the console, then asks GetShapes for matches under plain string
        /// equality.
        /// </summary>
        public List<VectorWrapper<RunwayDefinition>> GetAirfieldRunways(string airfieldId)
        {
            System.Console.WriteLine("Searching for runways for {0}", airfieldId);
            return GetShapes(airfieldId, 0, (s1, s2) => s1 == s2);
        }

        /// <summary>
        /// Searches a 0.05-degree box centred on the location and keeps runways whose third point,
        /// taken as the centre, is under 2000 m away; runways with fewer than three points are
        /// skipped. With no such match the result is empty, even if the box held runways.
        /// </summary>
        public IList<VectorWrapper<RunwayDefinition>> GetRunwaysNearLocation(Location location)
        {
            _foundRunways.Clear();
            GetData(new Drawing.RectangleF((float)location.Longitude - .025f, (float)location.Latitude - .025f, .05f, .05f),
                    new VectorFilters<RunwayDefinition>(), _foundRunways);
            var foundRunwaysWithin2km = new List<VectorWrapper<RunwayDefinition>>();
            foreach (var foundRunway in _foundRunways)
            {
                List<Location> points = foundRunway.GetAllPoints();
                if (points.Count >= 3) //3 is the center
                {
                    var runwayCenterPointLocation = points[2];
                    if (CalculationService.DistanceBetween(location, runwayCenterPointLocation).Metres < 2000)
                    {
                        foundRunwaysWithin2km.Add(foundRunway);
                    }                  
                }
            }
            // Other boxed runways join if they are within 2000 m of the first match's centre, not
            // of the location, so a runway 1500 m beyond that one counts even at 3000 m from the
            // location.
            if (foundRunwaysWithin2km.Count > 0)
            {
                foreach (var foundRunway in _foundRunways)
                {
                    List<Location> points = foundRunway.GetAllPoints();
                    if (points.Count >= 3 && !foundRunwaysWithin2km.Contains(foundRunway)) //3 is the center
                    {
                        var runwayCenterPointLocation = points[2];
                        if (CalculationService.DistanceBetween(foundRunwaysWithin2km[0].GetAllPoints()[2],
                                                               runwayCenterPointLocation).Metres < 2000)
                        {
                            foundRunwaysWithin2km.Add(foundRunway);
                        }
                    }
                }
            }
            return foundRunwaysWithin2km;
        }

        protected override string EntityTypeName
        {
            get { return "EntityType.Runway"; }
        }
    }
}
