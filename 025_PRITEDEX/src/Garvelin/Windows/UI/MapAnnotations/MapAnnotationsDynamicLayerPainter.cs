using System;
using System.Drawing;
using CoreGraphics;
using Garvelin.Charts.Management;
using Garvelin.Core;
using Garvelin.iOS.MapEngine;

namespace Garvelin.Windows.UI.MapAnnotations
{
    /// <summary>
    /// Draws the shared map annotations: each as a line through its points in its colour and
    /// thickness (dashed where asked), filled in its fill colour when that is not transparent.
    /// Nothing is drawn while map annotations are switched off.
    /// </summary>
    public class MapAnnotationsDynamicLayerPainter : IDynamicLayerPainter
    {
        private readonly MapAnnotationsMapExtension _extension;

        public MapAnnotationsDynamicLayerPainter(MapAnnotationsMapExtension extension)
        {
            _extension = extension;
        }

        public bool HideWhenZoomedOut
        {
            get { return false; }
        }

        public void Draw(CGContext context, RectangleF rect, AreaCoordinateConvertor coordinateConvertor)
        {
            if (!SettingsManager.ShowMapAnnotations)
            {
                return;
            }

            foreach (var annotation in _extension.Annotations)
            {
                if (annotation.Points.Count < 2)
                {
                    continue;
                }

                context.SaveState();
                AddPath(context, annotation, coordinateConvertor);
                if ((byte)annotation.FillColourRGBA != 0)
                {
                    uint fill = annotation.FillColourRGBA;
                    context.SetFillColor((byte)(fill >> 24) / 255f, (byte)(fill >> 16) / 255f, (byte)(fill >> 8) / 255f, (byte)fill / 255f);
                    context.FillPath();
                    AddPath(context, annotation, coordinateConvertor);
                }

                context.SetStrokeColor(annotation.RedF, annotation.GreenF, annotation.BlueF, annotation.AlphaF);
                context.SetLineWidth(System.Math.Max((ushort)1, annotation.LineThickness));
                if (annotation.IsDashed)
                {
                    context.SetLineDash(0, new nfloat[] { 10, 6 });
                }
                context.StrokePath();
                context.RestoreState();
            }
        }

        private static void AddPath(CGContext context, MapAnnotation annotation, AreaCoordinateConvertor coordinateConvertor)
        {
            PointF first = coordinateConvertor.ToCanvasCoordinate(annotation.Points[0]);
            context.MoveTo(first.X, first.Y);
            for (int i = 1; i < annotation.Points.Count; i++)
            {
                PointF point = coordinateConvertor.ToCanvasCoordinate(annotation.Points[i]);
                context.AddLineToPoint(point.X, point.Y);
            }
        }
    }
}
