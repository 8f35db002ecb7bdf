/*
 * Holds the vector shapes for one tile extent at one zoom level, grouped into one list per style
 * id. The constructor creates an empty list for every style in the supplied wrapper. Add wraps
 * each item in a CachedShape and files it under item.StyleId, and GetShapesForStyle hands back one
 * style's list. Enumeration flattens all the lists into a new list built at call time.
 * GetProjectedTileRegion maps the stored Spherical Mercator extent to projected coordinates, and
 * its result is meant to be passed to GetCanvasTileRegion to get canvas coordinates.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using Garvelin.Common;
using Garvelin.Components.Common;
using Garvelin.Vector.Domain;
using PRITEDEX.Freedom.Domain;
using PRITEDEX.Freedom.Drawing;
using RectangleF = PRITEDEX.Freedom.Drawing.RectangleF;

namespace Garvelin.Vector.Cache
{
    internal class CachedTile<T> : ICollection<VectorWrapper<T>> where T : IVectorDefinition
    {
        /// <summary>
        /// Keys are fixed by the constructor. A style id outside that set throws
        /// KeyNotFoundException: Add catches it, but GetShapesForStyle lets it propagate.
        /// </summary>
        private readonly Dictionary<int, List<CachedShape<T>>> _stylesCache = new Dictionary<int, List<CachedShape<T>>>(8);
        private readonly RectangleF _extent;
        private readonly int _zoomLevel;

        public CachedTile([NotNull] EnumWrapper styles, RectangleF extent, int zoomLevel)
        {
            _extent = extent;
            _zoomLevel = zoomLevel;

            for (int i = 0; i < styles.Count; i++)
            {
                // Dictionary.Add throws ArgumentException if the wrapper yields the same Value
                // twice, which aborts construction.
                _stylesCache.Add(styles[i].Value, new List<CachedShape<T>>(32));
            }
        }

        /// <summary>
        /// Callers set and read this flag; nothing in this class reads or changes it.
        /// </summary>
        public bool Invalidated { get; set; }

        public RectangleF Extent
        {
            get { return _extent; }
        }

        public int ZoomLevel
        {
            get { return _zoomLevel; }
        }

        public void Add([NotNull] VectorWrapper<T> item)
        {
            // An item whose StyleId was not registered is logged with the type name and style,
            // then dropped; the caller gets no exception.
            try
            {
                _stylesCache[item.StyleId].Add(new CachedShape<T>(item));
            }
            catch (Exception ex)
            {
                Logging.Instance.LogError(
                    String.Format("CachedTile<{0}>.Add() - style: {1}", typeof(T).Name, item.StyleId), ex);
            }
        }

        public IEnumerator<VectorWrapper<T>> GetEnumerator()
        {
            // The order is the dictionary's enumeration order across styles, then insertion order
            // within each style. Items added after this call are not seen by the returned
            // enumerator.
            List<VectorWrapper<T>> combinedList = new List<VectorWrapper<T>>();

            foreach (List<CachedShape<T>> values in _stylesCache.Values)
            {
                foreach (CachedShape<T> shape in values)
                {
                    combinedList.Add(shape.CachedEntity);
                }
            }

            return combinedList.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public void Clear()
        {
            throw new NotSupportedException();
        }

        public bool Contains(VectorWrapper<T> item)
        {
            throw new NotSupportedException();
        }

        public void CopyTo(VectorWrapper<T>[] array, int arrayIndex)
        {
            throw new NotSupportedException();
        }

        public bool Remove(VectorWrapper<T> item)
        {
            throw new NotSupportedException();
        }

        public int Count
        {
            get { throw new NotSupportedException(); }
        }

        public bool IsReadOnly
        {
            get { throw new NotSupportedException(); }
        }

        /// <summary>
        /// Width and height are end minus start, so their sign follows how the converter maps
        /// Right/Bottom relative to Left/Top; no normalising is done.
        /// </summary>
        public RectangleF GetProjectedTileRegion([NotNull] ICoordinateConverter coordinateConverter)
        {
            PrecisionPoint tileStart = coordinateConverter.ToProjectedCoordFromSphericalMercator(
                _extent.Left, _extent.Top);

            PrecisionPoint tileEnd = coordinateConverter.ToProjectedCoordFromSphericalMercator(
                _extent.Right, _extent.Bottom);

            // The converter's double coordinates are narrowed to float here.
            return new RectangleF((float)tileStart.X, (float)tileStart.Y, (float)(tileEnd.X - tileStart.X),
                                  (float)(tileEnd.Y - tileStart.Y));
        }

        /// <summary>
        /// projectedRegion is expected to be the output of GetProjectedTileRegion; size is again
        /// end minus start, now in canvas units.
        /// </summary>
        public RectangleF GetCanvasTileRegion([NotNull] ICoordinateConverter coordinateConverter, RectangleF projectedRegion)
        {
            PointF canvasTileStart =
                coordinateConverter.ToCanvasCoordinate(new PrecisionPoint(projectedRegion.X, projectedRegion.Y));
            PointF canvasTileEnd = coordinateConverter.ToCanvasCoordinate(
                new PrecisionPoint(projectedRegion.Right, projectedRegion.Bottom));

            return new RectangleF(canvasTileStart.X, canvasTileStart.Y, canvasTileEnd.X - canvasTileStart.X,
                                  canvasTileEnd.Y - canvasTileStart.Y);
        }

        [NotNull]
        public List<CachedShape<T>> GetShapesForStyle(int styleId)
        {
            // Returns the stored list itself, so a caller's changes alter the cache.
            return _stylesCache[styleId];
        }
    }
}
