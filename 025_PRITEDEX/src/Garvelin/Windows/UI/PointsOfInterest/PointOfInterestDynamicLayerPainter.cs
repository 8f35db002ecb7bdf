using System.Drawing;
using CoreGraphics;
using Garvelin.Charts.Management;
using Garvelin.iOS.MapEngine;
using Garvelin.iOS.UI;
using Garvelin.RoutePlan;
using UIKit;

namespace Garvelin.Windows.UI.PointsOfInterest
{
    /// <summary>
    /// Draws the points of interest that are not deleted as round icons in their colour, centred
    /// on their place: numbered points (type 9) with their number, the others with their image
    /// and info text.
    /// </summary>
    public class PointOfInterestDynamicLayerPainter : IDynamicLayerPainter
    {
        private const int NumberedType = 9;
        private static readonly CGSize IconSize = new CGSize(32, 32);

        private readonly PointOfInterestManager _pointOfInterestManager;

        public PointOfInterestDynamicLayerPainter(PointOfInterestManager pointOfInterestManager)
        {
            _pointOfInterestManager = pointOfInterestManager;
        }

        public bool HideWhenZoomedOut
        {
            get { return false; }
        }

        public void Draw(CGContext context, RectangleF rect, AreaCoordinateConvertor coordinateConvertor)
        {
            foreach (var poi in _pointOfInterestManager.PointsOfInterest3)
            {
                if (poi.Deleted)
                    continue;

                PointF point = coordinateConvertor.ToCanvasCoordinate(poi.Location);
                if (!rect.Contains(point))
                    continue;

                var background = UIColor.FromRGBA(poi.RedF, poi.GreenF, poi.BlueF, poi.AlphaF);
                context.SaveState();
                try
                {
                    context.TranslateCTM(point.X - IconSize.Width / 2, point.Y - IconSize.Height / 2);
                    if (poi.TypeId == NumberedType)
                    {
                        PointOfInterest3Renderer.CreateNumberedIcon(context, IconSize, poi.Number.ToString(), UIColor.White, background);
                    }
                    else
                    {
                        // An image the icon set lacks is left out rather than drawn.
                        int imageId = Poi3ImageManager.Instance.GetIconForId(poi.ImageId) != null ? poi.ImageId : 0;
                        PointOfInterest3Renderer.CreateCircleIcon(context, IconSize, imageId, poi.InvertImage, poi.InfoText, UIColor.White, background);
                    }
                }
                finally
                {
                    context.RestoreState();
                }
            }
        }
    }
}
