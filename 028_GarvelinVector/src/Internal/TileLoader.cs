using System;
using System.Collections.Generic;
using PRITEDEX.Freedom.Domain;
using PRITEDEX.Freedom.Drawing;
using Garvelin.Common;
using Garvelin.Components.Common;
using Garvelin.Components.Common.Extensions;
using Garvelin.Vector.Domain;
using Garvelin.Vector.Drawing;
using Garvelin.Vector.Structure;

namespace Garvelin.Vector.Internal
{
	/// <summary>
	/// Loads data from disk and internally caches it.
	/// Note: This class is locking, synchronized, and thread-safe using the lock keyword.
	/// </summary>
	/// <typeparam name="T"> </typeparam>
	public class TileLoader<T> : IDisposable where T : IVectorDefinition
	{
		/// <summary>
		/// Shared by the loading and search methods; GetNodes locks on the instance instead, so the
		/// two groups do not exclude each other.
		/// </summary>
		public object s_tileLock = new object();
		[NotNull]
		private readonly Lazy<VectorArchiveReader<T>> _dataSource;
		private bool _disposed;

		public TileLoader(VectorEntityReader<T> entityReader)
		{
			// The reader is created on first use, so even Dispose creates one if nothing was
			// loaded before.
			_dataSource = new Lazy<VectorArchiveReader<T>>(() => new VectorArchiveReader<T>(entityReader));
		}

		/// <summary>
		/// Compacts the memory used by the engine. 
		/// </summary>
		public void CloseStreams()
		{
			// close the data source, causing all internal streams to have been closed.
			_dataSource.Value.CloseStreams();
			// The value is created here if it does not exist yet. DisposeObject later disposes it
			// again, because this method does not set the disposed flag.
			_dataSource.Value.Dispose();
		}

		/// <summary>
		/// This method retrieves the data source, used currently as a storage container
		/// for adding labels to map layers that don't exist yet.
		/// </summary>
		public VectorArchiveReader<T> GetReader()
		{
			return _dataSource.Value;
		}

		/// <summary>
		/// Disposes the data source, if exists
		/// </summary>
		public void Dispose()
		{
			DisposeObject(true);
			GC.SuppressFinalize(this);
		}

		public void GetNodes(List<VectorNode> nodeListToPopulate, RectangleF extent)
		{
			// Cleared outside the lock, so the list must not be shared between threads.
			nodeListToPopulate.Clear();
			lock (this)
			{
				_dataSource.Value.GetNodes(nodeListToPopulate, extent);
			}
		}

		/// <summary>
		/// This method loads shapes directly from disk, without caching.
		/// </summary>
		public void LoadDataDontCache([NotNull]ICollection<VectorWrapper<T>> output, [NotNull]VectorNode node, RectangleF searchRegion, [CanBeNull]VectorFilters<T> filter)
		{
			lock (s_tileLock)
			{
				try
				{
					// Always 64 slots, matching SHAPES_PER_TILE. A tile with fewer shapes may
					// leave default entries, whose extents are still tested.
					T[] shapes = new T[VectorNode.SHAPES_PER_TILE];
					_dataSource.Value.GetShapes(node, shapes);
					byte[] allPoints = new byte[0];
					// A single read covers the whole tile, starting at the first shape's point
					// index and spanning PointsOnTile points. Each shape's points are then sliced
					// out by running offset.
					_dataSource.Value.GetPointBytes(new ResourceIndex(shapes[0].PointsIndex.Start, (int)node.PointsOnTile), ref allPoints);

					// each tile has 64 entities, parse each one individually, grabbing the points from allPoints with each shape.
					int startIndex = 0;
					for (int i = 0; i < shapes.Length; i++)
					{
						T shape = shapes[i];

						// The Contains check covers the case where IntersectsWith does not report
						// a shape lying entirely inside the region.
						if (shape.ShapeExtent.IntersectsWith(searchRegion) || searchRegion.Contains(shape.ShapeExtent))
							if (filter == null || filter.DoLoad(shape))
							{
								VectorWrapper<T> wrapper;
								if (GenerateVectorWrapper == null)
									wrapper = new VectorWrapper<T>((uint)(node.TileId * VectorNode.SHAPES_PER_TILE + i), shape, _dataSource.Value.GetPointsFromBuffer(allPoints, startIndex, shape.PointsIndex.Length));
								else
								{
									// The delegate receives the point loader lazily; a null result
									// falls back to the default wrapper, which loads the points
									// immediately.
									int shapeStart = startIndex;
									wrapper = GenerateVectorWrapper.Invoke((uint)(node.TileId * VectorNode.SHAPES_PER_TILE + i), shape, () => _dataSource.Value.GetPointsFromBuffer(allPoints, shapeStart, shape.PointsIndex.Length));
									if (wrapper == null)
										wrapper = new VectorWrapper<T>((uint)(node.TileId * VectorNode.SHAPES_PER_TILE + i), shape, _dataSource.Value.GetPointsFromBuffer(allPoints, startIndex, shape.PointsIndex.Length));
								}

								output.Add(wrapper);
							}

						// Advances for every shape, including ones that are skipped, so later
						// slices stay aligned with allPoints.
						startIndex += shapes[i].PointsIndex.Length;
					}
				}
				catch (Exception e)
				{
					// All failures are logged and swallowed, so output may hold only the shapes
					// added before the error.
					Logging.Instance.LogError("TileLoader<" + typeof(T).FullName + ">.LoadDataDontCache()" + e.Message, e);
				}
			}
		}

		public Func<uint, T, Func<VectorPoint[]>, VectorWrapper<T>> GenerateVectorWrapper;

		/// <summary>
		/// Finalizer: calls DisposeObject(false)
		/// </summary>
		~TileLoader()
		{
			// Does nothing useful from the finalizer because only the disposing path releases the
			// reader.
			DisposeObject(false);
		}

		/// <summary>
		/// Disposes the data source, if exists
		/// </summary>
		private void DisposeObject(bool disposing)
		{
			if (_disposed)
				return;

			if (disposing)
				_dataSource.Value.Dispose();

			_disposed = true;
		}

		/// <summary>
		/// Retrieves all shapes with the specified search criteria, using the specified matching comparer.
		/// </summary>
		/// <param name="search"> The string to search on supports * and % to denote a wildcard </param>
		/// <param name="maxResults"> The maximum number of results to be returned </param>
		/// <param name="comparer"> The custom comparer to use to determine if a shape is a match </param>
		/// <returns> The list of shapes that fit the query specified </returns>
		[NotNull]
		public List<VectorWrapper<T>> GetShapes([NotNull]string search, int maxResults, Garvelin.Components.Common.Function<string, string, bool> comparer)
		{
			lock (s_tileLock)
			{
				return _dataSource.Value.GetShapes(search, maxResults, comparer);
			}
		}

		/// <summary>
		/// Retrieves all shapes with the specified search criteria, using the default shape matching
		/// comparer. The default comparer performs a wildcard search and ignores whitespace.
		/// </summary>
		/// <param name="search"> The string to search on supports * and % to denote a wildcard </param>
		/// <param name="maxResults"> The maximum number of results to be returned </param>
		/// <returns> The list of shapes that fit the query specified </returns>
		[NotNull]
		public List<VectorWrapper<T>> GetShapes([NotNull]string search, int maxResults)
		{
			lock (s_tileLock)
			{
				return _dataSource.Value.GetShapes(search, maxResults);
			}
		}

		/// <summary>
		/// Retrieves the VectorStyle to be applied with the given zoom level and style mapping
		/// </summary>
		/// <param name="styleId">
		/// The corresponding id from the style mappings. 
		/// Styles mappings are available through <see cref="GetStyleMappings"/>
		/// return value of a style id.
		/// </param>
		/// <param name="zoomLevel"> The corresponding id from the style mappings </param>
		/// <returns></returns>
		[CanBeNull]
		public VectorStyle GetSkin(int styleId, int zoomLevel)
		{
			// Called without taking any lock.
			return _dataSource.Value.GetSkin(styleId, zoomLevel);
		}

		public VectorWrapper<T> GetShape(uint vectorId)
		{
			lock (s_tileLock)
			{
				T shape = _dataSource.Value.GetShape(vectorId);
				return new VectorWrapper<T>(vectorId, shape, _dataSource.Value.GetShapePoints(shape));
			}
		}

		/// <summary>
		/// Retrieves the style to RGB mappings, only if available
		/// </summary>
		/// <seealso cref="VectorArchiveReader{T}.GetStyleMappings"/>
		public EnumWrapper GetStyleMappings()
		{
			return _dataSource.Value.GetStyleMappings();
		}
	}
}
