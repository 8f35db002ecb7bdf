/*
 * An anchor point fixed at construction, plus size, offset and rotation that callers can set
 * later. The numeric properties start at zero, and Rotation stays null when no bearing is given.
 */
using Garvelin.Components.Common;

namespace Garvelin.Vector.Cache
{
    public class LateDrawTextItemPosition
    {
        private readonly float _x;
        private readonly float _y;

        public LateDrawTextItemPosition(float x, float y)
        {
            _x = x;
            _y = y;
        }

        public float X
        {
            get { return _x; }
        }

        public float Y
        {
            get { return _y; }
        }

        public float Width { get; set; }

        public float Height { get; set; }

        public float XOffset { get; set; }

        public float YOffset { get; set; }

        public Bearing? Rotation { get; set; }
    }
}
