/*
 * Opens an indexed archive of vector shapes for entity type T, together with an XML style theme,
 * and serves shapes by id, by spatial index node and by search term. Initialise checks whether
 * content stream 0 is a header; if so the streams run header, shapes, points, index and search,
 * otherwise they run shapes, points, index and search. Shapes are grouped SHAPES_PER_NODE to an
 * index node, so a lookup finds the node for id / 64, seeks to its first shape and skips forward
 * with the entity reader. Points live in a separate stream and are widened to double precision
 * when stored as single. Stream access is serialised through a static lock shared by all readers
 * of the same T, while style lookups lock their own cache.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using PRITEDEX.Freedom.Domain;
using PRITEDEX.Freedom.Drawing;
using PRITEDEX.Freedom.Settings;
using Garvelin.Components.Common;
using Garvelin.Components.Common.Extensions;
using Garvelin.IO;
using Garvelin.IO.Archive;
using Garvelin.IO.Serialisation;
using Garvelin.Vector.Domain;
using Garvelin.Vector.Drawing;
using Garvelin.Vector.Structure;

namespace Garvelin.Vector.Internal
{
   public class VectorArchiveReader<T> : IDisposable where T : IVectorDefinition
   {
      /// <summary>
      /// Always reports false, so the one-argument constructor opens the archive from disk rather
      /// than loading it into memory.
      /// </summary>
      private static bool ShouldReadInMemory(Type type)
      {
         return false;
      }

      /// <summary>
      /// Constructor for a specific Entity; the file name is editioned by the entity type name.
      /// </summary>
      public VectorArchiveReader(VectorEntityReader<T> entityReader):this(entityReader, ShouldReadInMemory(typeof(T)))
      {
      }

      /// <summary>
      /// Uses the default archive and style locations, both derived from the name of T.
      /// </summary>
      public VectorArchiveReader(VectorEntityReader<T> entityReader, bool inMemory):this(entityReader, GetVectorArchivePath(), GetVectorStylePath(), inMemory)
      {
      }

      public VectorArchiveReader(VectorEntityReader<T> entityReader, string archivePath, bool inMemory):this(entityReader, archivePath, GetVectorStylePath(), inMemory)
      {
      }

      /// <summary>
      /// Static in a generic class, so one lock exists per closed type T and is shared by every
      /// reader of that T.
      /// </summary>
      private static object s_lock = new object();

      /// <summary>
      /// Shape id 130 belongs to node 130 / 64 = 2, whose first shape id is 128, so it is reached
      /// by skipping 2 entities.
      /// </summary>
      private const int SHAPES_PER_NODE = 64;

      [NotNull]
      private IndexedArchiveReader _archiveReader;
      [NotNull]
      private VectorNode _indexArchiveRoot;
      private readonly VectorEntityReader<T> _entityReader;
      [NotNull]
      private ContentStream _pointsStream;
      [NotNull]
      private ContentStream _shapesStream;
      private ContentStream _indexStream;
      [NotNull]
      private Skin_Theme _vectorTheme;
      private bool _disposed;

      private const string VECTOR_EXTENSION = ".vector";
      private const string UPDATE_EXTENSION = ".update";
      private const string STYLE_EXTENSION = ".style.xml";

      private string _archivePath;
      private string _stylePath;
      private int _shapesCount;

      /// <summary>
      /// Set by Initialise to 4 for the header layout or 3 for the headerless one.
      /// </summary>
      private int _searchContentStreamIndex;

      public int ArchiveSize => _shapesCount;

      /// <summary>
      /// Keyed by zoom level in the upper 32 bits and style id in the lower 32, as built in
      /// GetSkin.
      /// </summary>
      private readonly Dictionary<ulong, VectorStyle> _styleCache = new Dictionary<ulong, VectorStyle>(128);

      private bool _doublePrecisionPoints;
      /// <summary>
      /// Bytes per stored point, used to turn point indexes into byte offsets in GetPointBytes.
      /// </summary>
      private int _vectorPointSizeBytes;

      /// <summary>
      /// The paths must be set before Initialise, because it checks that both files exist.
      /// </summary>
      public VectorArchiveReader(VectorEntityReader<T> entityReader, string archivePath, string stylePath, bool inMemory)
      {
         _entityReader = entityReader;
         SetArchivePath(archivePath);
         SetStylePath(stylePath);

         Initialise(inMemory);
      }

      /// <summary>
      /// Returns a path without the extension: the public data directory is used if the file with
      /// the given extension exists there, otherwise the internal directory. Archive and style are
      /// resolved independently, so they can come from different directories.
      /// </summary>
      private static string GetVectorFilePath(string extension)
      {
         string path = Path.Combine(SystemSettings.Current.VectorDataDirectory, typeof(T).Name);
         if (File.Exists(path + extension))
         {
            return path;
         }

         return Path.Combine(SystemSettings.Current.InternalVectorDataDirectory, typeof(T).Name);
      }

      private static string GetVectorArchivePath()
      {
         return GetVectorFilePath(VECTOR_EXTENSION);
      }

      private static string GetVectorStylePath()
      {
         return GetVectorFilePath(STYLE_EXTENSION);
      }

      /// <summary>
      /// Throws InvalidOperationException if either file is missing, before any stream is opened.
      /// </summary>
      private void Initialise(bool inMemory)
      {
         if (!File.Exists(_archivePath))
         {
            throw new InvalidOperationException("Vector archive file not found: '" + _archivePath + "'");
         }

         if (!File.Exists(_stylePath))
         {
            throw new InvalidOperationException("Vector style file not found: '" + _stylePath + "'");
         }

         if (inMemory)
         {
            _archiveReader = IndexedArchiveReader.OpenReadInMemory(_archivePath);
         }
         else
         {
            _archiveReader = IndexedArchiveReader.OpenRead(_archivePath, true);
         }

         bool hasHeaderStreams = false;
         var legacyShapeStream = _archiveReader.GetContentStream(0);
         // Stream 0 counts as a header only if its length equals VectorHeader.Size and its magic
         // is valid; any other stream 0 is read as the shapes stream.
         if (legacyShapeStream.Length == VectorHeader.Size)
         {
            var header = legacyShapeStream.GetStructure<VectorHeader>();
            if (header.IsMagicValid())
            {
               hasHeaderStreams = true;
               _doublePrecisionPoints = (header.TypeFlags & VectorTypeFlags.DoublePrecisionPoints) == VectorTypeFlags.DoublePrecisionPoints;
               _shapesStream = _archiveReader.GetContentStream(1);
               _shapesCount = (int)_shapesStream.Length;
               _pointsStream = _archiveReader.GetContentStream(2);
               _indexStream = _archiveReader.GetContentStream(3);
               _searchContentStreamIndex = 4;
            }
         }

         if (!hasHeaderStreams)
         {
            _doublePrecisionPoints = false;
            _shapesStream = legacyShapeStream;
            _shapesCount = (int)_shapesStream.Length;
            _pointsStream = _archiveReader.GetContentStream(1);
            _indexStream = _archiveReader.GetContentStream(2);
            _searchContentStreamIndex = 3;
         }

         // Must follow the layout choice, since the precision flag only comes from the header.
         _vectorPointSizeBytes = _doublePrecisionPoints ? VectorPoint.Size : VectorPointSingle.Size;

         // An archive built from no shapes has an empty index (the builder writes no root) and
         // no nodes.
         if (_indexStream.Length > 0)
            _indexArchiveRoot = VectorNode.FromStream(_indexStream);


         // The theme is sorted ascending by ZIndex, so GetSkin's first-match scan picks the
         // lowest-ZIndex style when several share a StyleId; Array.Sort is not stable, so order
         // among equal ZIndex values is not preserved.
         _vectorTheme = XmlSerialisationSupport.DeserialiseFromFile<Skin_Theme>(_stylePath);

         Array.Sort(_vectorTheme.Style, (s1, s2) => s1.ZIndex.CompareTo(s2.ZIndex));
      }

      protected int ShapesCount => _shapesCount;

      private void SetStylePath(string stylePath)
      {
         // "Roads" becomes "Roads.style.xml"; a path already ending in the extension is kept as
         // is.
         _stylePath = stylePath + (stylePath.EndsWith(STYLE_EXTENSION) ? string.Empty : STYLE_EXTENSION);
      }

      private void SetArchivePath(string archivePath)
      {
         // Paths ending in either .vector or .update are kept; anything else gets .vector
         // appended.
         _archivePath = archivePath + (archivePath.EndsWith(VECTOR_EXTENSION) || archivePath.EndsWith(UPDATE_EXTENSION) ? string.Empty : VECTOR_EXTENSION);
      }

      [NotNull]
      internal Skin_Theme Theme => _vectorTheme;

      public void Dispose()
      {
         DisposeObject(true);
         GC.SuppressFinalize(this);
      }

      /// <summary>
      /// Acquires the shape for the given id. NOTE: NOT thread-safe when called on multiple threads!!!
      /// </summary>
      public T GetShape(uint id)
      {
         // The index root must exist; for an archive with an empty index it is never assigned.
         uint nodeId = id / SHAPES_PER_NODE;

         var tile = _indexArchiveRoot.FindByTileId(nodeId);

         return GetShape(tile, id);
      }

      private T GetShape(VectorNode tile, uint shapeId)
      {
         lock (s_lock)
         {
            // The offset inside the node is the shape id minus the node's first id; the entity
            // reader walks the shapes stream from the node's first shape to reach it.
            uint tileFirstShapeId = tile.TileId * SHAPES_PER_NODE;

            _shapesStream.Seek(tile.FirstShapeFileIndex, SeekOrigin.Begin);
            _entityReader.SkipEntities(_shapesStream, (int)(shapeId - tileFirstShapeId));

            return _entityReader.ReadEntity(_shapesStream);
         }
      }

      /// <summary>
      /// Navigates exactly like GetShape, then writes the entity at that position in the shapes
      /// stream, all under the shared lock.
      /// </summary>
      public void EditShape(uint id, T entity)
      {
         lock (s_lock)
         {
            uint nodeId = id / SHAPES_PER_NODE;
            var tile = _indexArchiveRoot.FindByTileId(nodeId);

            uint tileFirstShapeId = tile.TileId * SHAPES_PER_NODE;

            _shapesStream.Seek(tile.FirstShapeFileIndex, SeekOrigin.Begin);
            _entityReader.SkipEntities(_shapesStream, (int)(id-tileFirstShapeId));
            _entityReader.WriteEntity(_shapesStream, entity);
         }
      }

      [NotNull]
      public VectorWrapper<T> GetWrappedShape(uint id)
      {
         // The shape and its points are read under two separate lock acquisitions.
         var shape = GetShape(id);

         return new VectorWrapper<T>(id, shape, GetShapePoints(shape));
      }

      [NotNull]
      internal VectorPoint[] GetShapePoints(T entity)
      {
         // PointsIndex gives the shape's start and count in the points stream; single-precision
         // points are converted one by one into a new array.
         lock (s_lock)
         {
            if (_doublePrecisionPoints)
            {
               return _pointsStream.GetStructureArray<VectorPoint>((uint)entity.PointsIndex.Start, entity.PointsIndex.Length);
            }

            var singlePoints = _pointsStream.GetStructureArray<VectorPointSingle>((uint)entity.PointsIndex.Start, entity.PointsIndex.Length);
            var points = new VectorPoint[singlePoints.Length];
            for (int i = 0; i < singlePoints.Length; i++)
            {
               points[i] = singlePoints[i].ToDoublePrecision();
            }

            return points;
         }
      }

      /// <summary>
      /// Does nothing when the archive has no index root, so an empty archive yields no nodes.
      /// </summary>
      public void GetNodes([NotNull] List<VectorNode> nodeListToPopulate, RectangleF region)
      {
         if (_indexArchiveRoot != null)
            _indexArchiveRoot.GetLeafNodes(nodeListToPopulate, region);
      }

      /// <summary>
      /// Always asks the entity reader for SHAPES_PER_NODE entities starting at the node's first
      /// shape.
      /// </summary>
      [NotNull]
      public T[] GetShapes(VectorNode node)
      {
         lock (s_lock)
         {
            _shapesStream.Seek(node.FirstShapeFileIndex, SeekOrigin.Begin);
            return _entityReader.ReadEntities(_shapesStream, SHAPES_PER_NODE);
         }
      }

      /// <summary>
      /// Sized to fit the buffer-filling GetShapes overload.
      /// </summary>
      public T[] AllocateShapeArray()
      {
         return new T[SHAPES_PER_NODE];
      }

      [NotNull]
      public void GetShapes(VectorNode node, T[] shapes)
      {
         lock (s_lock)
         {
            _shapesStream.Seek(node.FirstShapeFileIndex, SeekOrigin.Begin);
            _entityReader.ReadEntities(_shapesStream, SHAPES_PER_NODE, shapes);
         }
      }

      [NotNull]
      public List<VectorWrapper<T>> GetShapes([NotNull] string searchTerm, int maxResults)
      {
         // Matches when the normalised search terms of an entity contain the normalised query.
         return GetShapes(searchTerm, maxResults, (s1, s2) => s1.Contains(s2));
      }

      [NotNull]
      public List<VectorWrapper<T>> GetShapes([NotNull] string searchTerm, int maxResults, Garvelin.Components.Common.Function<string, string, bool> compares)
      {
         // Zero or negative maxResults falls back to 64.
         if (maxResults <= 0)
         {
            maxResults = SHAPES_PER_NODE;
         }

         string indexTerm = SearchIndex.NormalizeSearchString(searchTerm);

         var searchStream = _archiveReader.GetContentStream(_searchContentStreamIndex);

         var searchIndex = new SearchIndex(0, indexTerm);

         // The query is replaced by SearchIndex's stored form so the prefix test compares like
         // with like.
         indexTerm = searchIndex.IndexValue;

         int seekIndex = BinarySeek(indexTerm, searchStream);
         var results = new List<VectorWrapper<T>>(16);
         if (seekIndex == -1)
         {
            return results;
         }

         // The scan reads at most maxResults × 3 entries from the seek position: maxResults 10
         // reads up to 30 index entries.
         int totalCount = (int) (searchStream.Length / SearchIndex.Size);
         int searchLength = totalCount - seekIndex;

         //place upper cap on heavy results, only want the really relevant ones at the beginning of the search!
         if (searchLength > maxResults*3)
         {
            searchLength = maxResults*3;
         }

         var indexes = searchStream.GetStructureArray<SearchIndex>((uint) seekIndex, searchLength);

         searchTerm = SearchIndex.NormalizeSearchString(searchTerm);
         for (uint i = 0; i < indexes.Length && results.Count < maxResults; i++)
         {
            var valueIndex = indexes[i];
            string value = valueIndex.IndexValue;
            // Entries are sorted, so the first one not starting with the prefix ends the scan;
            // entries with an empty value do not stop it.
            if (value.StartsWith(indexTerm) == false && value != "")
            {
               break;
            }

            // Each candidate loads its shape and checks the full comparison; an entity reached
            // through several index entries is added only once.
            var entity = GetShape(valueIndex.EntityId);
            string shouldMatch = entity.GetSearchTerms();

            if (compares(SearchIndex.NormalizeSearchString(shouldMatch), searchTerm) && results.Find(wrapper=>wrapper.EntityId == valueIndex.EntityId) == null)
            {
               results.Add(new VectorWrapper<T>(valueIndex.EntityId, entity, GetShapePoints(entity)));
            }
         }

         return results;
      }

      /// <summary>
      /// Binary search for the first entry whose value is not less than the term, using
      /// culture-sensitive string.CompareTo, so the stored order must agree with that comparison.
      /// Terms "a", "c", "e" with "b": middle 1 gives "c", right = 1; middle 0 gives "a", left = 1;
      /// returns 1. A term above all values returns the last index. A stream of exactly one entry
      /// returns -1.
      /// </summary>
      private int BinarySeek(string searchTerm, ContentStream searchStream)
      {
         if (((int) (searchStream.Length / SearchIndex.Size) - 1) == 0)
         {
            return -1;
         }

         int left = 0;
         int right = (int)(searchStream.Length / SearchIndex.Size) - 1;

         while (left < right)
         {
            int middle = (left + right) / 2;
            var middleEntry = StreamHelper.ReadBytes(searchStream, (uint)(middle*SearchIndex.Size), SearchIndex.Size).BufferToStruct<SearchIndex>(0);

            string value = middleEntry.IndexValue.ToString();

            if (searchTerm.CompareTo(value) > 0)
            {
               left = middle + 1;
            }
            else if (searchTerm.CompareTo(value) <= 0)
            {
               right = middle;
            }
         }

         return left; //smallest above index !
      }

      /// <summary>
      /// With disposing false the archive reader is not released; the object is only marked
      /// disposed.
      /// </summary>
      ~VectorArchiveReader()
      {
         DisposeObject(false);
      }

      /// <summary>
      /// Repeated calls return early once _disposed is set.
      /// </summary>
      private void DisposeObject(bool disposing)
      {
         if (_disposed)
         {
            return;
         }

         if (disposing && _archiveReader != null)
         {
            _archiveReader.Dispose();
         }

         _disposed = true;
      }

      /// <summary>
      /// Closes the streams under the shared lock but leaves the reader undisposed.
      /// </summary>
      public void CloseStreams()
      {
         lock (s_lock)
         {
            _shapesStream.CloseStream();
            _pointsStream.CloseStream();
            _indexStream.CloseStream();
            _archiveReader.CloseStream();
         }
      }

      [CanBeNull]
      public VectorStyle GetSkin(int styleId, int zoomLevel)
      {
         // Zoom 3 and style 7 give key 0x0000000300000007; negative values enter as their uint bit
         // patterns.
         ulong finalId = ((ulong) ((uint) zoomLevel) << 32) | (uint) (styleId);
         
         lock (_styleCache)
         {
            if (_styleCache.ContainsKey(finalId))
            {
               return _styleCache[finalId];
            }

            Skin_ThemeStyle match = null;
            for (int i = 0; i < _vectorTheme.Style.Length && match == null; i++)
            {
               var style = _vectorTheme.Style[i];
               if (style == null || style.StyleId != styleId)
               {
                  continue;
               }

               match = style;
            }

            // A style id absent from the theme gets a default style carrying only that id, and
            // this is cached like a real match.
            var styleToUse = match ?? new Skin_ThemeStyle
            {
               StyleId = styleId
            };

            var vectorStyle = new VectorStyle(styleToUse, zoomLevel);
            _styleCache.Add(finalId, vectorStyle);

            return vectorStyle;
         }
      }

      /// <summary>
      /// Start and Length count points, not bytes: Length 10 needs 10 × point size bytes. The
      /// buffer is grown when too small and never shrunk, so callers can reuse it across calls.
      /// </summary>
      internal void GetPointBytes(ResourceIndex resourceIndex, ref byte[] buffer)
      {
         lock (s_lock)
         {
            int length = resourceIndex.Length*_vectorPointSizeBytes;
            if (buffer.Length < length)
            {
               Array.Resize(ref buffer, length);
            }

            StreamHelper.ReadBytes(_pointsStream, (uint)(resourceIndex.Start * _vectorPointSizeBytes), length, buffer);
         }
      }

      /// <summary>
      /// pointStartIndex counts points within a buffer filled by GetPointBytes; single-precision
      /// points are read one by one with Marshal.PtrToStructure and widened.
      /// </summary>
      [NotNull]
      internal unsafe VectorPoint[] GetPointsFromBuffer([NotNull]byte[] pointBytes, int pointStartIndex, int length)
      {
         if (_doublePrecisionPoints)
         {
            return pointBytes.BufferToStructArray<VectorPoint>(pointStartIndex, length);
         }

         var points = new VectorPoint[length];
         int singlePointSize = ValueTypeHelper.GetSize<VectorPointSingle>();

         fixed (byte* ptr = pointBytes)
         {
            byte* currentPtr = ptr + (pointStartIndex * singlePointSize);
            byte* ptrEnd = currentPtr + (singlePointSize * length);
            int outIndex = 0;

            while (currentPtr < ptrEnd)
            {
               var singlePoint = (VectorPointSingle)System.Runtime.InteropServices.Marshal.PtrToStructure(
                  (IntPtr)currentPtr, typeof(VectorPointSingle));
               points[outIndex++] = singlePoint.ToDoublePrecision();
               currentPtr += singlePointSize;
            }
         }

         return points;
      }

      /// <summary>
      /// Passed straight through from the entity reader.
      /// </summary>
      public EnumWrapper GetStyleMappings()
      {
         return _entityReader.GetStyleMappings();
      }
   }
}
