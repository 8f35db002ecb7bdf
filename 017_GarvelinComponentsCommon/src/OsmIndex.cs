/*
 * Identifies a map tile by zoom level and X/Y position and returns related tiles (parent,
 * children, neighbours) as new instances. ToIndex packs an index into one long and FromIndex
 * unpacks it, and equality compares all three fields by value. Movement does no bounds checking,
 * and GetSanitized clamps X and Y into the grid for the zoom level.
 */
namespace Garvelin.Components.Common
{
    public class OsmIndex
    {
        public readonly int ZoomLevel;
        public readonly int X;
        public readonly int Y;

        public override string ToString()
        {
            return string.Format("ZoomLevel: {0}, X: {1}, Y: {2}", ZoomLevel, X, Y);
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
            if (value < 0) value = 0;
            // At zoom z there are 2^z tiles per side, so at zoom 3 the value -2 becomes 0 and 9
            // becomes 7.
            if (value >= (1 << zoomLevel)) value = (1 << zoomLevel) - 1;
            return value;
        }

        // bit representation:
        //zzzzzzzzxx[28 bits]yy[28 bits]
        public long ToIndex()
        {
            // Zoom takes the top byte, X is shifted up by 28 bits and Y fills the low 28 bits, so
            // X and Y must fit in 28 bits for FromIndex to recover them. The uint cast widens Y
            // without sign extension.
            return (((long)ZoomLevel) << 56) |
                (((long)X) << 28) |
                ((uint)Y);
        }

        public static OsmIndex FromIndex(long index)
        {
            // The top byte becomes the zoom, and the 28-bit masks isolate X and Y.
            var zoomLevel = (int)(index >> 56);
            var x = (int)((index >> 28) & 0xfffffff);
            var y = (int)(index & 0xfffffff);

            return new OsmIndex(zoomLevel, x, y);
        }

        public OsmIndex ZoomOut()
        {
            // Integer division maps a tile to its parent, so zoom 5 with X 3 and Y 7 becomes zoom
            // 4 with X 1 and Y 3.
            return new OsmIndex(ZoomLevel - 1, X / 2, Y / 2);
        }

        public OsmIndex[] ZoomIn()
        {
            // The four children at the next zoom are listed going round the 2x2 block, and the
            // order is not row-major.
            return new[]
                   {
                       new OsmIndex(ZoomLevel + 1, X * 2, Y * 2),
                       new OsmIndex(ZoomLevel + 1, X * 2, Y * 2 + 1),
                       new OsmIndex(ZoomLevel + 1, X * 2 + 1, Y * 2 + 1),
                       new OsmIndex(ZoomLevel + 1, X * 2 + 1, Y * 2),
                   };
        }

        public bool Equals(OsmIndex other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            return other.ZoomLevel == ZoomLevel && other.X == X && other.Y == Y;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != typeof (OsmIndex)) return false;
            return Equals((OsmIndex) obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // unchecked lets the multiply-and-xor mix wrap on overflow instead of throwing.
                return ((ZoomLevel * 397) ^ X) * 397 ^ Y;
            }
        }

        public static bool operator ==(OsmIndex left, OsmIndex right)
        {
            // Static object.Equals handles null operands before reaching the overridden Equals.
            return Equals(left, right);
        }

        public static bool operator !=(OsmIndex left, OsmIndex right)
        {
            return !Equals(left, right);
        }

        /// <summary>
        /// The result can leave the grid, for example X of -1, until GetSanitized is applied.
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
