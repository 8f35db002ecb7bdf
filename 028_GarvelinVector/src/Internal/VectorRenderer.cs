/*
 * Caches vector tiles per tile id and uses them both to draw entities and to answer spatial
 * hit-test queries in projected map coordinates. Tiles come from a TileLoader, which also supplies
 * the style mappings that every query and render pass walks in order. Query methods load missing
 * tiles on demand through LoadVectorTile, while GetRequiredNodes prunes off-screen tiles and lists
 * the ones a background loader still has to fetch. Rendering draws each cached or supplied tile
 * style by style through RenderShapes, which picks painters from the style and an optional custom
 * source. Zoom level is derived from the view region and canvas size whenever either is set.
 */
namespace Garvelin.Vector.Internal
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Drawing;

    using Components.Common;
    using Domain;
    using Drawing;
    using PRITEDEX.Freedom.Domain;
    using PRITEDEX.Freedom.Drawing;
    using Cache;
    using Structure;
    using static ShapeHelper;
    using Logging = Garvelin.Common.Logging;
    using RectangleF = PRITEDEX.Freedom.Drawing.RectangleF;

    /// <summary>
    /// Draws and hit-tests entities of definition type T, keeping a concurrent tile cache, view
    /// state and the painter choice rules for NOTAM-like types.
    /// </summary>
    public class VectorRenderer<T> : IVectorRenderer where T : IVectorDefinition
    {
        /// <summary>
        /// Tile cache keyed by tile id; concurrent because tiles are added and removed here while
        /// other loops enumerate it.
        /// </summary>
        [NotNull]
        private readonly ConcurrentDictionary<uint, CachedTile<T>> _cache = new ConcurrentDictionary<uint, CachedTile<T>>();
        /// <summary>
        /// Style mappings taken from the loader at construction; their order sets the order in
        /// which styles are queried and painted.
        /// </summary>
        [NotNull]
        private readonly EnumWrapper _entityStyleMappings;
        [NotNull]
        private readonly TileLoader<T> _tileLoader;
        [NotNull]
        private List<VectorFilters<T>> _filters;
        /// <summary>
        /// Only cleared by RenderScene after it draws a scene.
        /// </summary>
        private bool _renderReady;

        // only render shapes that intersect view region
        private RectangleF _smcViewRegion;

		private readonly VectorService<T> _service;

        /// <summary>
        /// Zoom derived by GetIpRating whenever SmcViewRegion or CanvasRegion is assigned; also
        /// passed to new tiles, skins and painters.
        /// </summary>
        private int _zoomLevel;

		#region Interface implementation

		/// <summary>
		/// Full type name of T; Render and RenderScene test it for "NotamDefinition" to switch on
		/// NOTAM fill handling.
		/// </summary>
		public string Name => typeof(T).ToString();

		public TileLoader<T> GetLoader()
		{
			return _tileLoader;
		}

		#endregion

		private Rectangle _clipRegion = Rectangle.Empty;

        /// <summary>
        /// Captures the loader's style mappings once, so later changes on the loader are not seen
        /// here; the default custom render source contributes no painters.
        /// </summary>
        internal VectorRenderer([NotNull] TileLoader<T> tileLoader, int loadPriority, VectorService<T> service)
        {
            _tileLoader = tileLoader;
			_service = service;
			_entityStyleMappings = _tileLoader.GetStyleMappings();
            _filters = new List<VectorFilters<T>>();
            LoadPriority = loadPriority;
            CustomRenderSource = new BlankPainterSource();
        }

        public List<VectorFilters<T>> Filters => _filters;

        /// <summary>
        /// Returns entities whose polygon contains, or crosses, the search polygon. Unlike the
        /// other queries it only scans tiles already in the cache and never loads missing ones, so
        /// results depend on what the view has loaded.
        /// </summary>
        public IList<VectorWrapper<T>> GetContainedOrIntersected(PointF[] searchPoints, VectorFilters<T> filter)
        {
            var found = new List<VectorWrapper<T>>();

            // As in the other queries, the style's value, not the loop index, is the style key.
            for (var i = 0; i < _entityStyleMappings.Count; i++)
            {
                // Every cached tile is scanned for each style, so an entity can be reported once
                // per style list it appears in.
                foreach (var pair in _cache)
                {
                    var cache = pair.Value;
                    var shapesContained = cache.GetShapesForStyle(_entityStyleMappings[i].Value);
                    for (var j = 0; j < shapesContained.Count; j++)
                    {
                        CachedShape<T> shape = shapesContained[j];

                        PointF[] shapePoints = TranslateVectorPointToPointF(shape);

                        // The filter is tested after the point conversion; a filtered-out shape is
                        // skipped before the polygon tests.
                        if (filter != null && !filter.DoDisplay(shape.CachedEntity.WrappedEntity))
                        {
                            continue;
                        }

                        // Both relations are tested so a shape fully inside the search area, which
                        // has no crossing edges, is still found.
                        var contained = PolygonContainsPolygon(shapePoints, searchPoints);
                        var intersects = PolygonsIntersect(searchPoints, shapePoints);
                        if (contained || intersects)
                        {
                            found.Add(shape.CachedEntity);
                        }
                    }
                }
            }

            return found;
        }

        /// <summary>
        /// Copies an entity's vertices into a new PointF array, casting each coordinate to float
        /// for the ShapeHelper polygon routines.
        /// </summary>
        private static PointF[] TranslateVectorPointToPointF(CachedShape<T> entity)
        {
            var vectorPoints = entity.CachedEntity.Points;
            var pointsLength = vectorPoints.Length;
            var returnedValue = new PointF[pointsLength];
            for (var k = 0; k < pointsLength; k++)
            {
                var vectorPoint = vectorPoints[k];
                returnedValue[k] = new PointF((float)vectorPoint.X, (float)vectorPoint.Y);
            }
            return returnedValue;
        }

        /// <summary>
        /// Get all thing near the point provided using the stated tolerance
        /// </summary>
        public IList<VectorWrapper<T>> GetEntitiesNearPoint(PointF point, float tolerance)
        {
            // Hit-test around a projected point: the point is grown into a square of half-width
            // tolerance, nodes under that square are fetched, and each shape is kept if its extent
            // overlaps the square and PointNearPolygon accepts it. Example: point (100,50),
            // tolerance 5 gives the region X 95..105, Y 45..55.
            var foundShapes = new List<VectorWrapper<T>>(16);

            var pointRegion =
                new RectangleF(point.X, point.Y, 0, 0);
            pointRegion.Inflate(tolerance, tolerance);

            var nodes = new List<VectorNode>();
            // The loader fills the list with the tile nodes covering the search square.
            _tileLoader.GetNodes(nodes, pointRegion);
            for (var j = 0; j < _entityStyleMappings.Count; j++)
            {
                foreach (var vectorNode in nodes)
                {
                    // A tile not yet cached is loaded synchronously with the renderer's Filter
                    // before its shapes are read.
                    if (!_cache.ContainsKey(vectorNode.TileId))
                    {
                        LoadVectorTile(vectorNode);
                    }
                    var tileCache = _cache[vectorNode.TileId];
                    var shapesForStyle = tileCache.GetShapesForStyle(_entityStyleMappings[j].Value);
                    for (var k = 0; k < shapesForStyle.Count; k++)
                    {
                        var shape = shapesForStyle[k];
                        var shapePoints = TranslateVectorPointToPointF(shape);

                        // Cheap extent test rejects shapes before the more costly distance test;
                        // the point array is already built at this step.
                        if (!shape.CachedEntity.WrappedEntity.ShapeExtent.IntersectsWith(pointRegion)) continue;
                        if (PointNearPolygon(point, shapePoints, tolerance))
                        {
                            foundShapes.Add(shape.CachedEntity);
                        }
                    }
                }
            }

            return foundShapes;
        }

        /// <summary>
        /// Get all thing near the point provided using the stated tolerance
        /// </summary>
        public List<object> GetEntitiesNearPointDevice(PointF point, float tolerance)
        {
            // Same hit-test as GetEntitiesNearPoint, but it returns the wrapped domain entities
            // rather than their VectorWrapper holders, and builds points only for shapes whose
            // extent overlaps the search square.
            var foundShapes = new List<object>();

            var pointRegion = new RectangleF(point.X, point.Y, 0, 0);

            pointRegion.Inflate(tolerance, tolerance);

            var nodes = new List<VectorNode>();
            _tileLoader.GetNodes(nodes, pointRegion);
            for (var j = 0; j < _entityStyleMappings.Count; j++)
            {
                foreach (var vectorNode in nodes)
                {
                    if (!_cache.ContainsKey(vectorNode.TileId))
                    {
                        LoadVectorTile(vectorNode);
                    }
                    var tileCache = _cache[vectorNode.TileId];
                    var styleShapes = tileCache.GetShapesForStyle(_entityStyleMappings[j].Value);
                    for (var k = 0; k < styleShapes.Count; k++)
                    {
                        var shape = styleShapes[k];
                        if (shape.CachedEntity.WrappedEntity.ShapeExtent.IntersectsWith(pointRegion) &&
                            PointNearPolygon(point, TranslateVectorPointToPointF(shape),tolerance))
                        {
                            foundShapes.Add(shape.CachedEntity.WrappedEntity);
                        }
                    }
                }
            }

            return foundShapes;
        }

        public List<object> GetEntitiesNearPointTooltip(Location location)
        {
            // Converts the lat/lon to spherical mercator projection space so it is comparable with
            // tile and shape extents.
            var point = SphericalMercator.LatLonToProjection(location.Latitude, location.Longitude, true);
            var projectedPoint = new PointF((float) point.X, (float) point.Y);

            // Take a visual 10-pixel radion and convert it to projection space
            var tolerance = (float) (10d*SphericalMercator.GetPixelWidth(ZoomLevel));

            // The 10-pixel tolerance follows the current ZoomLevel, so the same screen distance
            // covers more map space when zoomed out.
            var foundShapes = new List<object>();

            var pointRegion = new RectangleF(projectedPoint.X, projectedPoint.Y, 0, 0);

            pointRegion.Inflate(tolerance, tolerance);

            var nodes = new List<VectorNode>();
            _tileLoader.GetNodes(nodes, pointRegion);
            for (var j = 0; j < _entityStyleMappings.Count; j++)
            {
                for (var i = 0 ; i < nodes.Count ; i ++)
                {
                    var vectorNode = nodes[i];

                    if (!_cache.ContainsKey(vectorNode.TileId))
                    {
                        LoadVectorTile(vectorNode);
                    }
                    var tileCache = _cache[vectorNode.TileId];
                    var shapesForStyle = tileCache.GetShapesForStyle(_entityStyleMappings[j].Value);
                    for (var k = 0; k < shapesForStyle.Count; k++)
                    {
                        var shape = shapesForStyle[k];
                        var shapePoints = TranslateVectorPointToPointF(shape);

                        if (shape.CachedEntity.WrappedEntity.ShapeExtent.IntersectsWith(pointRegion) &&
                            PointNearPolygon(projectedPoint, shapePoints, tolerance))
                        {
                            foundShapes.Add(shape.CachedEntity);
                        }
                    }
                }
            }

            return foundShapes;
        }

        /// <summary>
        /// Tooltip hit-test with a caller-given tolerance in projection units and an optional
        /// filter; a null filter accepts every shape.
        /// </summary>
        public IList<VectorWrapper<T>> GetEntitiesNearPointTooltip(Location location, float tolerance, VectorFilters<T> filter)
        {
            var point = SphericalMercator.LatLonToProjection(location.Latitude, location.Longitude, true);
            var projectedPoint = new PointF((float)point.X, (float)point.Y);

            var foundShapes = new List<VectorWrapper<T>>();

            var pointRegion = new RectangleF(projectedPoint.X, projectedPoint.Y, 0, 0);

            pointRegion.Inflate(tolerance, tolerance);

            var nodes = new List<VectorNode>();
            _tileLoader.GetNodes(nodes, pointRegion);
            for (var j = 0; j < _entityStyleMappings.Count; j++)
            {
                for (var i = 0; i < nodes.Count; i++)
                {
                    var vectorNode = nodes[i];

                    if (!_cache.ContainsKey(vectorNode.TileId))
                    {
                        // On a miss the tile is loaded and cached with the renderer's filter;
                        // this query's filter is applied to the matches below.
                        LoadVectorTile(vectorNode);
                    }
                    var tileCache = _cache[vectorNode.TileId];
                    var shapesForStyle = tileCache.GetShapesForStyle(_entityStyleMappings[j].Value);
                    for (var k = 0; k < shapesForStyle.Count; k++)
                    {
                        var shape = shapesForStyle[k];
                        var shapePoints = TranslateVectorPointToPointF(shape);

                        // The query filter is checked first, so excluded entities skip the extent
                        // and distance tests.
                        if ((filter == null || filter.DoDisplay(shape.CachedEntity.WrappedEntity)) &&
                            shape.CachedEntity.WrappedEntity.ShapeExtent.IntersectsWith(pointRegion) &&
                            PointNearPolygon(projectedPoint, shapePoints, tolerance))
                        {
                            foundShapes.Add(shape.CachedEntity);
                        }
                    }
                }
            }

            return foundShapes;
        }

        /// <summary>
        /// Returns shapes whose polygons cross the rectangle, loading any missing tiles under it.
        /// </summary>
        public IList<VectorWrapper<T>> GetEntitiesInRect(RectangleF rect)
        {
            var entitiesFound = new List<VectorWrapper<T>>();

            var nodes = new List<VectorNode>();
            _tileLoader.GetNodes(nodes, rect);
            for (var j = 0; j < _entityStyleMappings.Count; j++)
            {
                for (var i = 0; i < nodes.Count; i++)
                {
                    var vectorNode = nodes[i];
                    if (!_cache.ContainsKey(vectorNode.TileId))
                    {
                        LoadVectorTile(vectorNode);
                    }
                    var shapesForStyle = _cache[vectorNode.TileId].GetShapesForStyle(_entityStyleMappings[j].Value);
                    for (var k = 0; k < shapesForStyle.Count; k++)
                    {
                        var shape = shapesForStyle[k];
						var shapePointsArray = TranslateVectorPointToPointF(shape);
						// Rectangle corners in order, forming a closed four-sided polygon for
						// PolygonsIntersect.
						var rectPointArr = new[]
                        {
                            rect.Location,
                            new PointF(rect.X + rect.Width, rect.Y),
                            new PointF(rect.X + rect.Width, rect.Y + rect.Height),
                            new PointF(rect.X, rect.Y + rect.Height)
                        };
                        if (PolygonsIntersect(shapePointsArray, rectPointArr))
                        {
                            entitiesFound.Add(shape.CachedEntity);
                        }
                    }
                }
            }

            return entitiesFound;
        }

        public int ZoomLevel {
            get
            {
                return _zoomLevel;
            }
            set
            {
                _zoomLevel = value;
            }
        }

        [NotNull]
        public VectorFilters<T> Filter { get; set; }

        /// <summary>
        /// Reflects RenderScene's last clear of the ready flag.
        /// </summary>
        public bool RenderReady => _renderReady;
		
		/// <summary>
		/// Supplies extra painters used ahead of style painters only when RenderShapes is told to
		/// ignore fill.
		/// </summary>
		public IRenderContextProvider CustomRenderSource { get; set; }
        public RectangleF SmcViewRegion
        {
            get
            {
                return _smcViewRegion;
            }
            set
            {
                _smcViewRegion = value;
                // Setting the view region recomputes zoom from the current canvas region; the two
                // setters can be called in either order, and the zoom only settles once both hold
                // final values.
                ZoomLevel = GetIpRating() - 2;
            }
        }
        public Rectangle CanvasRegion
        {
            set
            {
                _clipRegion = value;
                // Canvas region is in pixels; its width is the divisor in GetIpRating.
                ZoomLevel = GetIpRating() - 2;
            }
        }

        /// <summary>
        /// Draws a caller-given list of entities instead of cached tiles: the union of their
        /// extents becomes a temporary tile holding them, which is painted once per style. For
        /// NOTAM types a second pass repeats every style with fill stripped and custom painters
        /// added.
        /// </summary>
        public void Render([NotNull] Graphics graphics, ICoordinateConverter coordinateConverter,
            [NotNull] IList<VectorWrapper<T>> shapesToRender)
        {
            // Extents start from opposite sentinels so the first shape sets all four bounds.
            // Example: extents (0,0,10,10) and (5,-2,10,4) give X 0..15, Y -2..10.
            var minX = float.MaxValue;
            var minY = float.MaxValue;
            var maxX = float.MinValue;
            var maxY = float.MinValue;
            var count = shapesToRender.Count;

            for (var i = 0; i < count; i++)
            {
                var entityExtent = shapesToRender[i].WrappedEntity.ShapeExtent;
                if (entityExtent.X < minX)
                {
                    minX = entityExtent.X;
                }
                if (entityExtent.Y < minY)
                {
                    minY = entityExtent.Y;
                }
                if (entityExtent.X + entityExtent.Width > maxX)
                {
                    maxX = entityExtent.X + entityExtent.Width;
                }
                if (entityExtent.Y + entityExtent.Height > maxY)
                {
                    maxY = entityExtent.Y + entityExtent.Height;
                }
            }

            // The temporary tile uses the union extent, so RenderShapes skips it entirely when it
            // lies outside SmcViewRegion.
            var cachedTile =
                new CachedTile<T>(_entityStyleMappings, new RectangleF(minX, minY, maxX - minX, maxY - minY), ZoomLevel);
            for (var i = 0; i < count; i++)
            {
                // This does *not* call AddShape( VectorWrapper ) on CachedTile as that would add a new CachedEntity,
                // which is not needed for rendering (we already have one from GetContainedOrIntersected)
                cachedTile.Add(shapesToRender[i]);
            }

            for (var j = 0; j < _entityStyleMappings.Count; j++)
            {
                // Passing in false to ignoreFill - This method is used when rendering Tactical vectors (e.g. NOTAMs),
                // where we aren't using the new rendering enginge (Behind70)
                var entityStyle = _tileLoader.GetSkin(_entityStyleMappings[j].Value, ZoomLevel);
                RenderShapes(graphics, entityStyle, cachedTile, coordinateConverter);
            }
            // Type-name test; the second loop draws the same shapes again with ignoreFill true, so
            // NOTAMs get the custom-source painters as well.
            if (Name.Contains("NotamDefinition"))
            {
                for (var j = 0; j < _entityStyleMappings.Count; j++)
                {
                    // Passing in true to ignoreFill - This method is used when rendering Tactical vectors (e.g. NOTAMs),
                    // when we aren't using the new rendering engine (Behind70) - We need to ensure all NOTAMs are rendered
                    // with solid fill in case they snag a large area with a small geometry.
                    var entityStyle = _tileLoader.GetSkin(_entityStyleMappings[j].Value, ZoomLevel);
                    RenderShapes(graphics, entityStyle, cachedTile, coordinateConverter, true);
                }
            }
        }

        /// <summary>
        /// Raises PreRender, draws the list through Render, then raises PostRender, with the same
        /// graphics and converter in both event args.
        /// </summary>
        public void RenderWithPreAndPostRenderEvents([NotNull] Graphics graphics, ICoordinateConverter coordinateConverter,
            [NotNull] IList<VectorWrapper<T>> shapesToRender)
        {
            if (PreRender != null)
            {
                PreRender(this, new PostVectorRenderEventArgs(graphics, coordinateConverter));
            }

            Render(graphics, coordinateConverter, shapesToRender);

            if (PostRender != null)
            {
                PostRender(this, new PostVectorRenderEventArgs(graphics, coordinateConverter));
            }
        }

        /// <summary>
        /// Draws every cached tile for each style in mapping order, so a later style paints over an
        /// earlier one across all tiles. Fill is dropped only for NOTAM types when solid fill is
        /// not requested.
        /// </summary>
        public void RenderScene([NotNull] Graphics graphics, ICoordinateConverter coordinateConverter, bool isNotamSolidFill)
        {
            if (PreRender != null)
            {
                PreRender(this, new PostVectorRenderEventArgs(graphics, coordinateConverter));
            }

            var isNotamDefinition = Name.Contains("NotamDefinition");
            for (var j = 0; j < _entityStyleMappings.Count; j++)
            {
                var entityStyle = _tileLoader.GetSkin(_entityStyleMappings[j].Value, ZoomLevel);
                // Example: a NOTAM type with isNotamSolidFill false gives true, so
                // SolidFillPainter is removed and custom painters are added; any other type always
                // gives false.
                var ignoreFill = isNotamDefinition && !isNotamSolidFill;

                foreach (var pair in _cache)
                {
                    var tile = pair.Value;
                    // Passing in ignoreFill so that NOTAMs are rendered with CustomRenderSource painters and no 
                    // solid fill (to allow them to be rendered using the new rendering engine) unless user requests IsNotamSolidFill. 
                    // NOTAMs should be rendered with SolidFillPainter under new rendering engine for performance reasons.
                    RenderShapes(graphics, entityStyle, tile, coordinateConverter, ignoreFill);
                }
            }

            // Marks the scene as drawn before PostRender handlers run.
            _renderReady = false;

            if (PostRender != null)
            {
                PostRender(this, new PostVectorRenderEventArgs(graphics, coordinateConverter));
            }
        }

        public event EventHandler<PostVectorRenderEventArgs> PreRender;
        public event EventHandler<PostVectorRenderEventArgs> PostRender;

        /// <summary>
        /// Carries the graphics and converter to PreRender and PostRender handlers so they draw in
        /// the same canvas space.
        /// </summary>
        public class PostVectorRenderEventArgs : EventArgs
        {
            public readonly Graphics Graphics;
            public readonly ICoordinateConverter CoordinateConvertor;

            internal PostVectorRenderEventArgs(Graphics graphics, ICoordinateConverter coordinateConvertor)
            {
                Graphics = graphics;
                CoordinateConvertor = coordinateConvertor;
            }
        }

        /// <summary>
        /// Pairs a cached shape with its computed canvas points.
        /// </summary>
        public struct ShapePoints
        {
            public CachedShape<T> Shape;
            public PointF[] Points;

            public ShapePoints(CachedShape<T> shape, PointF[] points)
            {
                Shape = shape;
                Points = points;
            }
        }

        /// <summary>
        /// Handler type for receiving shape points, text painters and drawing surface after points
        /// are fetched.
        /// </summary>
        public delegate void PostFetchShapePointsEventHandler(PostFetchShapePointsEventArgs args);

        /// <summary>
        /// Bundles fetched shape points with late text painters and the drawing context, and finds
        /// the longest edges for placing labels.
        /// </summary>
        public class PostFetchShapePointsEventArgs : EventArgs
        {
            public readonly IList<ShapePoints> ShapePoints;
            public readonly IList<LateDrawTextPainter> LateDrawTextPainters;

            public readonly Graphics Graphics;
            public readonly ICoordinateConverter CoordinateConvertor;

            public readonly LateDrawTextPainter TextPainter;

            internal PostFetchShapePointsEventArgs(IList<ShapePoints> shapePoints, IList<LateDrawTextPainter> textPainters, LateDrawTextPainter textPainter, Graphics graphics, ICoordinateConverter coordinateConvertor)
            {
                this.ShapePoints = shapePoints;
                LateDrawTextPainters = textPainters;
                Graphics = graphics;
                CoordinateConvertor = coordinateConvertor;
                TextPainter = textPainter;
            }

            /// <summary>
            /// Indices of the longest and second-longest edges in a shape's point list; an index i
            /// names the edge from point i-1 to point i.
            /// </summary>
            public struct EdgeIndexInfo
            {
                /// <summary>
                /// Marks shapes with too few points to have a usable edge.
                /// </summary>
                public static readonly EdgeIndexInfo Empty = new EdgeIndexInfo(-1, -1);

                public int LongestEdgeIndex;
                public int SecondLongestEdgeIndex;

                public EdgeIndexInfo(int longestEdgeIndex, int secondLongestEdgeIndex)
                {
                    LongestEdgeIndex = longestEdgeIndex;
                    SecondLongestEdgeIndex = secondLongestEdgeIndex;
                }
            }

            /// <summary>
            /// Scans consecutive point pairs of each shape in canvas coordinates and records the
            /// two longest edges. The edge from the last point back to the first is not measured.
            /// Example: (0,0),(3,0),(3,4),(0,4) on a large canvas gives lengths 3, 4, 3, so
            /// LongestEdgeIndex 2 and SecondLongestEdgeIndex 1, since the last 3 does not beat the
            /// earlier 3.
            /// </summary>
            public EdgeIndexInfo[] GetLongestStraightEdgeOfShapes()
            {
                var shapes = new EdgeIndexInfo[this.ShapePoints.Count];

                var cWidth = CoordinateConvertor.CanvasSize.Width;
                var cHeight = CoordinateConvertor.CanvasSize.Height;

                for (var iShape = 0; iShape < this.ShapePoints.Count; iShape++)
                {
                    var shapePoints = this.ShapePoints[iShape].Points;
                    EdgeIndexInfo thisShape = default(EdgeIndexInfo);
                    // Shapes with two or fewer points get Empty; longer shapes whose every edge is
                    // skipped keep LongestEdgeIndex 0 and SecondLongestEdgeIndex -1.
                    if (shapePoints.Length > 2)
                    {
                        thisShape.SecondLongestEdgeIndex = -1;
                        var firstLongest = 0f;
                        var secondLongest = 0f;
                        var firstPoint = shapePoints[0];
                        for (var i = 1; i < shapePoints.Length; i++)
                        {
                            var point = shapePoints[i];
                            // An edge is skipped only when both endpoints lie off the canvas; an
                            // edge with one visible end is still measured.
                            if ((firstPoint.X < 0 || firstPoint.X > cWidth || firstPoint.Y < 0 || firstPoint.Y > cHeight)
                                && (point.X < 0 || point.X > cWidth || point.Y < 0 || point.Y > cHeight))
                            {
                                firstPoint = point;
                                continue;
                            }
                            var deltaX = firstPoint.X - point.X;
                            var deltaY = firstPoint.Y - point.Y;
                            var squaredLength = deltaX * deltaX + deltaY * deltaY;
                            var length = (float)Math.Sqrt(squaredLength);
                            // A new longest edge pushes the former longest into second place.
                            if (length > firstLongest)
                            {
                                thisShape.SecondLongestEdgeIndex = thisShape.LongestEdgeIndex;
                                secondLongest = firstLongest;

                                thisShape.LongestEdgeIndex = i;
                                firstLongest = length;
                            }
                            else if (length > secondLongest)
                            {
                                thisShape.SecondLongestEdgeIndex = i;
                                secondLongest = length;
                            }
                            firstPoint = point;
                        }
                        shapes[iShape] = thisShape;
                    }
                    else
                    {
                        // Both indices -1.
                        shapes[iShape] = EdgeIndexInfo.Empty;
                    }
                }
                return shapes;
            }
        }

        /// <summary>
        /// Loads a tile with the renderer's current Filter.
        /// </summary>
        public void LoadVectorTile([NotNull] VectorNode node)
        {
            LoadVectorTile(node, Filter);
        }

        public void LoadVectorTile([NotNull] VectorNode node, VectorFilters<T> filter)
        {
            // The tile takes the node's extent and the zoom level at the time of loading.
            var tile = new CachedTile<T>(_entityStyleMappings, node.Extent, ZoomLevel);

            try
            {
                // Locking the loader object serializes loads through it, so concurrent query and
                // background loads do not run inside it at the same time.
                lock (_tileLoader)
                {
                    _tileLoader.LoadDataDontCache(tile, node, node.Extent, filter);
                }

                // The fresh tile replaces any cached tile with the same id, so an invalidated tile
                // is swapped out whole.
                _cache.AddOrUpdate(node.TileId, tile, (k, v) => v = tile);
            }
            catch (Exception exc)
            {
                // A failed load is logged and the exception is not rethrown; the cache entry is
                // left as it was.
                Logging.Instance.LogError("VectorRenderer.LoadVectorTile() failed to load tile", exc);
            }
        }

        public int LoadPriority { get; private set; }

        public bool ShouldRender => _service.ShouldRender;

        public VectorService<T> Service => _service;

        #region cache maintenance

        /// <summary>
        /// Returns the nodes the background loader should fetch for the current view: none when the
        /// service hides this type on the map, otherwise uncached nodes first and invalidated
        /// cached nodes last. Valid cached nodes are left out. It also drops cached tiles outside
        /// the view.
        /// </summary>
        [NotNull]
        public List<VectorNode> GetRequiredNodes()
        {
            if (!_service.Filters.ShowOnMap)
            {
                Console.WriteLine("{0} vector type is disabled", typeof(T).Name);
                return new List<VectorNode>();
            }

            var requiredNodes = new List<VectorNode>();

            var region = SmcViewRegion;

            // Remove invalidated tiles from the cache.
            IList<uint> keys = new List<uint>(_cache.Keys);
            // Keys are copied first so tiles can be removed during the scan.
            for (var i = 0; i < keys.Count; i++)
            {
                var tile = _cache[keys[i]];
                // A tile is kept if it overlaps the view or lies inside it. Example: a tile at X
                // 0..10 with the view at X 20..40 is removed.
                if (!tile.Extent.IntersectsWith(region) && !region.Contains(tile.Extent))
                {
                    _cache.TryRemove(keys[i], out tile);
                }
            }
            var required = new List<VectorNode>();
            _tileLoader.GetNodes(required, SmcViewRegion);

            // Example: required nodes A (missing), B (invalidated), C (missing) give the list C,
            // A, B, because each missing node is inserted at index 0 and reverses their order.
            for (var i = 0; i < required.Count; i++)
            {
                var vectorNode = required[i];

                if (_cache.ContainsKey(vectorNode.TileId))
                {
                    if (_cache[vectorNode.TileId].Invalidated)
                    {
                        // Re-add this node to the end of the list
                        requiredNodes.Add(vectorNode);
                    }
                }
                else
                {
                    // Add this node to the front of the list
                    requiredNodes.Insert(0, vectorNode);
                }
            }

            return requiredNodes;
        }

        /// <summary>
        /// Flags every cached tile as invalidated without removing it, so it can still be drawn
        /// until reloaded, then wakes the load thread so GetRequiredNodes can report the tiles.
        /// </summary>
        public void InvalidateCache()
        {
            foreach (var pair in _cache)
            {
                pair.Value.Invalidated = true;
            }

            VectorManager.Instance.ResumeLoadThread();
        }

        /// <summary>
        /// Drops all tiles; later queries reload tiles on demand, and GetRequiredNodes reports the
        /// view's nodes as missing.
        /// </summary>
        public void ClearCache()
        {
            _cache.Clear();
        }

        #endregion

        public void PopulateContextMenu(IMenuContext menuContext)
        {
            _service.PopulateContextMenu(menuContext);
        }

        public void PopulateFiltersMenu(IMenuContext menuContext)
        {
            _service.PopulateFiltersMenu(menuContext);
        }

		public List<object> PopulateDeviceContextMenu(Location location)
		{
			return _service.PopulateDeviceContextMenu(location);
		}

        #region helpers

        /// <summary>
        /// Projection units per canvas pixel, taken as view width over canvas width, mapped to a
        /// zoom level by SphericalMercator.
        /// </summary>
        private int GetIpRating()
        {
            return SphericalMercator.GetZoom(_smcViewRegion.Width / _clipRegion.Width);
        }

        /// <summary>
        /// Paints one style's shapes from one tile. Painters are tried in list order and a shape
        /// stops at the first painter whose Paint returns true, so list order decides which painter
        /// wins.
        /// </summary>
        private void RenderShapes(
            [NotNull] Graphics graphics,
            [NotNull] VectorStyle style,
            [NotNull] CachedTile<T> tile,
            [NotNull] ICoordinateConverter coordinateConverter,
            bool ignoreFill = false)
        {
            
            // Tiles outside the view are skipped before any painter or shape work.
            if (!tile.Extent.IntersectsWith(SmcViewRegion))
            {
                return;
            }
            // Custom painters are added first when fill is ignored, so they take precedence over
            // the style's own painters.
            var painters = new List<IPainter>(16);

            // If CustomRenderSource provider exists, invoke it before painting with any entity specific painters
            if (CustomRenderSource != null & ignoreFill)
            {
                painters.AddRange(CustomRenderSource.GetEntityPainters(ZoomLevel, coordinateConverter));
            }
            
            // If rendering over NotamDefinition entity, we don't want to render the solid fill
            foreach (var painter in style.GetPainters())
            {
                // With ignoreFill, only painters of exactly type SolidFillPainter are dropped;
                // every other painter is kept.
                if(!ignoreFill || painter.GetType() != typeof(SolidFillPainter))
                    painters.Add(painter);
            }
            
            if (painters.Count == 0)
            {
                return;
            }

            // Only shapes registered for this style id are drawn, which is why callers loop over
            // every style mapping.
            var shapes = tile.GetShapesForStyle(style.StyleId);

            // only get canvas region if we have decided to draw
            RectangleF? proj = null;
            RectangleF? canv = null;

            for (var i = 0; i < shapes.Count; i++)
            {
                var shape = shapes[i];
                if (shape == null)
                {
                    continue;
                }
                if (!shape.CachedEntity.WrappedEntity.ShapeExtent.IntersectsWith(SmcViewRegion))
                {
                    continue;
                }
                // Projected and canvas tile regions are computed once per call, and only if some
                // shape is visible.
                proj = proj ?? tile.GetProjectedTileRegion(coordinateConverter);
                canv = canv ?? tile.GetCanvasTileRegion(coordinateConverter, proj.Value);

                var points = shape.GetDrawPoints(canv.Value, coordinateConverter, ZoomLevel, proj.Value);
                var painted = false;
                // The loop ends after the first painter that reports success.
                for (var j = 0; j < painters.Count && !painted; j++)
                {
                    painted = painters[j].Paint(graphics, shape.CachedEntity.WrappedEntity, points, coordinateConverter, 0f);
                }
            }
        }

        /// <summary>
        /// Default custom source; it returns an empty painter array, so it adds nothing to
        /// RenderShapes.
        /// </summary>
        internal class BlankPainterSource : IRenderContextProvider
        {
            [NotNull]
            public IPainter[] GetEntityPainters(int zoomLevel, ICoordinateConverter converter)
            {
                return new IPainter[]{};
            }
        }
        #endregion
    }
}
