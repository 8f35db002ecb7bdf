/*
 * A background renderer that paints the vector scene. It maps the canvas corners to lat/lon and
 * passes that region, the canvas rectangle, the graphics and the converter to the
 * VectorScenePainter. Failures are logged. The constructor applies saved detailed-airfield filters
 * to the default reader when a reader exists and filters load.
 */
using System;
using System.Drawing;
using PRITEDEX.Freedom.DataAccess.DetailedAirfields;
using PRITEDEX.Freedom.Settings;
using Garvelin.Charts.Management;
using Garvelin.Common;
using Garvelin.Components.Common;
using Garvelin.Vector;
using Garvelin.Vector.WindowsSupport;

namespace Garvelin.Desktop.MapEngine.NewEngine
{
    public class VectorSceneImageRenderer : BackgroundImageRenderer
    {
        private readonly VectorScenePainter _vectorScenePainter;

        public VectorSceneImageRenderer(VectorScenePainter vectorScenePainter)
        {
            _vectorScenePainter = vectorScenePainter;

            if (DetailedAirfieldReader.Default != null)
            {
                var filters = SettingsBase.Load<VectorFilters<DetailedAirfieldObjectDefinition>>(false);
                if (filters != null)
                {
                    DetailedAirfieldReader.Default.Filters = filters;
                }
            }
        }

        protected override void Paint(Graphics graphics, AreaCoordinateConvertor coordinateConvertor)
        {
            try
            {
                // The buffer's bitmap may be reused from an earlier render, so it is cleared
                // first.
                graphics.Clear(Color.Transparent);
                // Canvas corners (0,0) and (width,height) become the region, given to Region
                // longitude first: left, top, right, bottom.
                var topLeft = coordinateConvertor.ToLocation(PointF.Empty);
                var bottomRight = coordinateConvertor.ToLocation(new PointF(coordinateConvertor.CanvasSize.Width, coordinateConvertor.CanvasSize.Height));

                _vectorScenePainter.PaintVectorScene(
                    new Garvelin.Components.Common.Region(topLeft.Longitude, topLeft.Latitude, bottomRight.Longitude, bottomRight.Latitude),
                    new Rectangle(Point.Empty, new Size((int)coordinateConvertor.CanvasSize.Width, (int)coordinateConvertor.CanvasSize.Height)), graphics, coordinateConvertor);
            }
            catch (Exception e)
            {
                // The error is logged and not rethrown, so the base class still swaps in the
                // partly drawn buffer.
                Logging.Instance.LogError("BackgroundImageRenderer.Paint() " + e.Message, e);
            }
        }

        public VectorScenePainter VectorScenePainter {
            get { return _vectorScenePainter; }
        }
    }
}
