using System;
using System.Collections.Generic;
using System.IO;
using Garvelin.Components;
using Garvelin.Components.Common;
using Garvelin.IO;
using Garvelin.IO.Archive;
using Garvelin.Vector.Domain;

namespace Garvelin.Vector.Compilation {

    /// <summary>
    /// Build a vector MemoryStream to enable serving of vector data from memory, instead of disk.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class VectorMemoryArchiveBuilder<T> : IDisposable where T : IVectorDefinition {

        private readonly VectorEntityReader<T> _ioProvider;

        private readonly MemoryMappedList<VectorPoint> _pointDump;

        private readonly MemoryMappedVectorList<T> _shapeDump;

        private readonly MemoryStream _outputStream;

        /// <summary>
        /// Shapes are spatially indexed as they are added, and the index later decides the order
        /// shapes are written to the shape stream.
        /// </summary>
        private readonly MemoryRTreeNodeCreator _indexer = new MemoryZOrderCurveIndexer();
        private readonly GarvelinMemoryStream _indexOutputStream = new GarvelinMemoryStream();
        private readonly GarvelinMemoryStream _shapeOutputStream = new GarvelinMemoryStream();
        private readonly GarvelinMemoryStream _pointsOutputStream = new GarvelinMemoryStream();
        private readonly GarvelinMemoryStream _searchOutputStream = new GarvelinMemoryStream();

        /// <summary>
        /// Construcor
        /// </summary>
        /// <param name="ioProvider">Data Provider</param>
        /// <param name="outputStream">Output Memory Stream</param>
        public VectorMemoryArchiveBuilder(VectorEntityReader<T> ioProvider, MemoryStream outputStream) {
            _ioProvider = ioProvider;
            _outputStream = outputStream;

            // Final points are not written here; the dump only stages points in insertion order
            // until ReOrderPoints copies them out in shape order.
            _pointDump = new MemoryMappedList<VectorPoint>(new GarvelinMemoryStream());
            _shapeDump = new MemoryMappedVectorList<T>(ioProvider);
        }

        /// <summary>
        /// Adds a single shape to be compiled into the output archive
        /// </summary>
        /// <param name="entity">The entity to add</param>
        /// <param name="points">The points of the shape in Latitude/Longitude format</param>
        /// <remarks>Double precision of a
        ///     <see cref="PrecisionPoint"/> is sufficient that the double precision extent projections can be compiled into
        ///     public final archive (in contrast to <see cref="RTreeNodeCreator{T}.AddShape"/> which are only used to create temporary archives during compilation).
        /// </remarks>
        public void AddShape(T entity, IList<Location> points) {
            // Passes true, so shapes added through this overload keep every projected point and
            // are never simplified, unlike the file builder's equivalent overload.
            AddShape(entity, points, true);
        }

        /// <summary>
        /// Adds a single shape to be compiled into the output archive
        /// </summary>
        /// <param name="shape">The shape to add</param>
        /// <param name="points">The points of the shape in Latitude/Longitude format</param>
        /// <param name="suppressInterpolation">should point interpolation be suppressed for this shape.</param>
        /// <remarks>Double precision of a
        ///     <see cref="PrecisionPoint"/> is sufficient that the double precision extent projections can be compiled into
        ///     public final archive (in contrast to <see cref="RTreeNodeCreator{T}.AddShape"/> which are only used to create temporary archives during compilation).
        /// </remarks>
        public void AddShape(T shape, [NotNull] IList<Location> points, bool suppressInterpolation) {
            // Each location is projected to spherical mercator before storage, so the archive
            // never holds latitude and longitude.
            VectorPoint[] vectorPoints = new VectorPoint[points.Count];
            for (int i = 0; i < points.Count; i++) {
                PrecisionPoint spherical = SphericalMercator.LatLonToProjection(points[i].Latitude, points[i].Longitude, true);
                vectorPoints[i] = new VectorPoint(spherical.X, spherical.Y);
            }

            int vectorPointsCount = vectorPoints.Length;

            if (!suppressInterpolation) {
                // Simplification compacts the kept points to the front of the array and returns
                // their count; the tail beyond that count is trimmed away.
                vectorPointsCount = DouglasPuecker.ReducePoints(vectorPoints);
                Array.Resize(ref vectorPoints, vectorPointsCount);
            }
            // Point offsets, shape indices and the indexer must advance together, so concurrent
            // callers are serialised on this instance.
            lock (this) {
                int pointsStart = _pointDump.Count;
                // The shape records where its points begin in the staging dump; ReOrderPoints
                // later rewrites this to the final position.
                shape.PointsIndex = new ResourceIndex(pointsStart, vectorPoints.Length);

                // This index is read before the shape is added, so it equals the shape's position
                // in _shapeDump and is what the indexer uses to look the shape up again.
                uint shapeIndex = (uint)_shapeDump.Count;

                for (int i = 0; i < vectorPoints.Length; i++) {
                    _pointDump.Add(vectorPoints[i]);
                }

                EntityCompilationData compData = new VectorWrapper<T>(shapeIndex, shape, vectorPoints).GetCompilationData();
                _indexer.AddShape(compData);

                // The extent is stored on the shape before it is added, so the serialised record
                // carries it.
                shape.ShapeExtent = compData.Extent;

                _shapeDump.Add(shape);
            }
        }

        /// <summary>
        /// Finalises the compilation process and writes the contents to the Archive
        /// </summary>
        public void Dispose() {
            // Order matters: the spatial index writes the shapes in their final order, points are
            // then copied in that order, and the search index uses the final shape positions.
            CreateSpatialIndex();
            ReOrderPoints();
            CreateTexturalIndex();

            //build archive
            IndexedMemoryArchiveBuilder builder = new IndexedMemoryArchiveBuilder(_outputStream);
            // Streams are added in a fixed order of shape, points, index and search, which readers
            // of the archive depend on.
            builder.AddStream(_shapeOutputStream);
            builder.AddStream(_pointsOutputStream);
            builder.AddStream(_indexOutputStream);
            builder.AddStream(_searchOutputStream);

            //reset streams
            _shapeOutputStream.Position = 0;
            _pointsOutputStream.Position = 0;
            _indexOutputStream.Position = 0;
            _searchOutputStream.Position = 0;

            _shapeDump.Dispose();
            _pointDump.Dispose();
            builder.Dispose();
        }

        /// <summary>
        /// Index text strings on the shapes
        /// </summary>
        /// <exception cref="InvalidOperationException">When the output archive has been closed (after Dispose )</exception>
        private void CreateTexturalIndex() {

            MemoryMappedVectorList<T> orderedShapes = new MemoryMappedVectorList<T>(_ioProvider, _shapeOutputStream);

            MemoryMappedList<SearchIndex> searchTerms = new MemoryMappedList<SearchIndex>(_searchOutputStream);

            for (int i = 0; i < orderedShapes.Count; i++) {
                string text = orderedShapes[i].GetSearchTerms();
                if (!string.IsNullOrEmpty(text)) {
                    string normalized = SearchIndex.NormalizeSearchString(text);

                    string[] searchTokens = normalized.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

                    foreach (string token in searchTokens) {
                        searchTerms.Add(new SearchIndex((uint)i, token));
                    }

                    // The whole normalised string is indexed after its single tokens, so
                    // full-phrase lookups also match.
                    searchTerms.Add(new SearchIndex((uint)i, normalized));
                }
            }

            // Sorting compares the string form of IndexValue, so ordering is textual rather than
            // numeric.
            searchTerms.Sort((one, two) => one.IndexValue.ToString().CompareTo(two.IndexValue.ToString()));
        }

        private void CreateSpatialIndex() {
            _indexer.CreateNodeTree(_indexOutputStream, _shapeDump, _shapeOutputStream, _ioProvider);
        }

        private void ReOrderPoints() {
            MemoryMappedVectorList<T> orderedShapes = new MemoryMappedVectorList<T>(_ioProvider, _shapeOutputStream);

            MemoryMappedList<VectorPoint> pointDump = new MemoryMappedList<VectorPoint>(_pointsOutputStream);

            // Points are copied shape by shape in output order, so each shape's points end up
            // contiguous and in the same sequence as the shapes.
            for (int i = 0; i < orderedShapes.Count; i++) {
                T shape = orderedShapes[i];
                int insertIndex = pointDump.Count;

                for (int j = shape.PointsIndex.Start; j < shape.PointsIndex.End; j++) {
                    pointDump.Add(_pointDump[j]);
                }
                // Only the start moves; the point count of the shape is kept.
                shape.PointsIndex = new ResourceIndex(insertIndex, shape.PointsIndex.Length);

                orderedShapes[i] = shape;
            }
        }
    }
}
