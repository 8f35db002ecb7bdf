/*
 * Serves map vector entities of one definition type: a tile loader reads entities from storage, a
 * renderer draws them, and a filter set decides which are shown. The constructor builds the
 * loader, hands it to the renderer, wires both into the filters and may register the renderer with
 * the global vector manager. Query methods turn a lat/lon rectangle, a route, a point with a
 * radius or a projected rectangle into a projected search region. They ask the loader for the tile
 * nodes overlapping it, load each node's entities without caching and narrow them by extent and
 * outline tests. The query and lookup methods that read from the loader lock on the loader
 * instance, so such calls from different threads run one at a time.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using PRITEDEX.Freedom.Settings;
using PRITEDEX.Freedom.Service;
using Garvelin.Common;
using Garvelin.Components.Common;
using Garvelin.Components.Common.Extensions;
using Garvelin.Shapes;
using Garvelin.Vector.Domain;
using Garvelin.Vector.Internal;
using PRITEDEX.Freedom.Domain;
using Garvelin.Vector.Structure;
using RectangleF = PRITEDEX.Freedom.Drawing.RectangleF;

namespace Garvelin.Vector
{
    /// <summary>
    /// Generic over the vector definition; each concrete service supplies EntityTypeName and
    /// EnsureVectorDataExists and may override the menu, tooltip, render and icon hooks.
    /// </summary>
    public abstract class VectorService<T> : IDisposable
        where T : IVectorDefinition
    {
        /// <summary>
        /// Reads tiles and entities for this type; it is also the lock object held by the query and
        /// lookup methods, and it is disposed by CloseStreams or Dispose.
        /// </summary>
        [NotNull]
        private readonly TileLoader<T> _tileLoader;
        /// <summary>
        /// Draws the cached entities and answers the cached-shape and near-point searches; it is
        /// built over the same loader.
        /// </summary>
        private readonly VectorRenderer<T> _vectorRenderer;
        /// <summary>
        /// Current filter set; assign it through Filters so the renderer and loader are linked to
        /// it.
        /// </summary>
        private VectorFilters<T> _filters;
        /// <summary>
        /// Set once DisposeObject has run, so a second Dispose or the finalizer does nothing
        /// further.
        /// </summary>
        private bool _disposed;

        /// <summary>
        /// Called first in the constructor, before the loader and renderer exist, so an override
        /// cannot use them.
        /// </summary>
        protected abstract void EnsureVectorDataExists();
        /// <summary>
        /// Used as the filter menu label, as the translated label of the context submenu, and as
        /// the folder name where icons are looked up.
        /// </summary>
        protected abstract string EntityTypeName { get; }

        /// <summary>
        /// Closes the loader's streams before disposing it.
        /// </summary>
        public void CloseStreams()
        {
            _tileLoader.CloseStreams();
            _tileLoader.Dispose();
        }

        public TileLoader<T> GetLoader()
        {
            return _tileLoader;
        }

        /// <summary>
        /// Any failure while building the service is logged with the type argument and rethrown, so
        /// the caller gets the exception rather than a partly built service.
        /// </summary>
        protected VectorService(VectorEntityReader<T> entityReader, bool isRenderable, int renderPriority)
        {
            try
            {
                EnsureVectorDataExists();
                _tileLoader = new TileLoader<T>(entityReader);
                _vectorRenderer = new VectorRenderer<T>(_tileLoader, renderPriority, this);
            
                // Goes through the property rather than the field so the new filter set receives
                // the renderer and loader and the renderer receives the filter.
                Filters = new VectorFilters<T>();

                // A non-renderable service still answers queries but is not handed to the manager
                // for drawing.
                if (isRenderable)
                    VectorManager.Instance.AddRenderer(_vectorRenderer);
            }
            catch (Exception exception)
            {
                Logging.Instance.LogError("Failed to setup vector type: " + typeof(T), exception);
                throw;
            }
        }

        /// <summary>
        /// Returns the filter's verdict; an exception thrown by the filter is written to the
        /// console and the entity is then treated as hidden.
        /// </summary>
        public bool DoDisplay(T entity)
        {
            try
            {
                return _filters.DoDisplay(entity);
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                return false;
            }
        }

        /// <summary>
        /// Stored on the renderer; the context-menu searches read it to turn a ten-pixel radius
        /// into projected units.
        /// </summary>
        public int ZoomLevel
        {
            get { return _vectorRenderer.ZoomLevel; }
            set { _vectorRenderer.ZoomLevel = value; }
        }

        public event ItemClickedDelegate<VectorWrapper<T>> EntitySelected;
        public event ItemClickedDelegate<IList<VectorWrapper<T>>> EntitiesSelected;

        /// <summary>
        /// Setting replaces the filter set and links it both ways: the filter gets the renderer and
        /// loader, and the renderer gets the filter back. A null value throws when its Renderer is
        /// assigned.
        /// </summary>
        public VectorFilters<T> Filters
        {
            get { return _filters; }
            set
            {
                _filters = value;
                _filters.Renderer = _vectorRenderer; 
                _filters.TileLoader = _tileLoader;
                _vectorRenderer.Filter = Filters;
            }
        }

        /// <summary>
        /// Write-only; passed straight through to the renderer.
        /// </summary>
        public IRenderContextProvider CustomRenderSource
        {
            set { _vectorRenderer.CustomRenderSource = value; }
        }

        public VectorRenderer<T> Renderer => _vectorRenderer;

        /// <summary>
        /// Adds a toggle item named after the entity type that switches ShowOnMap on the current
        /// filter set, shown with the default icon (style id -1).
        /// </summary>
        public void PopulateFiltersMenu(IMenuContext menuContext)
        {
            var styles = _tileLoader.GetStyleMappings();
            var filters = _filters.StyleFilters;

            IMenuContext menu = menuContext.AddSubMenuToggleItem(EntityTypeName, null,
                (VectorWrapper<T> wrapper, bool state) =>
                    {
                        _filters.ShowOnMap = state;
                        return state;
                    }, _filters.ShowOnMap, GetVectorIcon(-1));

            // Per-style toggles appear under the type item only when the loader reports more than
            // one style; they are sorted by name, start from the filter's current state for that
            // style and use that style's icon.
            if (styles.Count > 1){
                foreach (var style in styles.OrderBy(s => s.Name)){
                    menu.AddSubMenuToggleItem(style.Name, style, (wrapper, state) =>
                        {
                            _filters.SetFilter(wrapper, state);
                            return state;
                        }, _filters.GetFilter(style), GetVectorIcon(style.Value));
                }
            }
        }

        /// <summary>
        /// The base only follows the filter set's ShowOnMap switch; derived services may add
        /// conditions.
        /// </summary>
        public virtual bool ShouldRender { get { return Filters.ShowOnMap;} }

        /// <summary>
        /// Takes a region already in projected units and grows it before searching: X and Y move
        /// back by one width or height and each size becomes four times as large. For X 100 and
        /// width 10 the search spans 90 to 130. Errors are logged and anything already added to
        /// output stays there.
        /// </summary>
        public void GetDataSmc(RectangleF smcSearchRegion, [CanBeNull] VectorFilters<T> filter, [NotNull] IList<VectorWrapper<T>> output)
        {
            smcSearchRegion.Y -= smcSearchRegion.Height;
            smcSearchRegion.Height += smcSearchRegion.Height * 3;
            smcSearchRegion.X -= smcSearchRegion.Width;
            smcSearchRegion.Width += smcSearchRegion.Width * 3;
            lock (_tileLoader)
            {
                try
                {
                    var nodes = new List<VectorNode>();
                    // Collects the tile nodes overlapping the grown region; each node is then
                    // loaded without caching into the caller's list.
                    _tileLoader.GetNodes(nodes, smcSearchRegion);
                    foreach (VectorNode node in nodes)
                        _tileLoader.LoadDataDontCache(output, node, smcSearchRegion, filter);
                }
                catch (Exception e)
                {
                    Logging.Instance.LogError("Vector Load Failed", e, smcSearchRegion);
                }
            }
        }

        /// <summary>
        /// Acquire all renderable shapes that intersect or are contained by the specified region.
        /// </summary>
        /// <param name="latLonSearchRegion">The lat/lon coordinates to retrieve.</param>
        public void GetData(RectangleF latLonSearchRegion, [CanBeNull] VectorFilters<T> filter, [NotNull] IList<VectorWrapper<T>> output)
        {
            // Corners are projected separately and the rectangle's size is the difference between
            // them, so its origin is the projected top-left corner.
            PrecisionPoint topLeft = SphericalMercator.LatLonToProjection(latLonSearchRegion.Top, latLonSearchRegion.Left, true);
            PrecisionPoint bottomRight = SphericalMercator.LatLonToProjection(latLonSearchRegion.Bottom, latLonSearchRegion.Right, true);
            RectangleF region = new RectangleF((float)topLeft.X, (float)topLeft.Y, (float)(bottomRight.X - topLeft.X), (float)(bottomRight.Y - topLeft.Y));

            // Entities from every overlapping node are appended to the caller's list, which is not
            // cleared first; on failure the entities already appended remain and the error is
            // logged with the lat/lon region.
            lock (_tileLoader)
            {
                try
                {
                    var nodes = new List<VectorNode>();
                    _tileLoader.GetNodes(nodes, region);
                    foreach (var node in nodes){
                        _tileLoader.LoadDataDontCache(output, node, region, filter);
                    }
                }
                catch (Exception e)
                {
                    Logging.Instance.LogError("Vector Load Failed " + e.Message + ": " + e.StackTrace, e, latLonSearchRegion);
                }
            }
        }
        /// <summary>
        /// Acquire all renderable shapes that intersect or are contained by the specified region.
        /// </summary>
        /// <param name="latLonSearchRegion">The lat/lon coordinates to retrieve.</param>
        /// <returns>An array of all vector shapes of the specified type that intersect or are contained by the region.</returns>
        [Obsolete("Replaced with void GetData(RectangleF, [CanBeNull] VectorFilters<T>, [NotNull] IList<VectorWrapper<T>>) which avoids a memory allocation")]
        [NotNull]
        public IList<VectorWrapper<T>> GetData(RectangleF latLonSearchRegion, [CanBeNull] VectorFilters<T> filter)
        {
            // Same search as the output-list overload, but projection happens inside the lock and
            // a new list is returned, sized to the node count. A failure is logged and an empty
            // list returned.
            lock (_tileLoader)
            {
                try
                {
                    PrecisionPoint topLeft = SphericalMercator.LatLonToProjection(latLonSearchRegion.Top, latLonSearchRegion.Left, true);
                    PrecisionPoint bottomRight = SphericalMercator.LatLonToProjection(latLonSearchRegion.Bottom, latLonSearchRegion.Right, true);
                    RectangleF region = new RectangleF((float)topLeft.X, (float)topLeft.Y, (float)(bottomRight.X - topLeft.X), (float)(bottomRight.Y - topLeft.Y));

                    var nodes = new List<VectorNode>();
                    _tileLoader.GetNodes(nodes, region);
                    var ret = new List<VectorWrapper<T>>(nodes.Count);
                    foreach (VectorNode node in nodes)
                        _tileLoader.LoadDataDontCache(ret, node, region, filter);
                    return ret;
                }
                catch (Exception e)
                {
                    Logging.Instance.LogError("Vector Load Failed", e, latLonSearchRegion);
                    return new List<VectorWrapper<T>>(0);
                }
            }
        }

        /// <summary>
        /// Acquire all renderable shapes that are found from cache and are intersecting or contained within
        /// the specified region.
        /// </summary>
        public IList<VectorWrapper<T>> GetCachedShapes(RectangleF region, VectorFilters<T> filter)
        {
            // Unlike GetData, no tiles are read and the loader is not locked: the renderer
            // searches only what it already holds, using the projected corners listed top-left,
            // top-right, bottom-right, bottom-left as a polygon.
            PrecisionPoint pTopLeft = SphericalMercator.LatLonToProjection(region.Top, region.Left, true);
            PrecisionPoint pBottomRight = SphericalMercator.LatLonToProjection(region.Bottom, region.Right, true);
            PointF[] renderRegion = { new PointF((float)pTopLeft.X, (float)pTopLeft.Y), new PointF((float)pBottomRight.X, (float)pTopLeft.Y),
                                    new PointF((float)pBottomRight.X, (float)pBottomRight.Y), new PointF((float)pTopLeft.X, (float)pBottomRight.Y) };
            // Errors are logged with the lat/lon region and turn into an empty list.
            try
            {
                return _vectorRenderer.GetContainedOrIntersected(renderRegion, filter);
            }
            catch (Exception e)
            {
                Logging.Instance.LogError("GetCachedShapes failed during search.", e, region);
                return new List<VectorWrapper<T>>(0);
            }
        }

        /// <summary>
        /// Single-leg corridor search; the corridor extends 500 m past each end of the leg and is
        /// keyed by entity id.
        /// </summary>
        protected internal IDictionary<uint, VectorWrapper<T>> GetDataBetweenPoints(Location start, Location end, Distance checkWidth, [CanBeNull] VectorFilters<T> filter)
        {
            var shapes = new Dictionary<uint, VectorWrapper<T>>();
            var endExtensionDistance = Distance.FromMeters(500);
            EvaluateRouteLeg(filter, shapes, start, end, endExtensionDistance, checkWidth);

            return shapes;
        }

        /// <summary>
        /// Runs the corridor search on each consecutive pair of route points. An entity found on
        /// several legs is kept once, as first found. A route with fewer than two points yields an
        /// empty dictionary.
        /// </summary>
        public IDictionary<uint, VectorWrapper<T>> GetDataAlongRoute(Route route, Distance checkWidth, [CanBeNull] VectorFilters<T> filter)
        {
            var shapes = new Dictionary<uint, VectorWrapper<T>>(128);
            for (var i = 1; i < route.Count; i++)
            {
                var pA = route[i -1].Location;
                var pB = route[i].Location;

                foreach (var d in GetDataBetweenPoints(pA, pB, checkWidth, filter).Values)
                {
                    if (!shapes.ContainsKey(d.EntityId))
                        shapes.Add(d.EntityId, d);
                }
            }
            return shapes;
        }
        /// <summary>
        /// Orders entities by how far along the line from A to B their centre falls. Each centre is
        /// dropped onto the line by meeting it with the perpendicular through that centre; the
        /// meeting point is converted back to lat/lon and its distance from A in metres is the sort
        /// key, smallest first.
        /// </summary>
        static Tuple<Distance, VectorWrapper<T>>[] OrderDataAlongRouteSegment(ICollection<VectorWrapper<T>> data, PrecisionPoint locA, PrecisionPoint locB, Func<VectorWrapper<T>, PrecisionPoint> getCentrePoint)
        {
            // A vertical segment would give an infinite gradient, and a horizontal one an infinite
            // perpendicular gradient, so B is nudged by 0.0001 projected units first. The caller
            // passes freshly projected points, so the nudge is not seen outside.
            if (locA.X == locB.X)
                locB.X += 0.0001;
            if (locA.Y == locB.Y)
                locB.Y += 0.0001;

            var dataWithDistances = new Tuple<Distance, VectorWrapper<T>>[data.Count];
            var gradient = CalculationService.Gradient(locA, locB);
            var gradientPerp = CalculationService.PerpendicularGradient(locA, locB);

            var i = 0;
            foreach (var d in data)
            {
                var centrePoint = getCentrePoint(d);

                // This is the intercept c of the route line y = m*x + c. Likewise perpendicularIntercept is the
                // intercept of the perpendicular through the centre point. Setting m1*x + c1 =
                // m2*x + c2 gives x = (c1 - c2)/(m2 - m1).
                var routeIntercept = locA.Y - gradient * locA.X;
                var perpendicularIntercept = centrePoint.Y - gradientPerp * centrePoint.X;

                // Solve the line equations to resolve the intersection point
                var gradientDifference = gradientPerp - gradient;

                var interceptDifference = (routeIntercept - perpendicularIntercept);
                // For A (0,0), B (10,10) and a centre at (4,0): gradient 1, perpendicular gradient
                // -1, route intercept 0, perpendicular intercept 4, so x = -4 / -2 = 2 and y = 2,
                // the foot of the perpendicular.
                var intersectionX = interceptDifference / gradientDifference;
                var intersectionY = gradient * intersectionX + routeIntercept;

                var intersection = SphericalMercator.ProjectionToLatLon(intersectionX, intersectionY, true);
                var dist = CalculationService.DistanceBetween(SphericalMercator.ProjectionToLatLon(locA.X, locA.Y, true), intersection);

                dataWithDistances[i++] = new Tuple<Distance, VectorWrapper<T>>(dist, d);
            }

            // The comparison casts the difference in metres to int, so distances less than a metre
            // apart compare as equal.
            Array.Sort(dataWithDistances, (a, b) => (int) (a.Item1.Metres - b.Item1.Metres));
            return dataWithDistances;
        }

        /// <summary>
        /// Finds the entities in one leg's corridor, then orders them along the leg using the
        /// centre of each entity's extent as its position.
        /// </summary>
        internal Tuple<Distance, VectorWrapper<T>>[] EvaluateRouteLegOrderItems(VectorFilters<T> filter, Location locA, Location locB, Distance endExtensionDistance, Distance checkWidth)
        {
            var shapes = new Dictionary<uint, VectorWrapper<T>>();
            EvaluateRouteLeg(filter, shapes, locA, locB, endExtensionDistance, checkWidth);
            return OrderDataAlongRouteSegment(shapes.Values, locA.ToSphericalMercator(), locB.ToSphericalMercator(),
                (i) =>
                {
                    var centre = i.WrappedEntity.ShapeExtent.CentrePoint;
                    return new PrecisionPoint(centre.X, centre.Y);
                });
        }

        /// <summary>
        /// Merges the per-leg ordered arrays into one entry per entity id, then sorts by that
        /// entry's distance and, for equal distances, by id. Each distance is measured from the
        /// start of the leg it came from, not from the start of the route.
        /// </summary>
        public IList<VectorWrapper<T>> GetDataAlongRouteOrdered(Route route, Distance checkWidth, [CanBeNull] VectorFilters<T> filter)
        {
            // Uses a fixed 500 m extension past both ends of every leg.
            var dataAlongRoute = GetDataAlongRouteOrdererd(route, checkWidth, Distance.FromMeters(500), filter);

            var shapes = new Dictionary<uint, Tuple<Distance, VectorWrapper<T>>>();
            foreach (var filteredData in dataAlongRoute)
            {
                foreach (var d in filteredData)
                {
                    Tuple<Distance, VectorWrapper<T>> currentDistanceData;
                    if (!shapes.TryGetValue(d.Item2.EntityId, out currentDistanceData))
                        shapes.Add(d.Item2.EntityId, d);
                    else if (currentDistanceData.Item1.Metres < d.Item1.Metres)
                        shapes[d.Item2.EntityId] = currentDistanceData; //replace existing
                }
            }

            // Sorting by id after distance gives ties a repeatable order.
            var orderedData = shapes.Values.OrderBy(x => x.Item1.Metres).ThenBy(x => x.Item2.EntityId);
            var finalList = new List<VectorWrapper<T>>();
            foreach (var t in orderedData)
                finalList.Add(t.Item2);
            return finalList;
        }

        /// <summary>
        /// Works on a clone of the route. Returns one sorted array per leg, so a route of n points
        /// gives n - 1 arrays; an empty route or a single point gives none.
        /// </summary>
        public Tuple<Distance, VectorWrapper<T>>[][] GetDataAlongRouteOrdererd(Route originalRoute, Distance checkWidth, Distance endExtensionDistance, [CanBeNull] VectorFilters<T> filter)
        {
            var route = (Route)originalRoute.Clone();
            if (route.Count == 0)
                return new Tuple<Distance, VectorWrapper<T>>[0][];

            var data = new Tuple<Distance, VectorWrapper<T>>[route.Count - 1][];
            for (var i = 1; i < route.Count; i++)
            {
                var locA = route[i - 1].Location;
                var locB = route[i].Location;

                var shapes = EvaluateRouteLegOrderItems(filter, locA, locB, endExtensionDistance, checkWidth);
                data[i - 1] = shapes;
            }
            return data;
        }

        /// <summary>
        /// Builds a rectangular corridor around the leg and adds every entity whose outline meets
        /// it to shapes, keyed by entity id. The search area is first narrowed to tile nodes
        /// overlapping the corridor's bounding box, then each entity is tested by extent and
        /// finally by outline.
        /// </summary>
        internal void EvaluateRouteLeg(VectorFilters<T> filter, IDictionary<uint, VectorWrapper<T>> shapes, Location locA, Location locB, Distance endExtensionDistance, Distance checkWidth)
        {
            Bearing bearingA = CalculationService.GetBearing(locA, locB);
            Bearing bearingB = bearingA.Reciprocal;

            // E lies endExtensionDistance beyond B along the leg's bearing, and F the same
            // distance before A on the reverse bearing.
            var locE = CalculationService.PointAtBearingFrom(locB, bearingA, endExtensionDistance);
            var locF = CalculationService.PointAtBearingFrom(locA, bearingB, endExtensionDistance);

            // Each side of the corridor is half of checkWidth from the route; a half-width under 1
            // m is replaced by 500 m, so a checkWidth of 1 m gives a corridor 1 km wide.
            Distance adjustment = new Distance(checkWidth.Metres / 2.0f, DistanceUnit.Metres);
            if (adjustment.Metres < 1)
                adjustment = new Distance(500, DistanceUnit.Metres);

            Bearing ninety = Bearing.Degrees90;

            var locF2 = CalculationService.PointAtBearingFrom(locF, bearingB + ninety, adjustment);
            var locE1 = CalculationService.PointAtBearingFrom(locE, bearingA - ninety, adjustment);
            var locE2 = CalculationService.PointAtBearingFrom(locE, bearingA + ninety, adjustment);
            var locF1 = CalculationService.PointAtBearingFrom(locF, bearingB - ninety, adjustment);

            // F2 and E1 lie on one side of the route and E2 and F1 on the other, so this order
            // walks the rectangle's outline without crossing itself.
            Location[] searchShape = {locF2, locE1, locE2, locF1};
            List<PrecisionPoint> searchShapeSmc = new List<PrecisionPoint>(4);
            foreach (var s in searchShape)
                searchShapeSmc.Add(s.ToSphericalMercator());

            // Bounds of the projected corners give the tile search rectangle, whose Y is the
            // smallest projected Y.
            var searchBounds = Bounds.GetBoundingRegion(searchShapeSmc);
            RectangleF searchRegionSmc = new RectangleF(searchBounds.Left, searchBounds.Bottom,
                                                        searchBounds.Right - searchBounds.Left, searchBounds.Top - searchBounds.Bottom);

            var searchList = new List<PrecisionPoint>(4);
            var nodes = new List<VectorNode>();

            lock (_tileLoader)
            {
                //find all vectors between the two points
                _tileLoader.GetNodes(nodes, searchRegionSmc);
                // One list is reused per node and cleared before each load, so only that node's
                // entities are tested.
                IList<VectorWrapper<T>> data = new List<VectorWrapper<T>>();
                foreach (var node in nodes)
                {
                    data.Clear();
                    _tileLoader.LoadDataDontCache(data, node, searchRegionSmc, filter);

                    foreach (var wrappedEntity in data)
                    {
                        var area = wrappedEntity.WrappedEntity.ShapeExtent;

                        searchList.Clear();
                        searchList.Add(new PrecisionPoint(area.X, area.Y));
                        searchList.Add(new PrecisionPoint(area.X + area.Width, area.Y));
                        searchList.Add(new PrecisionPoint(area.X + area.Width, area.Y + area.Height));
                        searchList.Add(new PrecisionPoint(area.X, area.Y + area.Height));

                        // A quick test of the entity's extent rectangle against the corridor; only
                        // hits go on to the outline test.
                        if (ShapeHelper.DetectIntersection(searchList, searchShapeSmc))
                        {
                            //check if the route touches the vector outline
                            var wrappedEntityPoints = wrappedEntity.GetSmcPoints();

                            // The outline test runs in both directions, so an entity is kept when
                            // its outline touches the corridor or either shape lies inside the
                            // other.
                            if (ShapeHelper.PolygonIntersectsOrContainsLine(wrappedEntityPoints, searchShapeSmc) ||
                                ShapeHelper.PolygonIntersectsOrContainsLine(searchShapeSmc, wrappedEntityPoints))
                                shapes.Add(wrappedEntity.EntityId, wrappedEntity);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Approximates a circle of the given radius in projected units and returns, keyed by id,
        /// the entities whose extent meets it and whose outline meets or lies within it.
        /// </summary>
        public IDictionary<uint, VectorWrapper<T>> GetDataAroundPoint(VectorFilters<T> filter, Location location, Distance radius)
        {
            var shapes = new Dictionary<uint, VectorWrapper<T>>(128);

            // The radius in projected units is the X distance from the centre to the point reached
            // by going due east by radius.
            var pointB = CalculationService.PointAtBearingFrom(location, Bearing.Degrees90, radius);

            var centrePoint = SphericalMercator.LatLonToProjection(location.Latitude, location.Longitude, true);
            var circleEdge = SphericalMercator.LatLonToProjection(pointB.Latitude, pointB.Longitude, true);

            // The circle is replaced by a 16-point polygon for the intersection tests.
            List<PointF> polyList = new Circle(centrePoint.ToPointF(), (float)(circleEdge.X - centrePoint.X)).ToPolygon(16).Points;
            IList<PrecisionPoint> polyListPrec = polyList.Convert(p => new PrecisionPoint(p.X, p.Y));

            float left, right, top, bottom;
            // GetBounds gives the polygon's extremes; the search rectangle starts at bottom, the
            // smaller projected Y.
            CalculationService.GetBounds(polyList, out left, out right, out top, out bottom);
            RectangleF searchRegionSmc = new RectangleF(left, bottom, right - left, top - bottom);
            var searchList = new List<PrecisionPoint>(4);
            var nodes = new List<VectorNode>();

            lock (_tileLoader)
            {
                _tileLoader.GetNodes(nodes, searchRegionSmc);
                IList<VectorWrapper<T>> data = new List<VectorWrapper<T>>();
                foreach (var node in nodes)
                {
                    data.Clear();
                    _tileLoader.LoadDataDontCache(data, node, searchRegionSmc, filter);

                    foreach (var wrappedEntity in data)
                    {
                        var area = wrappedEntity.WrappedEntity.ShapeExtent;

                        searchList.Clear();
                        searchList.Add(new PrecisionPoint(area.X, area.Y));
                        searchList.Add(new PrecisionPoint(area.X + area.Width, area.Y));
                        searchList.Add(new PrecisionPoint(area.X + area.Width, area.Y + area.Height));
                        searchList.Add(new PrecisionPoint(area.X, area.Y + area.Height));

                        if (ShapeHelper.DetectIntersection(searchList, polyListPrec))
                        {
                            var wrappedEntityPoints = wrappedEntity.GetSmcPoints();

                            // Only the circle-to-outline direction is tested here, unlike the
                            // two-way test of the route corridor.
                            if (ShapeHelper.PolygonIntersectsOrContainsLine(polyListPrec, wrappedEntityPoints))
                                shapes.Add(wrappedEntity.EntityId, wrappedEntity);
                        }
                    }
                }
            }

            return shapes;
        }

        /// <summary>
        /// Same circle search as GetDataAroundPoint, but every match is kept in a list and returned
        /// sorted by distance from the centre, ties broken by entity id.
        /// </summary>
        public IList<VectorWrapper<T>> GetDataAroundPointOrdered(VectorFilters<T> filter, Location location, Distance radius)
        {
            var shapes = new List<Tuple<float, VectorWrapper<T>>>(128);

            var pointB = CalculationService.PointAtBearingFrom(location, Bearing.Degrees90, radius);

            var centrePoint = SphericalMercator.LatLonToProjection(location.Latitude, location.Longitude, true);
            var circleEdge = SphericalMercator.LatLonToProjection(pointB.Latitude, pointB.Longitude, true);

            List<PointF> polyList = new Circle(centrePoint.ToPointF(), (float)(circleEdge.X - centrePoint.X)).ToPolygon(16).Points;
            IList<PrecisionPoint> polyListPrec = polyList.Convert(p => new PrecisionPoint(p.X, p.Y));
            
            float left, right, top, bottom;
            CalculationService.GetBounds(polyList, out left, out right, out top, out bottom);
            RectangleF searchRegionSmc = new RectangleF(left, bottom, right - left, top - bottom);
            var searchList = new List<PrecisionPoint>(4);
            var nodes = new List<VectorNode>();

            lock (_tileLoader)
            {
                _tileLoader.GetNodes(nodes, searchRegionSmc);
                IList<VectorWrapper<T>> data = new List<VectorWrapper<T>>();
                foreach (var node in nodes)
                {
                    data.Clear();
                    _tileLoader.LoadDataDontCache(data, node, searchRegionSmc, filter);

                    foreach (var wrappedEntity in data)
                    {
                        var area = wrappedEntity.WrappedEntity.ShapeExtent;

                        searchList.Clear();
                        searchList.Add(new PrecisionPoint(area.X, area.Y));
                        searchList.Add(new PrecisionPoint(area.X + area.Width, area.Y));
                        searchList.Add(new PrecisionPoint(area.X + area.Width, area.Y + area.Height));
                        searchList.Add(new PrecisionPoint(area.X, area.Y + area.Height));

                        if (ShapeHelper.DetectIntersection(searchList, polyListPrec))
                        {
                            var wrappedEntityPoints = wrappedEntity.GetSmcPoints();

                            if (ShapeHelper.PolygonIntersectsOrContainsLine(polyListPrec, wrappedEntityPoints))
                            {
                                // Distance is straight-line between the extent's centre and the
                                // circle centre in projected units, not metres; only the order
                                // matters. Offsets of 3 and 4 give a key of 5.
                                var distX = (float)Math.Abs(area.CentrePoint.X - centrePoint.X);
                                var distY = (float)Math.Abs(area.CentrePoint.Y - centrePoint.Y);
                                var dist = (float)Math.Sqrt(distX * distX + distY * distY);
                                shapes.Add(new Tuple<float, VectorWrapper<T>>(dist, wrappedEntity));
                            }
                        }
                    }
                }
            }
            var orderedData = shapes.OrderBy(x => x.Item1).ThenBy(x => x.Item2.EntityId);
            var finalList = new List<VectorWrapper<T>>();
            foreach (var t in orderedData)
                finalList.Add(t.Item2);
            return finalList;
        }

        /// <summary>
        /// Keeps entities whose extent lies inside or overlaps the projected rectangle; no outline
        /// test is done and the rectangle is used as given, without conversion or growth.
        /// </summary>
        public IList<VectorWrapper<T>> GetDataInSmcRect(RectangleF smcRegion, VectorFilters<T> filter)
        {
            IList<VectorWrapper<T>> shapes = new List<VectorWrapper<T>>(128);
            var nodes = new List<VectorNode>();

            lock (_tileLoader)
            {
                _tileLoader.GetNodes(nodes, smcRegion);
                IList<VectorWrapper<T>> data = new List<VectorWrapper<T>>();
                foreach (var node in nodes)
                {
                    data.Clear();
                    _tileLoader.LoadDataDontCache(data, node, smcRegion, filter);

                    foreach (var wrappedEntity in data)
                    {
                        // The loader was asked for this region, but each extent is checked again
                        // so that only overlapping entities are returned.
                        if (!smcRegion.Contains(wrappedEntity.WrappedEntity.ShapeExtent) 
                            && !smcRegion.IntersectsWith(wrappedEntity.WrappedEntity.ShapeExtent))
                            continue;

                        shapes.Add(wrappedEntity);
                    }
                }
            }

            return shapes;
        }

        #region IDisposable Members

        /// <summary>
        /// Releases the loader and suppresses the finalizer; later calls return at once.
        /// </summary>
        public void Dispose()
        {
            DisposeObject(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The finalizer only marks the service disposed; the loader is left alone on this path.
        /// </summary>
        ~VectorService()
        {
            DisposeObject(false);
        }

        /// <summary>
        /// disposing is true only when called from Dispose, the one path here that releases the
        /// loader.
        /// </summary>
        private void DisposeObject(bool disposing)
        {
            if (_disposed)
                return;
            if (disposing)
                _tileLoader.Dispose();
            _disposed = true;
        }

        #endregion

        /// <summary>
        /// Text search passed to the loader under the lock, together with the caller's comparer and
        /// the result limit.
        /// </summary>
        [NotNull]
        public List<VectorWrapper<T>> GetShapes([NotNull] string search, int maxResults, Garvelin.Components.Common.Function<string, string, bool> comparer)
        {
            lock (_tileLoader)
            {
                return _tileLoader.GetShapes(search, maxResults, comparer);
            }
        }

        /// <summary>
        /// Same search under the lock, using the loader's own matching.
        /// </summary>
        [NotNull]
        public List<VectorWrapper<T>> GetShapes([NotNull] string search, int maxResults)
        {
            lock (_tileLoader)
            {
                return _tileLoader.GetShapes(search, maxResults);
            }
        }

        /// <summary>
        /// Looks up a single entity by id, under the loader lock.
        /// </summary>
        public VectorWrapper<T> GetShape(uint vectorId)
        {
            lock (_tileLoader)
            {
                return _tileLoader.GetShape(vectorId);
            }
        }

        /// <summary>
        /// The base returns null; derived services override it to supply tooltip entities.
        /// </summary>
        public virtual List<VectorWrapper<T>> GetEntitiesNearPointTooltip()
        {
            return null;
        }

        /// <summary>
        /// Searches the renderer for entities within ten screen pixels of the clicked location,
        /// converted to projected units at the current zoom and capped at 640. Items are added only
        /// when EntitySelected has a handler and something was found.
        /// </summary>
        public virtual void PopulateContextMenu(IMenuContext menuContext)
        {
            PrecisionPoint point = SphericalMercator.LatLonToProjection(menuContext.Location.Latitude, menuContext.Location.Longitude, true);
            float pixelSize = Math.Min((float)(10.0d * SphericalMercator.GetPixelWidth(ZoomLevel)), 640);

            var entities = _vectorRenderer.GetEntitiesNearPoint(new PointF((float)point.X, (float)point.Y), pixelSize);
            if (EntitySelected != null && entities.Count > 0)
            {
                // One hit becomes a single item; several become a submenu titled with the
                // translated type name and the count that raises EntitiesSelected for the whole
                // list, with one item per entity beneath it.
                if (entities.Count == 1)
                {
                    menuContext.AddSubMenuItem(entities[0].WrappedEntity.GetDescription(), entities[0], EntitySelected, GetVectorIcon(entities[0].StyleId));
                }
                else
                {
                    IMenuContext subItem = menuContext.AddSubMenuItem(String.Format("{0} ({1})", VocabularyService.Instance.GetText(EntityTypeName), entities.Count),
                        entities, EntitiesSelected, GetVectorIcon(-1));

                    foreach (var entity in entities)
                        subItem.AddSubMenuItem(entity.WrappedEntity.GetDescription(), entity, EntitySelected, GetVectorIcon(entity.StyleId));
                }
            }
        }

        /// <summary>
        /// Same ten-pixel search as the context menu but without the 640 cap; the renderer's
        /// results are returned as plain objects.
        /// </summary>
        public virtual List<Object> PopulateDeviceContextMenu(Location location)
        {
            var point = SphericalMercator.LatLonToProjection(location.Latitude, location.Longitude, true);
            return _vectorRenderer.GetEntitiesNearPointDevice(new PointF((float)point.X, (float)point.Y), (float)(10.0d * SphericalMercator.GetPixelWidth(ZoomLevel)));
        }

        /// <summary>
        /// Looks for icons in a folder named after the entity type under the vector data directory
        /// and returns null when that folder is missing. A style id defined in the style enum maps
        /// to its member name plus .bmp, falling back through a call with -1 when that file is
        /// absent; other ids go straight to Default.bmp. Each call loads a new Bitmap.
        /// </summary>
        protected virtual Image GetVectorIcon(int styleId)
        {
            var styleType = _tileLoader.GetStyleMappings().EnumType;
            string dir = System.IO.Path.Combine(SystemSettings.Current.VectorDataDirectory, EntityTypeName);
            if (!System.IO.Directory.Exists(dir))
                return null;
            
            String path;
            // A style id that is not a member of the loader's style enum, such as -1, skips this
            // branch.
            if (Enum.IsDefined(styleType, styleId))
            {
                path = Enum.ToObject(styleType, styleId).ToString();
                path += ".bmp";
                path = System.IO.Path.Combine(dir, path);
                if (!System.IO.File.Exists(path))
                    return GetVectorIcon(-1);
                return new Bitmap(path);
            }

            path = System.IO.Path.Combine(dir, "Default.bmp");
            if (!System.IO.File.Exists(path))
                return null;
            return new Bitmap(path);
        }

        /// <summary>
        /// Axis-aligned bounds in projected units, with Top as the largest Y and Bottom the
        /// smallest.
        /// </summary>
        private class Bounds
        {
            public float Left { get; set; }
            public float Right { get; set; }
            public float Top { get; set; }
            public float Bottom { get; set; }

            /// <summary>
            /// Starts from the first point and widens the bounds over the rest. An empty list gives
            /// all four edges zero. Points pass through ToPointF, so coordinates are compared as
            /// floats.
            /// </summary>
            public static Bounds GetBoundingRegion(List<PrecisionPoint> points)
            {
                if (points.Count > 0)
                {
                    var p = points[0].ToPointF();
                    Bounds boundingRegion = new Bounds()
                    {
                        Left = p.X,
                        Right = p.X,
                        Top = p.Y,
                        Bottom = p.Y
                    };
                    for (var i = 1; i < points.Count; i++)
                    {
                        p = points[i].ToPointF();
                        if (p.X < boundingRegion.Left)
                            boundingRegion.Left = p.X;
                        if (p.X > boundingRegion.Right)
                            boundingRegion.Right = p.X;
                        if (p.Y < boundingRegion.Bottom)
                            boundingRegion.Bottom = p.Y;
                        if (p.Y > boundingRegion.Top)
                            boundingRegion.Top = p.Y;
                    }
                    return boundingRegion;
                }
                else
                {
                    return new Bounds();
                }
            }
        }
    }
}
