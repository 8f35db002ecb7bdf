/*
 * Bundles two brushes, a font and an integer origin with the list of LateDrawTextItem entries that
 * are drawn with them. Items are added with AddItem and read back by index from 0 to ItemCount
 * minus one. ClearItems empties the list but keeps the drawing resources. Dispose frees both
 * brushes and the font, so the painter takes ownership of the objects passed to its constructor.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Garvelin.Vector.Cache
{
    public class LateDrawTextPainter : IDisposable
    {
        private readonly Brush _brush;
        private readonly Brush _whiteBrush;
        private readonly Font _font;
        private readonly int _xOrigin;
        private readonly int _yOrigin;

        private readonly IList<LateDrawTextItem> _items; 

        public LateDrawTextPainter(Brush brush, Brush whiteBrush, Font font, int xOrigin, int yOrigin)
        {
            _brush = brush;
            _whiteBrush = whiteBrush;
            _font = font;
            _xOrigin = xOrigin;
            _yOrigin = yOrigin;
            _items = new List<LateDrawTextItem>(8);
        }

        /// <summary>
        /// Disposes the brushes and font passed in; the item list is left as it is.
        /// </summary>
        public void Dispose()
        {
            _brush.Dispose();
            _whiteBrush.Dispose();
            _font.Dispose();
        }

        public Brush Brush
        {
            get { return _brush; }
        }

        public Brush WhiteBrush
        {
            get { return _whiteBrush; }
        }

        public Font Font
        {
            get { return _font; }
        }

        public int XOrigin
        {
            get { return _xOrigin; }
        }

        public int YOrigin
        {
            get { return _yOrigin; }
        }

        public void AddItem(LateDrawTextItem item)
        {
            _items.Add(item);
        }

        public void ClearItems()
        {
            _items.Clear();
        }

        public LateDrawTextItem this[int index]
        {
            get { return _items[index]; }
        }

        public int ItemCount
        {
            get { return _items.Count; }
        }
    }
}
