/*
 * Carries one entity's id, bounding rectangle and point count. The id and extent are readonly
 * after construction, while Used starts false and PointCount can change.
 */
using System;
using PRITEDEX.Freedom.Drawing;

namespace Garvelin.Vector
{
	public struct EntityCompilationData
	{
		public readonly UInt32 EntityId;
		public readonly RectangleF Extent;
		public bool Used;
		public UInt32 PointCount;

		public EntityCompilationData(UInt32 entityId, RectangleF extent, UInt32 pointCount)
		{
			this.Used = false;

			this.EntityId = entityId;
			this.Extent = extent;
			this.PointCount = pointCount;
		}
	}
}
