/*
 * Builds, serializes and queries a spatial tree of tiles. A leaf covers up to SHAPES_PER_TILE
 * consecutive shapes and records their combined extent, point total and first shape index. An
 * inner node groups up to SUBNODE_COUNT children and takes the union of their extents.
 * WriteToStream emits each node's info struct depth-first, and FromStream rebuilds the tree in
 * that same order, turning zero-point leaves into null slots. GetLeafNodes collects the leaves
 * that intersect a region, and FindByTileId looks through the children before checking the node
 * itself.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.IO;
using Garvelin.Components.Common;
using PRITEDEX.Freedom.Drawing;
using Garvelin.IO;

namespace Garvelin.Vector.Structure
{
	public class VectorNode
	{
		/// <summary>
		/// Sequential layout matters because this struct is written and read as raw bytes, so its
		/// field order is also its order in the stream.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		private struct VectorNodeInfo
		{
			public readonly RectangleF Extent;
			public readonly bool IsLeafNode;
			public readonly uint TileId;
			public readonly uint PointsOnTile;
			public readonly uint FirstShapeFileIndex;

			public VectorNodeInfo(RectangleF extent, bool isLeafNode, uint tileId, uint pointsOnTile, uint shapeStartIndex)
			{
				Extent = extent;
				IsLeafNode = isLeafNode;
				TileId = tileId;
				PointsOnTile = pointsOnTile;
				FirstShapeFileIndex = shapeStartIndex;
			}
		};

		public const int SUBNODE_COUNT = 4;

		[NotNull]
		private readonly VectorNode[] _subNodes;

		private VectorNodeInfo _info;

		public const int SHAPES_PER_TILE = 64;

		public uint PointsOnTile
		{
			get { return _info.PointsOnTile; }
		}

		private VectorNode(VectorNodeInfo info)
		{
			_info = info;
			_subNodes = new VectorNode[0];
		}

		public VectorNode([NotNull]IList<VectorNode> subNodes):this(subNodes, 0)
		{
 
		}

		private VectorNode(VectorNodeInfo info, [NotNull]VectorNode[] subNodes)
		{
			_info = info;
			_subNodes = subNodes;
		}

		public VectorNode([NotNull]IList<VectorNode> subNodes, int startIndex)
		{
			int i = 0;
			// Always SUBNODE_COUNT slots; when fewer than four nodes remain after startIndex, the
			// trailing slots stay null and WriteToStream fills them with placeholder records.
			_subNodes = new VectorNode[SUBNODE_COUNT];
			RectangleF extent = subNodes[startIndex].Extent;
			// Starts with every bit set and is ANDed with each child's TileId, so only bits shared
			// by all children survive; for children 4, 5, 6 and 7 the result is 4.
			uint tileId = uint.MaxValue;

			

			for (int j = startIndex; j < startIndex + SUBNODE_COUNT && j < subNodes.Count; j++)
			{
				_subNodes[i++] = subNodes[j];
				extent.ExpandTo(subNodes[j].Extent);
				tileId &= subNodes[j].TileId;
			}

			_info = new VectorNodeInfo(extent, false, tileId, 0, 0);
		}

		public VectorNode([NotNull]IList<EntityCompilationData> shapeExtents, int startIndex, uint shapeStartIndex)
		{
			// this should be the tile index of this particular tile.
			uint startTile = (uint)(startIndex / SHAPES_PER_TILE);

			
			
			_subNodes = new VectorNode[0];
			RectangleF extent = shapeExtents[startIndex].Extent;
			uint pointsOnTile = 0;

			
			
			// Stops at SHAPES_PER_TILE shapes or at the end of the list, whichever comes first, so
			// the last tile may hold fewer shapes.
			for (int j = startIndex; j < startIndex + SHAPES_PER_TILE && j < shapeExtents.Count; j++)
			{
				extent.ExpandTo(shapeExtents[j].Extent);
				pointsOnTile += shapeExtents[j].PointCount;
			}

			_info = new VectorNodeInfo(extent, true, startTile, pointsOnTile, shapeStartIndex);
		}

		public VectorNode(RectangleF areaOfTile, uint tileId, uint pointsOnTile, uint shapeStartIndex) :
			this(new VectorNodeInfo(areaOfTile, true, tileId, pointsOnTile, shapeStartIndex))
		{

		}

		public uint TileId { get { return _info.TileId; } }

		public RectangleF Extent
		{
			get { return _info.Extent; }
		}

		[NotNull]
		public VectorNode[] SubNodes
		{
			get { return _subNodes; }
		}

		/// <summary>
		/// Returns the first shape file index that is contained in this node
		/// </summary>
		public uint FirstShapeFileIndex
		{
			get { return _info.FirstShapeFileIndex; }
		}

		public void WriteToStream([NotNull]Stream stream)
		{
			stream.WriteBytes(_info.StructToBuffer());

			for (int i = 0; i < _subNodes.Length; i++)
			{
				// A null child is written as a leaf with zero points, which FromStream reads back
				// as null, so each inner node always has exactly four child records.
				if (_subNodes[i] != null)
					_subNodes[i].WriteToStream(stream);
				else
					stream.WriteBytes(new VectorNodeInfo(RectangleF.Empty, true, uint.MaxValue, 0, 0).StructToBuffer());
			}
		}

		[NotNull]
		static public VectorNode FromStream([NotNull]Stream stream)
		{
			VectorNodeInfo info = stream.ReadStructFromStream<VectorNodeInfo>();

			if (info.IsLeafNode)
			{
				// Zero-point leaves, including the placeholders for null children, come back as
				// null and are skipped by GetLeafNodes and FindByTileId.
				if (info.PointsOnTile == 0)
					return null;

				return new VectorNode(info);
			}
			else
			{
				VectorNode[] subNodes = new VectorNode[SUBNODE_COUNT];
				for (int i = 0; i < SUBNODE_COUNT; i++)
				{
					subNodes[i] = FromStream(stream);
				}

				return new VectorNode(info, subNodes);
			}
		}

		public void GetLeafNodes([NotNull]List<VectorNode> nodeList, RectangleF region)
		{
			// if we don't intersect at all, don't add any children
			if (!region.IntersectsWith(_info.Extent))
				return;

			// if this is a leaf node, add it.
			if (_subNodes.Length == 0)
			{
				nodeList.Add(this);
			}
			else
			{
				// Null slots are skipped, so every non-null child is visited.
				for (int i = 0; i < _subNodes.Length; i++)
					if (_subNodes[i] != null)
						_subNodes[i].GetLeafNodes(nodeList, region);
			}
		}

		public VectorNode FindByTileId(uint tileId)
		{
			VectorNode retVal = null;

			// Children are searched first, so a matching leaf is returned even when this inner
			// node's ANDed TileId equals the same value, for example 4 for children 4 to 7.
			for (int i = 0; i < _subNodes.Length && retVal == null; i++)
				if (_subNodes[i] != null)
					retVal = _subNodes[i].FindByTileId(tileId);

			if (retVal == null && tileId == TileId)
				retVal = this;

			return retVal;
		}

		public override string ToString()
		{
			return string.Format("[VectorNode: PointsOnTile={0}, TileId={1}, Extent={2}, SubNodes={3}, FirstShapeFileIndex={4}]", PointsOnTile, TileId, Extent, SubNodes, FirstShapeFileIndex);
		}
	}
}
