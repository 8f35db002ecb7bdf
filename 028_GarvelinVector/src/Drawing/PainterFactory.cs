/*
 * Turns each kind of skin style element into one or more painters appended to the caller's list.
 * Every painter disposes the pen, brush or font it is given, so a fresh one is created for each
 * painter. Polygons, polygon shapes and point shapes add their fill painters before their outline
 * painters. Text and image elements each add a single painter. Colours come from the skin's colour
 * strings combined with an alpha value.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using PRITEDEX.Freedom.Domain;
using Garvelin.Components.Common;

namespace Garvelin.Vector.Drawing
{
  static class PainterFactory
  {
    public static void AddPainter( List<IPainter> painters, Skin_ThemeStylePolygon polygon )
    {
      // CreateBrush returns null when the skin has no brush, so a fill painter is added only for a
      // polygon that has a brush.
      Brush brush = CreateBrush( polygon.Skin_Brush );

      if ( brush != null )
      {
        painters.Add( new SolidFillPainter( brush ) );
      }
      if ( polygon.Skin_Pen != null )
      {
        painters.Add( new PolygonPainter( CreatePen( polygon.Skin_Pen ), polygon.Clip ) );
      }
    }

    public static void AddPainter( List<IPainter> painters, Skin_ThemeStylePolyLine line )
    {
      if ( line.Skin_Pen != null )
      {
        painters.Add( new PolylinePainter( CreatePen( line.Skin_Pen ) ) );
      }
    }

    public static void AddPainter( List<IPainter> painters, Skin_ThemeStyleImage image )
    {
      painters.Add( new ImagePainter( image.Filename, image.XOffset, image.YOffset, image.Width, image.Height ) );
    }

    public static void AddPainter( List<IPainter> painters, Skin_ThemeStylePolygonShape shape )
    {
      // The skin's points become offsets from each draw point, which the shape painters apply at
      // paint time.
      PointF[] shapePoints = new PointF[shape.Point.Length];
      for ( Int32 i = 0; i < shapePoints.Length; i++ )
      {
        Skin_ThemeStylePolygonShapePoint point = shape.Point[ i ];
        shapePoints[ i ] = new PointF( point.X, point.Y );
      }

      // With a brush, this adds both a SolidFillPainter over the entity's own points and a
      // SolidShapePainter over the template. Each gets its own brush instance.
      Brush brush = CreateBrush( shape.Skin_Brush );

      if ( brush != null )
      {
        painters.Add( new SolidFillPainter( brush ) );
      }
      if ( shape.Skin_Brush != null )
      {
        painters.Add( new SolidShapePainter( CreateBrush( shape.Skin_Brush ), shapePoints ) );
      }
      if ( shape.Skin_Pen != null )
      {
        painters.Add( new PolygonShapePainter( CreatePen( shape.Skin_Pen ), shapePoints ) );
      }
    }

    public static void AddPainter( List<IPainter> painters, Skin_ThemeStyleShape shape )
    {
      // For every shape type, a brush also adds a fill over the entity's own points before the
      // type-specific painters.
      Brush brush = CreateBrush( shape.Skin_Brush );

      if ( brush != null )
      {
        painters.Add( new SolidFillPainter( brush ) );
      }

      switch ( shape.ShapeType )
      {
        case ShapeType.Line:

          if ( shape.Skin_Pen != null )
          {
            painters.Add( new LineShapePainter( CreatePen( shape.Skin_Pen ) ) );
          }

          break;

        case ShapeType.Rectangle:

          if ( shape.Skin_Brush != null )
          {
            painters.Add( new RectangleShapeFillPainter( CreateBrush( shape.Skin_Brush ), shape.Width, shape.Height ) );
          }

          if ( shape.Skin_Pen != null )
          {
            painters.Add( new RectangleShapePainter( CreatePen( shape.Skin_Pen ), shape.Width, shape.Height ) );
          }

          break;

        // Any shape type other than Line and Rectangle is drawn as an ellipse.
        default:

          if ( shape.Skin_Brush != null )
          {
            painters.Add( new EllipseShapeFillPainter( CreateBrush( shape.Skin_Brush ), shape.Width, shape.Height ) );
          }

          if ( shape.Skin_Pen != null )
          {
            painters.Add( new EllipseShapePainter( CreatePen( shape.Skin_Pen ), shape.Width, shape.Height ) );
          }

          break;
      }
    }

    static Pen CreatePen( Skin_Pen skinPen )
    {
      Int32 alpha;
      // An alpha of 0 is treated as unset and becomes fully opaque, while Alpha 128 stays 128.
      if ( skinPen.Alpha != 0 )
      {
        alpha = skinPen.Alpha;
      }
      else
      {
        alpha = 255;
      }
      return new Pen( Color.FromArgb( alpha, skinPen.Colour.StringToColor() ), skinPen.Width )
      {
        DashStyle = MapLineStyle( skinPen.Style )
      };
    }

    [CanBeNull]
    static Brush CreateBrush( [CanBeNull] Skin_Brush skinBrush )
    {
      if ( skinBrush == null )
        return null;

      // Unlike pens, a brush uses its alpha as given, so 0 produces a fully transparent fill.
      return new SolidBrush( Color.FromArgb( ( Int32 )skinBrush.Alpha, skinBrush.Colour.StringToColor() ) );
    }

    static DashStyle MapLineStyle( LineStyle style )
    {
      switch ( style )
      {
        case LineStyle.Dotted:
          return DashStyle.Dot;
        case LineStyle.Dashed:
          return DashStyle.Dash;
        case LineStyle.Solid:
          return DashStyle.Solid;
      }
      // Any style not listed above falls back to a solid line.
      return DashStyle.Solid;
    }

    public static void AddPainter( List<IPainter> painters, Skin_ThemeStyleText text )
    {
      // Text is only painted when the skin supplies a brush.
      if ( text.Skin_Brush != null )
      {
        painters.Add( new TextPainter( CreateBrush( text.Skin_Brush ),
                                       CreateFont( text.Skin_Font ),
                                       text.XOffset,
                                       text.YOffset,
                                       new List<Rectangle>( 0 ) ) );
      }
    }

    static Font CreateFont(Skin_Font skinFont)
    {
      // Skin font sizes are scaled by 0.6 and truncated; for example, 20 becomes 12 and 15 becomes
      // 9.
      return new Font( FontFamily.GenericSansSerif, ( Int32 )( skinFont.FontSize * 0.6 ), MapFontStyle( skinFont.TextDecoration ) );
    }

    static FontStyle MapFontStyle( TextDecoration textDecoration )
    {
      // Only one decoration can map to a style; any other value gives regular text.
      switch ( textDecoration )
      {
        case TextDecoration.Bold:
          return FontStyle.Bold;
        case TextDecoration.Underline:
          return FontStyle.Underline;
        case TextDecoration.Italic:
          return FontStyle.Italic;
        default:
          return FontStyle.Regular;
      }
    }
  }
}
