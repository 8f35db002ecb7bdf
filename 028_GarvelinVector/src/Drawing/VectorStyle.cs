/*
 * Builds, once per skin style and zoom level, the list of painters that draw entities of that
 * style, and exposes the style's text settings. The constructor stores the zoom level before
 * generating painters because the resolution filter reads it. GetPainters then returns that same
 * list instance on every call. Elements are added by kind in a fixed order: polygons, polylines,
 * polygon shapes, shapes, text, then images.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using PRITEDEX.Freedom.Domain;
using Garvelin.Components.Common;

namespace Garvelin.Vector.Drawing
{
  public class VectorStyle
  {
    readonly Int32 _zoomLevel;
    readonly Skin_ThemeStyle _skin;
    /// <summary>
    /// Stays the default Color when the skin gives no text colour.
    /// </summary>
    readonly Color _textColour;
    private readonly List<IPainter> _painters;
    public readonly Int32 StyleId;

    public VectorStyle( [NotNull] Skin_ThemeStyle skin, Int32 zoomLevel )
    {
      _skin = skin;
      StyleId = _skin.StyleId;
      _zoomLevel = zoomLevel;
      _painters = GeneratePainters();

      if ( skin.TextColour != null )
      {
        _textColour = skin.TextColour.StringToColor();
      }
    }

    [NotNull]
    public List<IPainter> GetPainters()
    {
      // Callers get the live list, not a copy, so any change they make affects this style.
      return _painters;
    }

    [NotNull]
    List<IPainter> GeneratePainters()
    {
      // The capacity of 8 is only a starting size; the list grows as needed.
      var Painters = new List<IPainter>( 8 );

      if ( _skin.Polygon != null )
      {
        for ( Int32 i = 0; i < _skin.Polygon.Length; i++ )
        {
          // An element applies when MinResolution <= zoom < MaxResolution. With Min 2 and Max 5,
          // zoom levels 2, 3 and 4 qualify, while 1 and 5 are skipped.
          if ( ( _skin.Polygon[ i ].MaxResolution <= _zoomLevel ) || ( _skin.Polygon[ i ].MinResolution > _zoomLevel ) )
            continue;

          PainterFactory.AddPainter( Painters, _skin.Polygon[ i ] );
        }
      }

      if ( _skin.PolyLine != null )
      {
        for ( Int32 i = 0; i < _skin.PolyLine.Length; i++ )
        {
          if ( ( _skin.PolyLine[ i ].MaxResolution <= _zoomLevel ) || ( _skin.PolyLine[ i ].MinResolution > _zoomLevel ) )
            continue;

          PainterFactory.AddPainter( Painters, _skin.PolyLine[ i ] );
        }
      }

      if ( _skin.PolygonShape != null )
      {
        for ( Int32 i = 0; i < _skin.PolygonShape.Length; i++ )
        {
          if ( ( _skin.PolygonShape[ i ].MaxResolution <= _zoomLevel ) || ( _skin.PolygonShape[ i ].MinResolution > _zoomLevel ) )
            continue;

          PainterFactory.AddPainter( Painters, _skin.PolygonShape[ i ] );
        }
      }

      if ( _skin.Shape != null )
      {
        for ( Int32 i = 0; i < _skin.Shape.Length; i++ )
        {
          if ( ( _skin.Shape[ i ].MaxResolution <= _zoomLevel ) || ( _skin.Shape[ i ].MinResolution > _zoomLevel ) )
            continue;

          PainterFactory.AddPainter( Painters, _skin.Shape[ i ] );
        }
      }

      if ( _skin.Text != null )
      {
        for ( Int32 i = 0; i < _skin.Text.Length; i++ )
        {
          if ( ( _skin.Text[ i ].MaxResolution <= _zoomLevel ) || ( _skin.Text[ i ].MinResolution > _zoomLevel ) )
            continue;

          PainterFactory.AddPainter( Painters, _skin.Text[ i ] );
        }
      }

      if ( _skin.Image != null )
      {
        // Images use the same resolution rule as the other element kinds.
        foreach ( Skin_ThemeStyleImage image in _skin.Image )
        {
          if ( ( image.MaxResolution <= _zoomLevel ) || ( image.MinResolution > _zoomLevel ) )
            continue;

          PainterFactory.AddPainter( Painters, image );
        }
      }
      return Painters;
    }

    /// <summary>
    /// The text settings are read straight from the skin on each access.
    /// </summary>
    public Int32 TextSize {
      get { return _skin.TextSize; }
    }

    public Int32 TextMinResolution {
      get { return _skin.TextMinResolution; }
    }

    public Int32 TextMaxResolution {
      get { return _skin.TextMaxResolution; }
    }

    public Color TextColour {
      get { return _textColour; }
    }
  }
}
