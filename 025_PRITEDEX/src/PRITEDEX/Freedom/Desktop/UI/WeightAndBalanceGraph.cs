/*
 * Draws a weight-and-balance envelope chart in one background-paint pass. The pass converts the
 * envelope limits from GraphInfo into the units captured when GraphInfo was set, derives a pixel
 * size for each grid step, and draws the gridlines, labels and axes. It then draws the shaded
 * envelope polygon and the takeoff and landing markers joined by an arrow. The limits and pixel
 * intervals computed by that pass are stored in fields that GraphPointToCanvas reads, so its
 * results track the most recent paint. The takeoff and landing values are read on every paint once
 * GraphInfo is set.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using Garvelin.Components.Common;
using PRITEDEX.Freedom.Settings;
using PRITEDEX.Freedom.Service;

namespace PRITEDEX.Freedom.Desktop.UI
{
    public class WeightAndBalanceGraph : Control
    {
        /// <summary>
        /// AXIS_PADDING is the pixel width of the left strip for weight labels and the height of
        /// the bottom strip for CofG labels; MARKER_RADIUS is half of a marker's 24-pixel diameter.
        /// </summary>
        private const int
            AXIS_PADDING = 40,
            MARKER_RADIUS = 12;
        /// <summary>
        /// One gridline per 1 unit of CofG and per 100 units of weight, in whichever units are in
        /// force.
        /// </summary>
        private const float _xAxisInterval = 1.0f, _yAxisInterval = 100.0f;

        private readonly Pen _dashedPen;
        private readonly Pen _graphPen;
        
        private WeightAndBalanceGraphInfo _graphInfo;
        
        private string _xAxisLabel;
        private string _yAxisLabel;

        private DistanceUnit _leverArmLengthUnit;
        private WeightUnit _leverArmWeightUnit;
        private float _centreOfGravityMax, _centreOfGravityMin;
        private float _weightMax, _weightMin;

        /// <summary>
        /// These hold the pixels per grid step and are recomputed on each background paint; until
        /// the first paint they stay at 1.
        /// </summary>
        private float _xAxisPixelInterval = 1.0f, _yAxisPixelInterval = 1.0f;
        private readonly Font _labelFont = new Font(FontFamily.GenericSansSerif, 7, FontStyle.Regular);
        private readonly Brush _labelBrush = new SolidBrush(Color.FromArgb(64, 64, 64));

       

        public WeightAndBalanceGraph()
        {
            // Together these styles let the control draw everything itself in one double-buffered
            // pass, and all drawing here happens in OnPaintBackground.
            this.SetStyle(ControlStyles.UserPaint, true);
            this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            this.SetStyle(ControlStyles.OptimizedDoubleBuffer, true);

            _xAxisLabel = _yAxisLabel = "";
            
            _dashedPen = new Pen(Color.LightGray)
            {
                DashStyle = DashStyle.Dash
            };

            _graphPen = new Pen(Color.Blue)
            {
                Width = 2.0f
            };
        }

        protected override void Dispose(bool disposing)
        {
            _dashedPen.Dispose();
            _graphPen.Dispose();
            _labelFont.Dispose();
            _labelBrush.Dispose();
            
            base.Dispose(disposing);
        }
        
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);

            // The pixel intervals depend on the control size, so a resize forces a full repaint to
            // recompute them.
            this.Invalidate();
        }
        
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            base.OnPaintBackground(e);

            // Without GraphInfo only the default background is painted, and the limit and interval
            // fields keep their previous values.
            if (_graphInfo == null) { return; }

            var contentRect = this.GraphContentArea;
            _centreOfGravityMax = _graphInfo.CentreOfGravityMax.GetValue(_leverArmLengthUnit);
            _centreOfGravityMin = _graphInfo.CentreOfGravityMin.GetValue(_leverArmLengthUnit);
            _weightMax          = _graphInfo.WeightMax.GetValue(_leverArmWeightUnit);
            _weightMin          = _graphInfo.WeightMin.GetValue(_leverArmWeightUnit);

            var cofGDiff = _centreOfGravityMax - _centreOfGravityMin;
            var weightDiff = _weightMax - _weightMin;

            // The +2 leaves one spare step below the minimum and one above the maximum; e.g. CofG
            // 80..90 with a 400-pixel content width gives 400 / (10 + 2) ≈ 33.3 px per step, and
            // weight 1500..2500 with 300 pixels gives 300 / 12 = 25 px.
            _xAxisPixelInterval = contentRect.Width / (cofGDiff / _xAxisInterval + 2.0f);
            _yAxisPixelInterval = contentRect.Height / (weightDiff / _yAxisInterval + 2.0f);

            var g = e.Graphics;

            g.SmoothingMode = SmoothingMode.AntiAlias;
            
            // Draw a white background
            g.FillRectangle(Brushes.White, new Rectangle(Point.Empty, this.Bounds.Size));
            
            // X-axis

            var xAxisX = (float) AXIS_PADDING;
            
            // Labels start one interval below the minimum to match the spare step; with 80..90 the
            // loop runs while x < 12, labelling gridlines 79 through 90 from the left axis
            // outward.
            var cofG = _centreOfGravityMin - _xAxisInterval;
            
            for (var x = 0; x < 2.0f + (cofGDiff / _xAxisInterval); x++)
            {
                var xAxisCof = cofG.ToString("0");
                
                var labelSize = g.MeasureString(xAxisCof, _labelFont);
                // contentRect.Y is 0, so contentRect.Height is the x-axis position; labels sit 3
                // pixels below it, centred on their gridline.
                g.DrawString(xAxisCof, _labelFont, _labelBrush, new PointF(xAxisX - (int)labelSize.Width / 2, contentRect.Height + 3));
                g.DrawLine(_dashedPen, xAxisX, contentRect.Y, xAxisX, contentRect.Height);

                cofG += _xAxisInterval;
                xAxisX += _xAxisPixelInterval;
            }

            // After the 90° rotation, drawing coordinates run along the control height, so the
            // label reads top to bottom, centred on the height and just inside the left edge; the
            // -90° rotation restores the transform for the rest of the pass.
            g.RotateTransform(90.0f);

            var labelYSize = g.MeasureString(_yAxisLabel, _labelFont);

            g.DrawString(_yAxisLabel, _labelFont, _labelBrush, (this.Height / 2.0f) - labelYSize.Width / 2.0f, labelYSize.Height * -1.0f - 2.0f);

            g.RotateTransform(-90.0f);


            // Y-axis

            var yAxisY = 0.0f;
            
            // The offset of 100 equals _yAxisInterval, giving the spare step below the minimum
            // weight; rows are counted upward from the x-axis.
            var weight = _weightMin - 100;
            
            for (var y = 0; y < 2.0f + (weightDiff / _yAxisInterval); y++)
            {
                var yAxisWeight = weight.ToString("0");
                
                var labelSize = g.MeasureString(yAxisWeight, _labelFont);
                // The first weight gridline lies on the x-axis, and each later one is one pixel
                // interval higher.
                g.DrawString(yAxisWeight, _labelFont, _labelBrush, new PointF(contentRect.X - labelSize.Width - 2, contentRect.Height - yAxisY - labelSize.Height / 2));
                g.DrawLine(_dashedPen, contentRect.X, contentRect.Height - yAxisY, (float) this.Width, contentRect.Height - yAxisY);

                weight += _yAxisInterval;
                yAxisY += _yAxisPixelInterval;
            }

            // Draw the axis labels.
            labelYSize = g.MeasureString(_xAxisLabel, _labelFont);
            g.DrawString(_xAxisLabel, _labelFont, _labelBrush, this.Width / 2.0f - labelYSize.Width / 2.0f, this.Height - labelYSize.Height - 2.0f);

            // Draw the axes.
            g.DrawLines(Pens.Black, new[] {
                new Point(AXIS_PADDING, 0),
                new Point(AXIS_PADDING, this.Height - AXIS_PADDING),
                new Point(this.Width, this.Height - AXIS_PADDING),
            });

            // We need to check that this is valid for the graphing platform
            var wOffsetCenterMaxPoint = _graphInfo.CentreOfGravityMinWeightMax.GetValue(_leverArmWeightUnit);
            var cOffsetWeightMinPoint = _graphInfo.WeightMaxCentreOfGravityMin.GetValue(_leverArmLengthUnit);
            // If the CofG span, the weight span, or the difference between the two corner values
            // is at most 0.0001, painting stops here, so the envelope, markers and border are all
            // skipped.
            if((_centreOfGravityMax - _centreOfGravityMin <= 0.0001f || wOffsetCenterMaxPoint - cOffsetWeightMinPoint <= 0.0001f || _weightMax - _weightMin <= 0.0001f)) return;
            
            // The outline runs from bottom-left up the minimum-CofG edge, slants to the top edge,
            // crosses to maximum CofG and returns down; repeating the first point makes DrawLines
            // close the shape.
            var polygonPoints = new[]
            {
                GraphPointToCanvas(_centreOfGravityMin, _weightMin),
                GraphPointToCanvas(_centreOfGravityMin, wOffsetCenterMaxPoint),
                GraphPointToCanvas(cOffsetWeightMinPoint, _weightMax),
                GraphPointToCanvas(_centreOfGravityMax, _weightMax),
                GraphPointToCanvas(_centreOfGravityMax, _weightMin),
                GraphPointToCanvas(_centreOfGravityMin, _weightMin)
            };
            
            // The gradient runs from the bottom-left corner to the top-right corner of the
            // envelope.
            using (var brush = new LinearGradientBrush(polygonPoints[0], polygonPoints[3], Color.FromArgb(169, 130, 130, 197), Color.FromArgb(169, 197, 197, 255)))
            {
                g.FillPolygon(brush, polygonPoints);
                g.DrawLines(_graphPen, polygonPoints);
            }
			
			// Markers are painted after the envelope so they sit on top of it.
			PaintTakeoffAndLandingMarkers(g, this.TakeoffCofG.GetValue(_leverArmLengthUnit), this.TakeoffWeight.GetValue(_leverArmWeightUnit), this.LandingCofG.GetValue(_leverArmLengthUnit), this.LandingWeight.GetValue(_leverArmWeightUnit));

            if (this.HasBorder)
            {
                g.DrawRectangle(Pens.Black, 0, 0, this.Width - 1, this.Height - 1);
            }
        }
        
        /// <summary>
        /// Draws a 24-pixel circle centred on the point, with a translucent grey fill, a 2-pixel
        /// ring and a 1-pixel crosshair in the given colour.
        /// </summary>
        private static void PaintMarker(Graphics g, Point centrePoint, Color crosshairColour)
        {
            // Semi-transparent inside.
            using (var transparent = new SolidBrush(Color.FromArgb(169, 169, 169, 169)))
            {
                g.FillEllipse(transparent, centrePoint.X - MARKER_RADIUS, centrePoint.Y - MARKER_RADIUS, 24, 24);
            }
            
            using (var pen = new Pen(crosshairColour, 2.0f))
            {

                g.DrawEllipse(pen, centrePoint.X - MARKER_RADIUS, centrePoint.Y - MARKER_RADIUS, 24, 24);
            }
            
            using (var pen = new Pen(crosshairColour, 1.0f))
            {
                g.DrawLine(pen, new Point(centrePoint.X - MARKER_RADIUS, centrePoint.Y), new Point(centrePoint.X + MARKER_RADIUS, centrePoint.Y));
                g.DrawLine(pen, new Point(centrePoint.X, centrePoint.Y - MARKER_RADIUS), new Point(centrePoint.X, centrePoint.Y + MARKER_RADIUS));
            }
        }
        
        /// <summary>
        /// A dashed grey arrow points from takeoff to landing, and the markers are painted
        /// afterwards so they cover its ends.
        /// </summary>
        private void PaintTakeoffAndLandingMarkers(Graphics g, float takeoffCofG, float takeoffWeight, float landingCofG, float landingWeight)
        {
            // We basically want to draw a red dot, and a green dot, but they need to be centered on a crosshair which is the specific takeoff and landing position
            var tP = this.GraphPointToCanvas(takeoffCofG, takeoffWeight);
            var lP = this.GraphPointToCanvas(landingCofG, landingWeight);

            using (var cap = new AdjustableArrowCap(7, 7)) 
            using (var pen = new Pen(Brushes.Gray, 1.5f)
            {
                CustomEndCap = cap,
                DashStyle = DashStyle.Dash
            })
            {
                g.DrawLine(pen, tP, lP);
            }

            PaintMarker(g, tP, Color.Firebrick);
            PaintMarker(g, lP, Color.PaleGreen);
        }

        [DefaultValue(false)]
        public bool HasBorder { get; set; }

        public Point GraphPointToCanvas(float x, float y)
        {
            return this.GraphPointToCanvas(new PointF(x, y));
        }

        /// <summary>
        /// The minimum value maps one step in from each axis; e.g. with 33.3 px steps, CofG 85 from
        /// minimum 80 gives 40 + 33 + round(166.7) = 240, and with 25 px steps on a 340-pixel-high
        /// control, weight 2000 from 1500 gives 340 - 40 - 25 - 125 = 150.
        /// </summary>
        public Point GraphPointToCanvas(PointF graphPoint)
        {
            return new Point(
                AXIS_PADDING + (int)Math.Round(_xAxisPixelInterval) + (int) Math.Round(_xAxisPixelInterval / _xAxisInterval * (graphPoint.X - _centreOfGravityMin)),
                this.Height - AXIS_PADDING - (int) Math.Round(_yAxisPixelInterval) - (int) Math.Round(_yAxisPixelInterval / _yAxisInterval * (graphPoint.Y - _weightMin))
            );
        }
        
        /// <summary>
        /// The rectangle starts at Y 0, so its Height is also its bottom edge, and the paint code
        /// uses that value as the x-axis position.
        /// </summary>
        private Rectangle GraphContentArea => new Rectangle(AXIS_PADDING, 0, Width - AXIS_PADDING, Height - AXIS_PADDING);

		public WeightAndBalanceGraphInfo GraphInfo
        {
            get { return _graphInfo; }
            // Units are read from UnitSettings.Current only at assignment, so later unit changes
            // show only after GraphInfo is set again; the setter does not request a repaint.
            set 
            {
	            _graphInfo = value;
	            var vocab = VocabularyService.Instance;
	            _leverArmLengthUnit = UnitSettings.Current.LeverArmLengthUnit;
	            _leverArmWeightUnit = UnitSettings.Current.LeverArmWeightUnit;
	            
	            // The axis labels are vocabulary formats filled with the display text of the
	            // chosen length and weight units.
	            _xAxisLabel = VocabularyService.Instance.GetFormat("WeightAndBalanceGraph.XAxisLabel", vocab.GetEnumText(this._leverArmLengthUnit, false));
	            _yAxisLabel = VocabularyService.Instance.GetFormat("WeightAndBalanceGraph.YAxisLabel", vocab.GetEnumText(this._leverArmWeightUnit, false));            	
            }
        }

        public Weight TakeoffWeight { get; set; }

        public Distance TakeoffCofG { get; set; }

        public Weight LandingWeight { get; set; }

        public Distance LandingCofG { get; set; }

        
    }

    /// <summary>
    /// Envelope limits read by the graph: the paint code uses CentreOfGravityMinWeightMax as the
    /// weight where the minimum-CofG edge stops rising, and WeightMaxCentreOfGravityMin as the CofG
    /// where the sloped edge meets the maximum weight.
    /// </summary>
    public class WeightAndBalanceGraphInfo
    {
        public Distance CentreOfGravityMax { get; set; }
        public Distance CentreOfGravityMin { get; set; }
        public Distance WeightMaxCentreOfGravityMin { get; set; }

        public Weight WeightMax { get; set; }
        public Weight WeightMin { get; set; }
        public Weight CentreOfGravityMinWeightMax { get; set; }
    }
}
