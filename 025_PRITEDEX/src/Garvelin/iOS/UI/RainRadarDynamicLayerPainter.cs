/*
 * Draws the current rain radar frame from RainRadarMapExtension, stretched over the radar's
 * geographic bounds. It then adds a caption box in the top-right corner showing the frame's date
 * and hour. Nothing is drawn unless the extension is Active, the rain radar and weather settings
 * are on, and radar tiles are off.
 */
using System.Drawing;
using PRITEDEX.Freedom.Drawing;
using RectangleF = System.Drawing.RectangleF;
using Garvelin.Charts.Management;
using Garvelin.OSX.Graphics;
using CoreGraphics;
using UIKit;

namespace Garvelin.iOS.UI
{
  public class RainRadarDynamicLayerPainter : Garvelin.iOS.MapEngine.IDynamicLayerPainter
  {
    private readonly IMapSceneManager _mapView;
    private readonly RainRadarMapExtension _mapExtension;

    public RainRadarDynamicLayerPainter(RainRadarMapExtension mapExtension, IMapSceneManager mapView)
    {
      _mapView = mapView;
      _mapExtension = mapExtension;
    }

    public void Draw(CGContext context, RectangleF rect, AreaCoordinateConvertor coordinateConvertor)
    {
      if (_mapExtension.Active)
      {
        DrawRainRadar(context, coordinateConvertor);
      }
    }

    /// <summary>
    /// Returning false keeps the radar visible at every zoom level.
    /// </summary>
    public bool HideWhenZoomedOut { get { return false; } }

    private void DrawRainRadar(CGContext graphics, AreaCoordinateConvertor coordinateConverter)
    {
      if (!Garvelin.Core.SettingsManager.ShowRainradarOnMap ||
          !Garvelin.Core.SettingsManager.ShowWeatherOnMap ||
          Garvelin.Core.SettingsManager.UseRainRadarTiles)
      {
        return;
      }

      // Both bounds are projected to canvas points, and the image is scaled to fill the rectangle
      // between them.
      var topLeft = coordinateConverter.ToCanvasCoordinate(_mapExtension.TopLeftBounds);
      var bottomRight = coordinateConverter.ToCanvasCoordinate(_mapExtension.BottomRightBounds);

      PointF size = new PointF(bottomRight.X - topLeft.X, bottomRight.Y - topLeft.Y);
      var rectF = new RectangleF(topLeft.X, topLeft.Y, size.X, size.Y);

      if (_mapExtension.CurrentImage != null)
      {
        _mapExtension.CurrentImage.Draw(rectF);
      }

      // The hour is padded to two digits, so 9 gives "09:00". The date uses the current culture's
      // short date format.
      string textToDisplay = string.Format("Rain Radar {0} {1:00}:00", _mapExtension.CurrentImageDate.ToShortDateString(), _mapExtension.CurrentImageDate.Hour);
      // Starts 20 points in from the right edge and 20 down from the top, then subtracts the
      // measured width so the text ends at that point.
      var textPos = new PointF(_mapView.CanvasSize.Width - 20, 20);
      var fontSize = 12;

      var textSize = graphics.MeasureString(fontSize, textToDisplay).Size;
      textPos.X -= (float)textSize.Width;

      // The box is shifted 4 right and 8 up from the text position. It is then grown by 10
      // horizontally and 5 vertically on each side as padding.
      CGRect boundsRect = new CGRect(new CGPoint(textPos.X + 4, textPos.Y - 8), textSize);
      boundsRect.Inflate(10, 5);


      // The background is black at 70% opacity, filled as a rounded rectangle with a corner radius
      // of 3.
      graphics.SetFillColor(UIColor.FromRGBA(0, 0, 0, 0.7f).CGColor);

      using (var path = CGPath.FromRoundedRect(boundsRect, 3, 3))
      {
        graphics.AddPath(path);
        graphics.FillPath();
      }
      using (new CoreGraphicsTextTransform(graphics, textSize.Height))
      {
        // The text is centred inside the padded box, drawn within a CoreGraphicsTextTransform that
        // is given the text height.
        graphics.DrawString(fontSize, UIColor.White.CGColor, new CGPoint(boundsRect.Left + (boundsRect.Width - textSize.Width) / 2, boundsRect.Top + (boundsRect.Height - textSize.Height) / 2), textToDisplay);
      }

    }
  }
}
