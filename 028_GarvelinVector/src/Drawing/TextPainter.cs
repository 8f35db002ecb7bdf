/*
 * Draws an entity's display text at a fixed offset from its first draw point and keeps labels from
 * overlapping. Every label rectangle is recorded in a static cache shared by all instances. A new
 * label that overlaps a recorded one is pushed down by its own height until it is clear, and a
 * light grey line links it back to its anchor. Entries stay until Clear is called, so without that
 * call each redraw treats earlier labels as still present.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using PRITEDEX.Freedom.Drawing;
using Garvelin.Components.Common;

namespace Garvelin.Vector.Drawing
{
  public class TextPainter : IPainter
  {
    readonly Brush _textBrush;
    readonly Brush _whiteBrush;
    readonly Font _font;
    readonly Int32 _xOrigin;
    readonly Int32 _yOrigin;

    /// <summary>
    /// Refers to the most recently constructed painter; each constructor call replaces it.
    /// </summary>
    public static TextPainter Instance { get; private set; }
    /// <summary>
    /// This cache is shared by every TextPainter, so labels from different styles also avoid each
    /// other.
    /// </summary>
    public static readonly PaintedTextAreasCache PaintedTextAreas = new PaintedTextAreasCache();

    public class PaintedTextAreasCache
    {
      readonly IList<Rectangle> _paintedTextAreas;

      internal PaintedTextAreasCache()
      {
        _paintedTextAreas = new List<Rectangle>();
      }

      internal void Add( Rectangle rect )
      {
        _paintedTextAreas.Add( rect );
      }
      public void Clear()
      {
        _paintedTextAreas.Clear();
      }
      internal Rectangle this[ Int32 index ] {
        get { return _paintedTextAreas[ index ]; }
      }
      internal Int32 Count {
        get { return _paintedTextAreas.Count; }
      }
    }

    //####################################################################

    public TextPainter( Brush textBrush, Font font, Int32 xOrigin, Int32 yOrigin, IList<Rectangle> paintedTextAreas )
    {
      _textBrush = textBrush;
      _whiteBrush = new SolidBrush( Color.White );

      _font = font;
      _xOrigin = xOrigin;
      _yOrigin = yOrigin;

      Instance = this;
    }

    public void Dispose()
    {
      _textBrush.Dispose();
      _font.Dispose();
    }

    public Boolean Paint( Graphics g, IVectorDefinition entity, PointF[ ] drawPoints, ICoordinateConverter coordinateConverter, Single rotationRadians )
    {
      if ( drawPoints.Length > 0 )
      {
        PointF textPoint = new PointF( drawPoints[ 0 ].X + _xOrigin, drawPoints[ 0 ].Y + _yOrigin );
        String text = GetDisplayText( entity );

        if ( !String.IsNullOrEmpty( text ) )
        {
          SizeF textSizeF = g.MeasureString( text, _font );
          // The rectangle starts at the rounded text point and has the measured size of the text
          // in this painter's font.
          Rectangle textRect = new Rectangle( ( Int32 )Math.Round( textPoint.X ), ( Int32 )Math.Round( textPoint.Y ), textSizeF.ToSize().Width, textSizeF.ToSize().Height );

          Boolean newLine = false;
          if ( IsAreaAlreadyUsed( textRect ) )
          {
            // overlap other text
            newLine = true;
            // For example, a 40x12 label at y 50 that overlaps a label spanning y 48 to 60 moves
            // to y 62 and is then checked again.
            textRect = MoveRectToUnusedArea( textRect );
          }

          // The rectangle is recorded even when the label did not move, so later labels in the
          // same redraw avoid it.
          PaintedTextAreas.Add( textRect );

          if ( newLine )
          {
            using (var pen = new Pen(Color.LightGray))
            {
              // The leader line runs from the original anchor straight down to the moved label's
              // top edge, then to its top-left corner.
              g.DrawLines(pen, new[] {textPoint, new PointF(textPoint.X, textRect.Location.Y), textRect.Location});
            }
          }

          textPoint = textRect.Location;

          // A white copy one pixel up and to the left is drawn first, and the coloured text drawn
          // next sits on top of it, giving a light edge.
          g.DrawString(text, _font, _whiteBrush, textPoint.X - 1, textPoint.Y - 1);
          g.DrawString( text, _font, _textBrush, textPoint.X, textPoint.Y );
        }
      }

      return false;
    }

    public void BeginPaint( Graphics g )
    {
    }

    public void EndPaint( Graphics g )
    {
    }

    Rectangle MoveRectToUnusedArea( Rectangle rect )
    {
      // Each step moves the label down by one label height and rechecks it against every recorded
      // area.
      while ( IsAreaAlreadyUsed( rect ) )
        rect.Y += rect.Height;
      return rect;
    }

    Boolean IsAreaAlreadyUsed( Rectangle rect )
    {
      for ( Int32 i = 0; i < PaintedTextAreas.Count; ++i )
      {
        if ( PaintedTextAreas[ i ].IntersectsWith( rect ) )
          return true;
      }

      return false;
    }

    /// <summary>
    /// Subclasses can override this to show something other than the entity's description.
    /// </summary>
    protected virtual String GetDisplayText( IVectorDefinition entity )
    {
      return entity.GetDescription();
    }
  }
}
