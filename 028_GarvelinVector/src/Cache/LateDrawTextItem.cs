/*
 * A queued text label that belongs to a LateDrawTextPainter and carries a display priority and up
 * to two candidate positions. The constructor that takes x and y chains to the shorter one, then
 * sets the primary position from those coordinates. The shorter constructor leaves both positions
 * null for callers to assign later.
 */
namespace Garvelin.Vector.Cache
{
    public class LateDrawTextItem
    {
        private readonly string _text;
        private readonly int _displayPriority;
        private readonly LateDrawTextPainter _painter;

        private LateDrawTextItemPosition _primaryPosition;
        /// <summary>
        /// Only assigned through the SecondaryPosition setter, so it is null until a caller sets
        /// it.
        /// </summary>
        private LateDrawTextItemPosition _secondaryPosition;

        public LateDrawTextItem(LateDrawTextPainter painter, string text, float x, float y, int displayPriority)
            : this(painter, text, displayPriority)
        {
            _primaryPosition = new LateDrawTextItemPosition(x, y);
        }

        public LateDrawTextItem(LateDrawTextPainter painter, string text, int displayPriority)
        {
            _text = text;
            _displayPriority = displayPriority;
            _painter = painter;
        }

        public string Text
        {
            get { return _text; }
        }

        public int DisplayPriority
        {
            get { return _displayPriority; }
        }

        public LateDrawTextPainter Painter
        {
            get { return _painter; }
        }

        public LateDrawTextItemPosition PrimaryPosition
        {
            get { return _primaryPosition; }
            set { _primaryPosition = value; }
        }

        public LateDrawTextItemPosition SecondaryPosition
        {
            get { return _secondaryPosition; }
            set { _secondaryPosition = value; }
        }
    }
}
