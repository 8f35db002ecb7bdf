/*
 * Supplies the painters the vector layer uses to draw airspace, based on the zoom level. Above
 * zoom 8 it returns one text painter that labels glider sectors with their top altitude in the
 * user's current altitude unit. The two nested painters draw a purple circle on the first draw
 * point of a glider sector, and one of them also draws an altitude label with a pale background.
 * Each painter owns its GDI pens and brushes and frees them in Dispose.
 */
namespace PRITEDEX.Freedom.DataAccess.Airspace
{
    using PRITEDEX.Freedom.DataAccess.Mappers;
    using PRITEDEX.Freedom.Domain;
    using PRITEDEX.Freedom.Drawing;
    using PRITEDEX.Freedom.Service;
    using PRITEDEX.Freedom.Settings;
    using Garvelin.Common;
    using Garvelin.Components.Common;
    using Garvelin.Vector;
    using Garvelin.Vector.Drawing;
    using System.Drawing;
    using RectangleF = System.Drawing.RectangleF;

    public class AirspacePainterFactory : IRenderContextProvider
    {
        /// <summary>
        /// Half the diameter of the glider sector circle, in pixels.
        /// </summary>
        private const float GliderSectorIconSize = 10f;

        [NotNull]
        public IPainter[] GetEntityPainters(int zoomlevel, ICoordinateConverter converter)
        {
            // At zoom 8 or below the array is empty and no airspace labels are drawn; the unit and
            // its label text are read from UnitSettings each time this is called.
            if (zoomlevel > 8)
                return new IPainter[] { new ObstacleAltitudePainter(UnitSettings.Current.AltitudeUnit, Vocab.GetEnumText(UnitSettings.Current.AltitudeUnit, true)) };
            else
                return new IPainter[0];
        }

        /// <summary>
        /// Draws the glider sector circle and an altitude label next to it, converting the top
        /// altitude into the unit given at construction.
        /// </summary>
        private class DetailedAirspacePainter : IPainter
        {
            private readonly SolidBrush _textBrush = new SolidBrush(Color.Purple);
            /// <summary>
            /// Alpha 128 gives a half-transparent white backing so the label stays readable over
            /// the map.
            /// </summary>
            private readonly SolidBrush _textBackgroundBrush = new SolidBrush(Color.FromArgb(128, Color.White));
            private readonly Pen _iconPen = new Pen(Color.Purple, 3f);
            private readonly DistanceUnit _altitudeUnit;
            private readonly string _altitudeUnits;          

            public DetailedAirspacePainter(DistanceUnit altitudeUnit, string altitudeUnits)
            {
                this._altitudeUnit = altitudeUnit;
                this._altitudeUnits = altitudeUnits;
            }

            public void Dispose()
            {
                _iconPen.Dispose();
                _textBrush.Dispose();
                _textBackgroundBrush.Dispose();
            }

            public bool Paint(Graphics g, IVectorDefinition entity, PointF[] drawPoints, ICoordinateConverter coordinateConverter, float rotationRadians)
            {
                // Returning false reports that nothing was painted for this entity, either because
                // there is no point or because it is not an airspace.
                if (drawPoints.Length < 1 || !(entity is AirspaceDefinition))
                    return false;

                AirspaceDefinition atsd = (AirspaceDefinition)entity;
                if (atsd.Class != AirspaceClass.GliderSector)
                    return false;

                PointF point = drawPoints[0];

                // The box runs from point - 10 to point + 10 on both axes, giving a circle of
                // radius 10 centred on the point.
                g.DrawEllipse(_iconPen, point.X - GliderSectorIconSize, point.Y - GliderSectorIconSize, GliderSectorIconSize * 2f, GliderSectorIconSize * 2f);

                Distance d = new Distance(atsd.TopAltitudeMetres, DistanceUnit.Metres);
                // The converted value is cut to a whole number by the int cast, so 3280.8 becomes
                // "3280" followed by the unit text.
                string text = ((int)d.GetValue(_altitudeUnit)).ToString() + " " + _altitudeUnits;

                SizeF size = g.MeasureString(text, VectorManager.DefaultFont);
                // The background and text start at x + 16, past the circle's right edge at x + 10,
                // and level with the top of the circle.
                g.FillRectangle(_textBackgroundBrush, new RectangleF(point.X + 16f, point.Y - GliderSectorIconSize, size.Width, size.Height));
                g.DrawString(text, VectorManager.DefaultFont, _textBrush, point.X + 16f, point.Y - GliderSectorIconSize);

                return true;
            }

            public void BeginPaint(Graphics g)
            {
            }

            public void EndPaint(Graphics g)
            {
            }
        }

        /// <summary>
        /// Draws only the glider sector circle, using the same checks and geometry as
        /// DetailedAirspacePainter, without any text.
        /// </summary>
        private class AirspaceIconPainter : IPainter
        {
            private readonly Pen _iconPen = new Pen(Color.Purple, 3f);

            public void Dispose()
            {
                _iconPen.Dispose();
            }

            public bool Paint(Graphics g, IVectorDefinition entity, PointF[] drawPoints, ICoordinateConverter coordinateConverter, float rotationRadians)
            {
                if (drawPoints.Length < 1 || !(entity is AirspaceDefinition))
                    return false;

                AirspaceDefinition atsd = (AirspaceDefinition)entity;
                if (atsd.Class != AirspaceClass.GliderSector)
                    return false;

                PointF point = drawPoints[0];
                g.DrawEllipse(_iconPen, point.X - GliderSectorIconSize, point.Y - GliderSectorIconSize, GliderSectorIconSize * 2f, GliderSectorIconSize * 2f);
                return true;
            }

            public void BeginPaint(Graphics g)
            {
            }

            public void EndPaint(Graphics g)
            {
            }
        }
    }
}
