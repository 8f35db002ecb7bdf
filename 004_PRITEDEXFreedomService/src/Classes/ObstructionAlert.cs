/*
 * Finds obstructions near an aircraft's predicted path or along a planned route. Evaluate builds a
 * search polygon around the current GPS fix: a ring of points when slow, or a forward cone
 * otherwise. The route methods build one rectangular corridor per leg through EvaluateRouteLeg.
 * Each path takes the polygon's bounding rectangle and asks the shared ObstructionReader for
 * candidates in it. It then drops obstructions that are too short and keeps those whose extent and
 * shape points meet the polygon in spherical mercator space. Evaluate records its polygon in
 * LastConeOfInfluenceShape, and leg corridors go into RouteBounds for callers to read afterwards.
 */
using Garvelin.Components.Common;
using Garvelin.Components.Common.Extensions;
using Garvelin.Desktop.Common;
using PRITEDEX.Freedom.DataAccess.Mappers;
using PRITEDEX.Freedom.DataAccess.Obstructions;
using PRITEDEX.Freedom.Drawing;
using RectangleF = PRITEDEX.Freedom.Drawing.RectangleF;
using System.Drawing;
using System;
using System.Collections.Generic;
using System.Linq;
using Garvelin.Vector;
using Garvelin.Vector.Domain;

namespace PRITEDEX.Freedom.Service.Classes
{
    public class ObstructionAlert
    {
        /// <summary>
        /// Created on the first read of Instance and then shared by every caller.
        /// </summary>
        private static ObstructionAlert _instance;

        /// <summary>
        /// Source of candidate obstructions for every evaluation; it can be replaced through the
        /// ObstructionReader property.
        /// </summary>
        private ObstructionReader _obstructionReader;

        /// <summary>
        /// Corner rings of each leg corridor, in degrees. EvaluateRoute clears it first, while
        /// EvaluateBetweenLocations appends without clearing, so its corridor is added to whatever
        /// is already there.
        /// </summary>
        public List<Location[]> RouteBounds = new List<Location[]>();

        public ObstructionReader ObstructionReader
        {
            get { return _obstructionReader; }
            set { _obstructionReader = value; }
        }

        public static ObstructionAlert Instance
        {
            // Builds the single instance around ObstructionReader.Default on first access.
            get { return _instance ?? (_instance = new ObstructionAlert(ObstructionReader.Default)); }
        }

        /// <summary>
        /// Private so that instances come only through Instance.
        /// </summary>
        private ObstructionAlert(ObstructionReader obstructionReader)
        {
            _obstructionReader = obstructionReader;
        }

        /// <summary>
        /// Projects a location to spherical mercator and narrows both coordinates to float for
        /// PointF.
        /// </summary>
        private static PointF LocationToSmcPointF(Location location)
        {
            PrecisionPoint projected = SphericalMercator.LatLonToProjection(location.Latitude, location.Longitude, true);
            return new PointF((float)projected.X, (float)projected.Y);
        }

        private static PointF LocationToSmcPointF(double latitude, double longitude)
        {
            PrecisionPoint projected = SphericalMercator.LatLonToProjection(latitude, longitude, true);
            return new PointF((float)projected.X, (float)projected.Y);
        }
        
        /// <summary>
        /// Returns obstructions whose footprint meets a search polygon around the aircraft, whose
        /// own height exceeds minObstructionHeight, and whose top plus verticalProximity rises
        /// above the aircraft altitude.
        /// </summary>
        public IList<VectorWrapper<ObstructionDefinition2>> Evaluate(GpsData gpsData, int secondsAhead,
            Distance verticalProximity, Distance minObstructionHeight, int coneSideTaperDegrees, Distance coneMinWidth)
        {
            // Adds one metre and truncates into a short; for example, 149.6 m becomes 150.
            short altitude = (short)(((Location)gpsData).AltitudeMetres + 1);
            Speed groundSpeed = gpsData.Speed;
            Location aircraftLocation = gpsData.Location;
            Bearing trackingBearing = gpsData.TrackingBearing;

            IList<PrecisionPoint> coneSmc;
            Location[] coneDeg;
            // Below this speed the heading is ignored and the search is a ring around the
            // aircraft; at or above it a forward cone is built.
            if (groundSpeed.MetresPerSecond < 13.8889f /* 50kph */)
            {
                // spoke out / radial search - 12 points at 30 degree increments 
                int points = 12;
                coneSmc = new List<PrecisionPoint>(points);
                coneDeg = new Location[points];
                for (int i = 0; i < points; i++)
                {
                    // Points at 0, 30, ..., 330 degrees, each 500 m out, so the ring is a 12-sided
                    // polygon of that fixed radius whatever secondsAhead is.
                    var locationPoint = CalculationService.PointAtBearingFrom(aircraftLocation, new Bearing(i * 30, BearingUnit.Degrees),
                                        new Distance(500, DistanceUnit.Metres));
                    coneSmc.Add(locationPoint.ToSphericalMercator());
                    coneDeg[i] = locationPoint;
                }
            }
            else
            {
                // The cone's base sits five seconds of travel behind the aircraft; at 20 m/s that
                // is 100 m back.
                Location backOfPlane = CalculationService.PointAtBearingFrom(aircraftLocation,
                    trackingBearing.Reciprocal,
                    new Distance(groundSpeed.MetresPerSecond * 5f, DistanceUnit.Metres));

                // Base corners lie coneMinWidth to each side of that point, so the base is twice
                // coneMinWidth wide.
                var left = CalculationService.PointAtBearingFrom(backOfPlane,
                    trackingBearing - Bearing.Degrees90,
                    coneMinWidth);

                var right = CalculationService.PointAtBearingFrom(backOfPlane,
                    trackingBearing + Bearing.Degrees90,
                    coneMinWidth);

                // The tip lies secondsAhead of travel in front; at 20 m/s and 30 s it is 600 m
                // ahead.
                var tip = CalculationService.PointAtBearingFrom(aircraftLocation,
                    trackingBearing,
                    new Distance(groundSpeed.MetresPerSecond*secondsAhead, DistanceUnit.Metres));

                // Side guides run the same distance from each base corner, turned outward by
                // coneSideTaperDegrees, so a larger taper widens the far end of the cone.
                var leftSideGuide = CalculationService.PointAtBearingFrom(left,
                    trackingBearing - new Bearing(coneSideTaperDegrees, BearingUnit.Degrees),
                    new Distance(groundSpeed.MetresPerSecond*secondsAhead, DistanceUnit.Metres));

                var rightSideGuide = CalculationService.PointAtBearingFrom(right,
                    trackingBearing + new Bearing(coneSideTaperDegrees, BearingUnit.Degrees),
                    new Distance(groundSpeed.MetresPerSecond*secondsAhead, DistanceUnit.Metres));

                // Ordered around the outline so the polygon does not cross itself.
                coneDeg = new[] {left, leftSideGuide, tip, rightSideGuide, right};
                coneSmc = new List<PrecisionPoint>(coneDeg.Length);
                // Cone of influence
                for (int i = 0; i < coneDeg.Length; i++)
                {
                    coneSmc.Add(coneDeg[i].ToSphericalMercator());
                }
            }

            // Kept in degrees so callers can show the last search area.
            LastConeOfInfluenceShape = coneDeg;

            // Bottom holds the smallest Y, so the rectangle starts at its lower-left corner with a
            // positive width and height.
            var bounds = GetBoundingRegion(coneDeg);
            var area = new RectangleF(bounds.Left,
                bounds.Bottom,
                bounds.Right - bounds.Left,
                bounds.Top - bounds.Bottom);

            // retrieve all obstructions in that area
            var obstructionFilter = new ObstructionFilters { Type = ObstructionType.Any };

            var obstructions = new List<VectorWrapper<ObstructionDefinition2>>(8);
            _obstructionReader.GetData(area, obstructionFilter, obstructions);

            // check each of the points of each obstruction, if it falls in the polygon then there is an intersection
            var intersections = new List<VectorWrapper<ObstructionDefinition2>>(16);
            // Reused for every candidate and cleared each time, so no list is allocated per
            // obstruction.
            var obstructionArea = new List<PrecisionPoint>(4);
            foreach (var ob in obstructions)
            {
                // if the obstruction top is below the aircraft altitude then there is no need to continue.
                if ((ob.WrappedEntity.TopMetres - ob.WrappedEntity.BottomMetres) <= minObstructionHeight.Metres ||
                    (ob.WrappedEntity.TopMetres + verticalProximity.Metres) <= altitude) continue;

                // The extent rectangle becomes four corners in ring order for the coarse overlap
                // test.
                RectangleF extent = ob.WrappedEntity.ShapeExtent;
                obstructionArea.Clear();
                obstructionArea.Add(new PrecisionPoint(extent.Location.X, extent.Location.Y));
                obstructionArea.Add(new PrecisionPoint(extent.X + extent.Width, extent.Y));
                obstructionArea.Add(new PrecisionPoint(extent.X + extent.Width, extent.Y + extent.Height));
                obstructionArea.Add(new PrecisionPoint(extent.X, extent.Y + extent.Height));
                // The cheap extent-versus-cone test runs first; only when it passes are the
                // obstruction's own points tested against the cone.
                if (ShapeHelper.DetectIntersection(obstructionArea, coneSmc) &&
                    ShapeHelper.PolygonIntersectsOrContainsLine(coneSmc, ob.GetSmcPoints()))
                {
                    intersections.Add(ob);
                }
            }
            return intersections;
        }

        /// <summary>
        /// Axis-aligned box where Top holds the largest Y and Bottom the smallest; all four values
        /// are zero when built from no points.
        /// </summary>
        private class Bounds
        {
            public float Left { get; set; }
            public float Right { get; set; }
            public float Top { get; set; }
            public float Bottom { get; set; }
        }

        /// <summary>
        /// Search polygon from the latest Evaluate call: 12 points in ring mode and 5 in cone mode.
        /// It is null until Evaluate first runs.
        /// </summary>
        public Location[] LastConeOfInfluenceShape { get; private set; }

        /// <summary>
        /// Same as the full overload, with each leg extended 1000 m past both ends.
        /// </summary>
        public IList<VectorWrapper<ObstructionDefinition2>> EvaluateRoute(Route route, Distance verticalProximity, Distance checkWidth,
            Distance minObstructionHeight)
        {
            return EvaluateRoute(route, new Distance(1000, DistanceUnit.Metres), verticalProximity, checkWidth, minObstructionHeight);
        }
        /// <summary>
        /// Treats each consecutive pair of route points as a leg and gathers the matches into one
        /// list. A route of zero or one point yields none, and an obstruction found by two legs is
        /// added once per leg.
        /// </summary>
        public IList<VectorWrapper<ObstructionDefinition2>> EvaluateRoute(Route route, Distance endExtensionDistance,
            Distance verticalProximity, Distance checkWidth,
            Distance minObstructionHeight)
        {
            RouteBounds.Clear();
            if (route.Count < 1)
            {
                return new List<VectorWrapper<ObstructionDefinition2>>(0);
            }
            List<VectorWrapper<ObstructionDefinition2>> obstructions = new List<VectorWrapper<ObstructionDefinition2>>(32);

            // A positive verticalProximity switches every leg to the altitude-aware filter. Zero
            // or less keeps everything found in each corridor.
            bool checkProximity = verticalProximity > Distance.Zero;

            if (checkProximity)
            {
                for (int i = 1; i < route.Count; i++)
                {
                    EvaluateRouteLegWithProximityToObstructions(obstructions, route[i - 1].Location, route[i].Location, endExtensionDistance, verticalProximity, checkWidth, minObstructionHeight);
                }
            }
            else
            {
                for (int i = 1; i < route.Count; i++)
                {
                    EvaluateRouteLeg(obstructions, route[i - 1].Location, route[i].Location, endExtensionDistance, checkWidth, minObstructionHeight);
                }
            }

            return obstructions;
        }

        /// <summary>
        /// Single-leg check with no altitude filter; its corridor is appended to RouteBounds.
        /// </summary>
        public IList<VectorWrapper<ObstructionDefinition2>> EvaluateBetweenLocations(Location locA, Location locB, Distance endExtensionDistance,
            Distance checkWidth, Distance minObstructionHeight)
        {
            List<VectorWrapper<ObstructionDefinition2>> obstructions = new List<VectorWrapper<ObstructionDefinition2>>(32);
            EvaluateRouteLeg(obstructions, locA, locB, endExtensionDistance, checkWidth, minObstructionHeight);
            return obstructions;
        }
        /// <summary>
        /// Keeps a leg's obstructions only when the tallest of them reaches within
        /// verticalProximity of the lower leg end, all or nothing per leg. For example, with ends
        /// at 300 and 250 m, a proximity of 100 m and a tallest top of 160 m, 150 &lt; 160, so
        /// every obstruction on the leg is kept.
        /// </summary>
        private void EvaluateRouteLegWithProximityToObstructions(
          List<VectorWrapper<ObstructionDefinition2>> obstructions,
          Location locA,
          Location locB,
          Distance endExtensionDistance,
          Distance verticalProximity,
          Distance checkWidth,
          Distance minObstructionHeight)
        {
            List<VectorWrapper<ObstructionDefinition2>> legObstructions = new List<VectorWrapper<ObstructionDefinition2>>(32);
            EvaluateRouteLeg(legObstructions, locA, locB, endExtensionDistance, checkWidth, minObstructionHeight);
            if (legObstructions.Count > 0)
            {
                // The delegate reduces pairwise to the obstruction with the greatest TopMetres.
                float height = legObstructions.Max((Garvelin.Components.Common.Function<VectorWrapper<ObstructionDefinition2>, VectorWrapper<ObstructionDefinition2>, VectorWrapper<ObstructionDefinition2>>)((a, b) => a.WrappedEntity.TopMetres > b.WrappedEntity.TopMetres ? a : b)).WrappedEntity.TopMetres;
                if ((double)(locA.AltitudeMetres > locB.AltitudeMetres ? locB.AltitudeMetres : locA.AltitudeMetres) - verticalProximity.Metres < (double)height)
                {
                    obstructions.AddRange(legObstructions);
                }
            }
        }

        /// <summary>
        /// Same all-or-nothing rule, but compared against the highest terrain between the leg ends
        /// instead of the tallest obstruction. Terrain is queried only when the corridor holds at
        /// least one obstruction.
        /// </summary>
        private void EvaluateRouteLegWithProximityToGround(
     List<VectorWrapper<ObstructionDefinition2>> obstructions,
     Location locA,
     Location locB,
     Distance endExtensionDistance,
     Distance verticalProximity,
     Distance checkWidth,
     Distance minObstructionHeight)
        {
            List<VectorWrapper<ObstructionDefinition2>> legObstructions = new List<VectorWrapper<ObstructionDefinition2>>(32);
            EvaluateRouteLeg(legObstructions, locA, locB, endExtensionDistance, checkWidth, minObstructionHeight);
            TerrainMapper terrainMapper = TerrainMapper.Instance;
            if (legObstructions.Count > 0)
            {
                Distance height = terrainMapper.HighestPointBetween(locA, locB);
                if ((double)(locA.AltitudeMetres > locB.AltitudeMetres ? locB.AltitudeMetres : locA.AltitudeMetres) - verticalProximity.Metres < (double)height.Metres)
                {
                    obstructions.AddRange(legObstructions);
                }
            }
        }

        /// <summary>
        /// Builds a rectangular corridor around the leg, extended past both ends, and adds each
        /// obstruction that lies inside it and is taller than minObstructionHeight.
        /// </summary>
        private void EvaluateRouteLeg(
    List<VectorWrapper<ObstructionDefinition2>> obstructions,
    Location locA,
    Location locB,
    Distance endExtensionDistance,
    Distance checkWidth,
    Distance minObstructionHeight)
        {
            Bearing forwardBearing = CalculationService.GetBearing(locA, locB);
            Bearing backwardBearing = forwardBearing.Reciprocal;
            // Both ends move outward by endExtensionDistance, so a 10 km leg with the 1000 m
            // default becomes a 12 km corridor.
            Location extendedEnd = CalculationService.PointAtBearingFrom(locB, forwardBearing, endExtensionDistance);
            Location extendedStart = CalculationService.PointAtBearingFrom(locA, backwardBearing, endExtensionDistance);
            // Half of checkWidth goes on each side. Widths under 2 m fall back to 500 m per side,
            // so a checkWidth of zero gives a 1000 m corridor.
            Distance halfWidth = new Distance(checkWidth.Metres / 2f, DistanceUnit.Metres);
            if (halfWidth.Metres < 1.0)
                halfWidth = new Distance(500f, DistanceUnit.Metres);
            Bearing degrees90 = Bearing.Degrees90;
            // Backward plus 90 equals forward minus 90, so the corners run left-start, left-end,
            // right-end, right-start and form a ring that does not cross itself.
            Location[] corners = new Location[4]
            {
                CalculationService.PointAtBearingFrom(extendedStart, backwardBearing + degrees90, halfWidth),
                CalculationService.PointAtBearingFrom(extendedEnd, forwardBearing - degrees90, halfWidth),
                CalculationService.PointAtBearingFrom(extendedEnd, forwardBearing + degrees90, halfWidth),
                CalculationService.PointAtBearingFrom(extendedStart, backwardBearing - degrees90, halfWidth)
            };
            IList<PrecisionPoint> corridorSmc = new List<PrecisionPoint>(4);
            foreach (Location corner in corners)
                corridorSmc.Add(SphericalMercator.LatLonToProjection(corner.Latitude, corner.Longitude, true));
            // Stored in degrees before projection so callers can show the corridors.
            this.RouteBounds.Add(corners);
            ObstructionAlert.Bounds boundingRegion = this.GetBoundingRegion(corners);
            RectangleF area = new RectangleF(boundingRegion.Left, boundingRegion.Bottom, boundingRegion.Right - boundingRegion.Left, boundingRegion.Top - boundingRegion.Bottom);
            ObstructionFilters filters = new ObstructionFilters()
            {
                Type = ObstructionType.Any
            };
            List<PrecisionPoint> obstructionArea = new List<PrecisionPoint>(4);
            IList<VectorWrapper<ObstructionDefinition2>> candidates = new List<VectorWrapper<ObstructionDefinition2>>(8);
            this._obstructionReader.GetData(area, filters, candidates);
            foreach (VectorWrapper<ObstructionDefinition2> vectorWrapper in candidates)
            {
                RectangleF shapeExtent = vectorWrapper.WrappedEntity.ShapeExtent;
                obstructionArea.Clear();
                obstructionArea.Add(new PrecisionPoint(shapeExtent.Location.X, shapeExtent.Location.Y));
                obstructionArea.Add(new PrecisionPoint(shapeExtent.X + shapeExtent.Width, shapeExtent.Y));
                obstructionArea.Add(new PrecisionPoint(shapeExtent.X + shapeExtent.Width, shapeExtent.Y + shapeExtent.Height));
                obstructionArea.Add(new PrecisionPoint(shapeExtent.X, shapeExtent.Y + shapeExtent.Height));
                // Height is tested first, so short obstructions skip both shape checks.
                if (vectorWrapper.WrappedEntity.TopMetres - vectorWrapper.WrappedEntity.BottomMetres > minObstructionHeight.Metres && ShapeHelper.DetectIntersection(obstructionArea, corridorSmc) && ShapeHelper.PolygonIntersectsOrContainsLine(corridorSmc, vectorWrapper.GetSmcPoints()))
                    obstructions.Add(vectorWrapper);
            }
        }

        /// <summary>
        /// Smallest box enclosing the points; an empty list gives all-zero bounds.
        /// </summary>
        private static Bounds GetBoundingRegion(List<PointF> points)
        {
            if (points.Count > 0)
            {
                PointF point = points[0];
                Bounds bounds = new Bounds { Left = point.X, Right = point.X, Top = point.Y, Bottom = point.Y };
                for (int i = 1; i < points.Count; i++)
                {
                    point = points[i];
                    if (point.X < bounds.Left)
                    {
                        bounds.Left = point.X;
                    }
                    if (point.X > bounds.Right)
                    {
                        bounds.Right = point.X;
                    }
                    if (point.Y < bounds.Bottom)
                    {
                        bounds.Bottom = point.Y;
                    }
                    if (point.Y > bounds.Top)
                    {
                        bounds.Top = point.Y;
                    }
                }
                return bounds;
            }
            return new Bounds();
        }

        /// <summary>
        /// Same box over the locations' X and Y, narrowed to float.
        /// </summary>
        private Bounds GetBoundingRegion(Location[] points)
        {
            if (points.Length > 0)
            {
                Location point = points[0];
                Bounds bounds = new Bounds { Left = (float)point.X, Right = (float)point.X, Top = (float)point.Y, Bottom = (float)point.Y };
                for (int i = 1; i < points.Length; i++)
                {
                    point = points[i];
                    if (point.X < bounds.Left)
                    {
                        bounds.Left = (float)point.X;
                    }
                    if (point.X > bounds.Right)
                    {
                        bounds.Right = (float)point.X;
                    }
                    if (point.Y < bounds.Bottom)
                    {
                        bounds.Bottom = (float)point.Y;
                    }
                    if (point.Y > bounds.Top)
                    {
                        bounds.Top = (float)point.Y;
                    }
                }
                return bounds;
            }
            return new Bounds();
        }
    }
}
