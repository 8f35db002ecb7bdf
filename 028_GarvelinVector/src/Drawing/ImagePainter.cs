/*
 * Draws a bitmap centred on each draw point, shifted by fixed offsets and optionally scaled to a
 * fixed size. Each file is loaded from the vector data directory once and kept in a static cache
 * shared by all instances. For that reason Dispose leaves the image alone.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using PRITEDEX.Freedom.Drawing;
using RectangleF = System.Drawing.RectangleF;
using PRITEDEX.Freedom.Settings;

namespace Garvelin.Vector.Drawing
{
  public class ImagePainter : IPainter
  {
    readonly Image _image;
    readonly Int32 _xOffset;
    readonly Int32 _yOffset;
    readonly Int32 _width;
    readonly Int32 _height;
    /// <summary>
    /// The cache is keyed by the file name as given, not the combined path, and entries are never
    /// removed.
    /// </summary>
    static readonly Dictionary<String, Image> s_imageCache = new Dictionary<String, Image>();

    //####################################################################

    public ImagePainter( String filename
                       , Int32 xOffset
                       , Int32 yOffset
                       , Int32 width
                       , Int32 height )
    {
      if ( !s_imageCache.ContainsKey( filename ) )
      {
        _image = Image.FromFile( Path.Combine( SystemSettings.Current.VectorDataDirectory, filename ) );
        s_imageCache.Add( filename, _image );
      }
      else
      {
        _image = s_imageCache[ filename ];
      }

      _xOffset = xOffset;
      _yOffset = yOffset;
      _width = width;
      _height = height;
    }

    public Boolean Paint( Graphics g, IVectorDefinition entity, PointF[ ] drawPoints, ICoordinateConverter coordinateConverter, Single rotationRadians )
    {
      // A width or height of zero or less falls back to the image's own size.
      Single width = _width > 0 ? _width : _image.Width;
      Single height = _height > 0 ? _height : _image.Height;

      // For example, a 32-pixel-wide image with xOffset 4 gives xOrigin -12. The image then spans
      // from 12 pixels left of the point to 20 pixels right of it.
      Single xOrigin = -width / 2 + _xOffset;
      Single yOrigin = -height / 2 + _yOffset;

      for ( Int32 i = 0; i < drawPoints.Length; i++ )
      {
        PointF drawPoint = drawPoints[ i ];
        RectangleF imageRectangle = new RectangleF( xOrigin + drawPoint.X, yOrigin + drawPoint.Y, width, height );
        g.DrawImage( _image, imageRectangle );
      }

      return false;
    }

    public void Dispose()
    {
    }
  }
}
