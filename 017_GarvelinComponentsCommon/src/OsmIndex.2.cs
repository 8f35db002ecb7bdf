/*
 * Identifies a map tile by zoom level and X/Y column and row, as an immutable value with value
 * equality. ToIndex packs it into a long, with zoom in the top byte, X in bits 28–55 and Y in the
 * low 28 bits; FromIndex unpacks it. Zoom and move methods return new instances without range
 * checks. GetSanitized clamps X and Y into 0 to 2^zoom − 1.
 */
namespace Garvelin.Components.Common
{
	using System;

	public class OsmIndex
	{
		public readonly int ZoomLevel;
		public readonly int X;
		public readonly int Y;

		#region Constructors

		public override string ToString()
		{
			return String.Format("ZoomLevel: {0}, X: {1}, Y: {2}", ZoomLevel, X, Y);
		}

		public OsmIndex(int zoomLevel, int x, int y)
		{
			ZoomLevel = zoomLevel;
			X = x;
			Y = y;
		}

		public OsmIndex GetSanitized()
		{
			return new OsmIndex(ZoomLevel, SanitizeValue(ZoomLevel, X), SanitizeValue(ZoomLevel, Y));
		}

		private static int SanitizeValue(int zoomLevel, int value)
		{
			if (value < 0)
				value = 0;
			// At zoom 3 the valid range is 0 to 7: 9 becomes 7 and -2 becomes 0.
			if (value >= 1 << zoomLevel)
				value = (1 << zoomLevel) - 1;

			return value;
		}

		#endregion Constructors

		public long ToIndex()
		{
			// Y is cast through uint so a negative Y is not sign-extended into the upper fields.
			// Example: zoom 2, X 1, Y 3 gives (2<<56)|(1<<28)|3.
			return ((long)ZoomLevel) << 56 | ((long)X) << 28 | ((uint)Y);
		}

		public static OsmIndex FromIndex(long index)
		{
			int zoomLevel = (int)(index >> 56);
			// Masks 28 bits for each coordinate, matching the shifts used in ToIndex.
			int x = (int)((index >> 28) & 0x0FFFFFFF);
			int y = (int)((index) & 0x0FFFFFFF);
			return new OsmIndex(zoomLevel, x, y);
		}

		public OsmIndex ZoomOut()
		{
			// Integer division halves the coordinates. Example: (5, 7) at zoom 3 becomes (2, 3) at
			// zoom 2.
			return new OsmIndex(ZoomLevel - 1, X / 2, Y / 2);
		}

		public OsmIndex[] ZoomIn()
		{
			// Returns the four children of this tile at the next zoom, visiting the 2×2 block in
			// the order (2X,2Y), (2X,2Y+1), (2X+1,2Y+1), (2X+1,2Y).
			return new[]
				{
					new OsmIndex(ZoomLevel + 1, X * 2, Y * 2),
					new OsmIndex(ZoomLevel + 1, X * 2, Y * 2+1),
					new OsmIndex(ZoomLevel + 1, X * 2+1, Y * 2+1),
					new OsmIndex(ZoomLevel + 1, X * 2+1, Y * 2),
				};
		}

		public bool Equals(OsmIndex other)
		{
			if (ReferenceEquals(null, other))
				return false;
			if (ReferenceEquals(this, other))
				return true;
			return other.ZoomLevel == ZoomLevel && other.X == X && other.Y == Y;
		}

		public override bool Equals(object obj)
		{
			if (ReferenceEquals(null, obj))
				return false;
			if (ReferenceEquals(this, obj))
				return true;
			// Requires the exact type, so an instance of a derived class never equals an OsmIndex.
			if (obj.GetType() != typeof(OsmIndex))
				return false;
			return Equals((OsmIndex)obj);
		}

		public override int GetHashCode()
		{
			// unchecked lets the multiplications overflow and wrap instead of throwing.
			unchecked
			{
				int result = ZoomLevel;
				result = (result * 397) ^ X;
				result = (result * 397) ^ Y;
				return result;
			}
		}

		public static bool operator ==(OsmIndex left, OsmIndex right)
		{
			// The static object.Equals handles nulls on either side and otherwise calls the
			// override.
			return Equals(left, right);
		}

		public static bool operator !=(OsmIndex left, OsmIndex right)
		{
			return !Equals(left, right);
		}

		/// <summary>
		/// The Move methods can step outside 0 to 2^zoom − 1; GetSanitized brings a result back
		/// into range.
		/// </summary>
		public OsmIndex MoveLeft()
		{
			return new OsmIndex(ZoomLevel, X - 1, Y);
		}

		public OsmIndex MoveRight()
		{
			return new OsmIndex(ZoomLevel, X + 1, Y);
		}

		public OsmIndex MoveUp()
		{
			return new OsmIndex(ZoomLevel, X, Y - 1);
		}

		public OsmIndex MoveDown()
		{
			return new OsmIndex(ZoomLevel, X, Y + 1);
		}

		public OsmIndex MoveUpLeft()
		{
			return new OsmIndex(ZoomLevel, X - 1, Y - 1);
		}

		public OsmIndex MoveUpRight()
		{
			return new OsmIndex(ZoomLevel, X + 1, Y - 1);
		}

		public OsmIndex MoveDownLeft()
		{
			return new OsmIndex(ZoomLevel, X - 1, Y + 1);
		}

		public OsmIndex MoveDownRight()
		{
			return new OsmIndex(ZoomLevel, X + 1, Y + 1);
		}
	}
}
