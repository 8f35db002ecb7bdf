using System;
using System.Collections.Generic;
using System.IO;

using PRITEDEX.Freedom.Domain;
using Garvelin;
using Garvelin.Components;
using Garvelin.Components.Common;
using Garvelin.IO;
using Garvelin.IO.Archive;
using Garvelin.IO.Serialisation;
using Garvelin.Vector.Compilation;
using Garvelin.Vector.Domain;
using Garvelin.Vector.Structure;

namespace Garvelin.Vector.Compilation {

    /// <summary>
    /// Builds Vector Archives from vector data
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class VectorArchiveBuilder<T> : IDisposable where T : IVectorDefinition {
        private readonly string _outputDir;

        private readonly VectorEntityReader<T> _ioProvider;

        //archive data
        private readonly FileMappedList<VectorPoint> _pointDump;
        private readonly FileMappedVectorList<T> _shapeDump;

        /// <summary>
        /// The spatial index builder for double point shape compilation
        /// </summary>
        private readonly RTreeNodeCreator<T> _indexer = new RTreeNodeCreator<T>(RTreeNodeCreator<T>.RTTreeNodeCreatorType.ZOrderCurveIndexer);
        [NotNull]
        private readonly string _shapeOutputPath;
        [NotNull]
        private readonly string _indexOutputPath;
        [NotNull]
        private readonly string _pointsOutputPath;
        [NotNull]
        private readonly string _searchOutputPath;

        private readonly bool _useDoublePrecisionPoints;
        private readonly bool _classicVectorFormat;

        public VectorArchiveBuilder([NotNull]string outputDirectory, VectorEntityReader<T> ioProvider) : this(outputDirectory, ioProvider, false) {
        }

        public VectorArchiveBuilder([NotNull]string outputDirectory, VectorEntityReader<T> ioProvider, bool useDoublePrecisionPoints = false, bool classicVectorFormat = false) {
            // All intermediate and final files go into this directory, so it must already exist.
            if (!Directory.Exists(outputDirectory)) {
                throw new ArgumentException("Output directory must exist.", "outputDirectory");
            }
            // The classic format has no header to flag double precision points, so the two options
            // together are rejected.
            if (useDoublePrecisionPoints & classicVectorFormat) {
                throw new ArgumentException("Only single precision points are supported in the classic vector format");
            }

            _outputDir = outputDirectory;

            _ioProvider = ioProvider;

            _useDoublePrecisionPoints = useDoublePrecisionPoints;
            _classicVectorFormat = classicVectorFormat;

            _pointDump = new FileMappedList<VectorPoint>();

            _shapeDump = new FileMappedVectorList<T>(ioProvider);

            _shapeOutputPath = Path.Combine(_outputDir, typeof(T).Name + ".shape");
            _indexOutputPath = Path.Combine(_outputDir, typeof(T).Name + ".index");
            _pointsOutputPath = Path.Combine(_outputDir, typeof(T).Name + ".points");
            _searchOutputPath = Path.Combine(_outputDir, typeof(T).Name + ".search");

            //delete any existing archive!!
            FileHelper.DeleteFile(_shapeOutputPath);
            FileHelper.DeleteFile(_indexOutputPath);
            FileHelper.DeleteFile(_pointsOutputPath);
            FileHelper.DeleteFile(_searchOutputPath);
        }

        public string OutputPath {
            get { return GetOutputPath(_outputDir); }
        }

        public static string GetOutputPath(string outputDir) {
            return Path.Combine(outputDir, typeof(T).Name + ".vector");
        }

        /// <summary>
        /// Adds a single shape to be compiled into the output archive
        /// </summary>
        /// <param name="entity">The shape to add</param>
        /// <param name="points">The points of the shape in Latitude/Longitude format</param>
        /// <remarks>Double precision of a <see cref="PrecisionPoint"/> is sufficient that the
        ///     double precision extent projections can be compiled into public final archive (in contrast to RTreeNodeCreator.AddShape which are only used to create temporary archives during compilation).
        /// </remarks>
        public void AddShape(T entity, [NotNull]IList<Location> points) {
            // Passes false, so shapes added through this overload are simplified, unlike the
            // in-memory builder's equivalent overload.
            AddShape(entity, points, false);
        }

        /// <summary>
        /// Adds a single shape to be compiled into the output archive
        /// </summary>
        /// <param name="shape">The shape to add</param>
        /// <param name="smcPoints">The points of the shape in Spherical Mercator</param>
        /// <param name="suppressInterpolation">should point interpolation be suppressed for this shape.</param>
        /// <remarks>Double precision of a <see cref="PrecisionPoint"/> is sufficient that the
        ///     double precision extent projections can be compiled into public final archive (in contrast to RTreeNodeCreator.AddShape which are only used to create temporary archives during compilation).
        /// </remarks>
        public void AddShape(T shape, [NotNull]IList<PrecisionPoint> smcPoints, bool suppressInterpolation) {
            VectorPoint[] vectorPoints = new VectorPoint[smcPoints.Count];
            for (int i = 0; i < smcPoints.Count; i++) {
                PrecisionPoint projection = smcPoints[i];
                vectorPoints[i] = new VectorPoint(projection.X, projection.Y);
            }

            int vectorPointsCount = vectorPoints.Length;

            if (!suppressInterpolation) {
                vectorPointsCount = DouglasPuecker.ReducePoints(vectorPoints);

                Array.Resize(ref vectorPoints, vectorPointsCount);
            }

            // Point offsets, shape indices and the indexer must advance together, so concurrent
            // callers are serialised on this instance.
            lock (this) {
                int pointsStart = _pointDump.Count;

                shape.PointsIndex = new ResourceIndex(pointsStart, vectorPoints.Length);

                // This index is read before the shape is added, so it equals the shape's position
                // in _shapeDump and is used by the indexer to fetch the shape.
                uint shapeIndex = (uint)_shapeDump.Count;

                for (int i = 0; i < vectorPoints.Length; i++) {
                    _pointDump.Add(vectorPoints[i]);
                }

                EntityCompilationData compData = new VectorWrapper<T>(shapeIndex, shape, vectorPoints).GetCompilationData();

                _indexer.AddShape(compData);

                shape.ShapeExtent = compData.Extent;

                _shapeDump.Add(shape);
            }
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
        public void AddShape(T shape, [NotNull]IList<Location> points, bool suppressInterpolation) {
            List<PrecisionPoint> coordinates = new List<PrecisionPoint>(points.Count);

            for (int i = 0; i < points.Count; i++) {
                coordinates.Add(SphericalMercator.LatLonToProjection(points[i].Latitude, points[i].Longitude, true));
            }

            AddShape(shape, coordinates, suppressInterpolation);
        }

        /// <summary>
        /// Finalises the compilation process and writes the contents to the Archive
        /// </summary>
        public void Dispose() {
            // Order matters: the spatial index writes the .shape file in final order,
            // ReOrderPoints reads it back, and the search index uses the final positions.
            CreateSpatialIndex();
            ReOrderPoints();
            CreateTexturalIndex();

            //build archive

            string outputPath = OutputPath;
            bool success = false;

            int attempts = 0;

            do {
                try {
                    using(IndexedArchiveBuilder builder = IndexedArchiveBuilder.CreateArchive(outputPath)) {
                        if(!_classicVectorFormat) {
                            // The header records format version 2 and whether points are stored in
                            // double precision.
                            builder.AddStructure(new VectorHeader(2, _useDoublePrecisionPoints ? VectorTypeFlags.DoublePrecisionPoints : 0));
                        }

                        builder.AddFile(_shapeOutputPath);
                        builder.AddFile(_pointsOutputPath);
                        builder.AddFile(_indexOutputPath);
                        builder.AddFile(_searchOutputPath);
                    }
                    // Success is set only after every file is added and the archive is closed, so an
                    // exception while adding files still triggers a retry.
                    success = true;
                }
                catch(Exception ex) {
                    Console.WriteLine(ex);

                    attempts++;

                    if(!outputPath.EndsWith(".temp")) {
                        // After a failure, later attempts write to a .temp path instead of
                        // .vector; at most three attempts are made.
                        outputPath = outputPath.Replace(".vector", ".temp");
                    }
                }
            } while(!success && attempts < 3);


            _shapeDump.Dispose();
            _pointDump.Dispose();

            // The style sheet is created only when none exists, so an edited style sheet is never
            // overwritten.
            CreateBlankStyleSheet();

            if(!success) {
                throw new IOException("The vector archive could not be written: " + outputPath);
            }

            //clean up temp files
            File.Delete(_shapeOutputPath);
            File.Delete(_pointsOutputPath);
            File.Delete(_indexOutputPath);
            File.Delete(_searchOutputPath);
        }

        /// <summary>
        /// Index text strings on the shapes
        /// </summary>
        /// <exception cref="InvalidOperationException">When the output archive has been closed (after Dispose )</exception>
        private void CreateTexturalIndex() {
            using (FileMappedVectorList<T> orderedShapes = new FileMappedVectorList<T>(_ioProvider, _shapeOutputPath))
            using (FileMappedList<SearchIndex> searchTerms = new FileMappedList<SearchIndex>(_searchOutputPath)) {

                for (int i = 0; i < orderedShapes.Count; i++) {
                    string text = orderedShapes[i].GetSearchTerms();
                    if (!string.IsNullOrEmpty(text)) {
                        string normalized = SearchIndex.NormalizeSearchString(text);

                        string[] searchTokens = normalized.Split(new[]{' '}, StringSplitOptions.RemoveEmptyEntries);

                        foreach (string token in searchTokens) {
                            searchTerms.Add(new SearchIndex((uint)i, token));
                        }

                        searchTerms.Add(new SearchIndex((uint)i, normalized));
                    }
                }

                // Sorting compares the string form of IndexValue, so ordering is textual rather
                // than numeric.
                searchTerms.Sort((one, two) => one.IndexValue.ToString().CompareTo(two.IndexValue.ToString()));
            }
        }

        private void CreateBlankStyleSheet() {
            string outputFile = Path.Combine(_outputDir, typeof(T).Name + ".style.xml");
            if(!File.Exists(outputFile)) {
                EnumWrapper shapeMappings = _ioProvider.GetStyleMappings();
                Skin_Theme skinTheme = new Skin_Theme {
                    Style = new Skin_ThemeStyle[shapeMappings.Count]
                };

                for(int i = 0; i < shapeMappings.Count; i++) {

                    // Each style mapping gets a placeholder red ellipse style under the mapping's
                    // name and value.
                    skinTheme.Style[i] = new Skin_ThemeStyle {
                        Shape = new[] {new Skin_ThemeStyleShape {
                                           ShapeType = ShapeType.Ellipse,
                                           Skin_Pen = new Skin_Pen {
                                               Colour = "Red",
                                               Style = LineStyle.Solid,
                                               Width = 3
                                           },
                                           MinResolution = 5,
                                           Height = 20,
                                           Width = 20
                                       }},
                        StyleName = shapeMappings[i].Name,
                        StyleId = shapeMappings[i].Value
                    };
                }
                XmlSerialisationSupport.SerialiseToFile(skinTheme, outputFile);
            }
        }

        private void CreateSpatialIndex() {
            // File.Create truncates both files, and the index builder writes the shapes to the
            // .shape file in index order.
            using (FileStream indexOutputStream = File.Create(_indexOutputPath))
            using (FileStream shapesOutputStream = File.Create(_shapeOutputPath)) {
                _indexer.CreateNodeTree(indexOutputStream, _shapeDump, shapesOutputStream, _ioProvider);
            }
        }

        private void ReOrderPoints() {
            using (FileMappedVectorList<T> orderedShapes = new FileMappedVectorList<T>(_ioProvider, _shapeOutputPath)) {
                if(_useDoublePrecisionPoints) {
                    ReorderPointsDouble(orderedShapes);
                } else {
                    ReorderPointsSingle(orderedShapes);
                }
            }
        }

        private void ReorderPointsDouble(FileMappedVectorList<T> orderedShapes) {
            using(FileMappedList<VectorPoint> pointDump = new FileMappedList<VectorPoint>(_pointsOutputPath)) {
                for(int i = 0; i < orderedShapes.Count; i++) {
                    T shape = orderedShapes[i];
                    int insertIndex = pointDump.Count;

                    for(int j = shape.PointsIndex.Start; j < shape.PointsIndex.End; j++) {
                        pointDump.Add(_pointDump[j]);
                    }

                    shape.PointsIndex = new ResourceIndex(insertIndex, shape.PointsIndex.Length);

                    orderedShapes[i] = shape;
                }
            }
        }

        private void ReorderPointsSingle(FileMappedVectorList<T> orderedShapes) {
            using(FileMappedList<VectorPointSingle> pointDump = new FileMappedList<VectorPointSingle>(_pointsOutputPath)) {
                for(int i = 0; i < orderedShapes.Count; i++) {
                    T shape = orderedShapes[i];
                    int insertIndex = pointDump.Count;

                    for(int j = shape.PointsIndex.Start; j < shape.PointsIndex.End; j++) {
                        // The staged points are always double precision, and they are narrowed
                        // only when they are written out here.
                        pointDump.Add(_pointDump[j].ToSinglePrecision());
                    }

                    // Only the start moves; the point count of the shape is kept.
                    shape.PointsIndex = new ResourceIndex(insertIndex, shape.PointsIndex.Length);

                    orderedShapes[i] = shape;
                }
            }
        }
    }
}
