/*
 * Holds a label block of one or more text lines tied to a map point, sized once at construction
 * and drawn later. Initialise measures the lines and places Rect 40 units to the right of the
 * point. Draw either fills the pointer wedge toward Rect, using
 * DeconflictionManager.GetArrowAnchors, or fills the box and writes the lines. The box and text
 * therefore need a call with drawBackground false.
 */
using PRITEDEX.Freedom.Settings;
using Garvelin.OSX.Graphics;
using CoreGraphics;
using CoreText;
using System;
using System.Drawing;
using Garvelin.Core;
using System.Collections.Generic;
using UIKit;

namespace Garvelin.iOS.UI
{
    public class TextDrawData
    {
        /// <summary>
        /// Horizontal distance from CentrePoint to Rect's left edge when Rect is first built. The Y
        /// part is 0, so Rect's top lines up with the point.
        /// </summary>
        readonly PointF _offset = new PointF(40, 0);
        #region Background Helpers
        /// <summary>
        /// Padding added on each side of the text inside Rect.
        /// </summary>
        float BORDER = 4;
        #endregion

        private List<string> _labels = new List<string>();

        /// <summary>
        /// Settable, unlike CentrePoint, so the box can move after construction; Draw reads it each
        /// time.
        /// </summary>
        public RectangleF Rect { get; set; }
        public PointF CentrePoint { get; private set; }
        public bool Active { get; private set; }

        private UIKit.UIColor _colourActive;
        private UIKit.UIColor _colourInactive;

        #region Constructor and Initialisation
        public TextDrawData(string label, PointF centrePoint, CGContext context, CTFont font, bool active)
        {
            var labels = new List<string>();
            labels.Add(label);

            Initialise(labels, centrePoint, context, font, active);
        }

        public TextDrawData(List<string> labels, PointF centrePoint, CGContext context, CTFont font, bool active)
        {
            Initialise(labels, centrePoint, context, font, active);
        }

        private void Initialise(List<string> labels, PointF centrePoint, CGContext context, CTFont font, bool active)
        {
            _labels = labels;
            // item size
            SizeF size = SizeF.Empty;

            // item size
            var labelCount = 0;
            foreach (var label in _labels)
            {
                if (!string.IsNullOrEmpty(label))
                {
                    labelCount++;
                    var sizeLine = CoreGraphicsHelper.MeasureString(context, font, label).Size;
                    var heightLine = CoreGraphicsHelper.MeasureString(context, font, "A").Size.Height;
                    size.Width = (float)Math.Max(size.Width, sizeLine.Width);
                    size.Height += (float)heightLine + (float)font.Size / 6f;
                }
            }
            Rect = new RectangleF(centrePoint.X + _offset.X, centrePoint.Y - _offset.Y, size.Width + BORDER * 2, size.Height + BORDER * 2);
            CentrePoint = centrePoint;
            Active = active;

            // active colour
            _colourActive = new UIColor(0.1f, 0.1f, 0.15f, 0.8f);

            // non active colour
            _colourInactive = new UIColor(0.4f, 0.4f, 0.45f, 0.8f);
        }
        #endregion

        #region Draw
        /// <summary>
        /// Draws the text in this instance.
        /// </summary>
        /// <param name='context'>
        /// Context.
        /// </param>
        public void Draw(CGContext context, CTFont font, float rotation, bool drawBackground)
        {
            context.SaveState();
            try
            {
                // Rect is stored in page coordinates. After translating to CentrePoint and
                // rotating, x and y give its offset from the point, so the box turns by rotation
                // around the point.
                context.TranslateCTM(CentrePoint.X, CentrePoint.Y);
                context.RotateCTM(rotation);
                // calculate draw coordinates relative to the centre point
                float x = Rect.X - CentrePoint.X;
                float y = Rect.Y - CentrePoint.Y;

                // A NaN position is logged and nothing is drawn, and the finally block still
                // restores the state.
                if (float.IsNaN(x) || float.IsNaN(y))
                {
                    Console.WriteLine("NaN {0} - {1}, {2} - {3} :: {4}", Rect.X, CentrePoint.X, Rect.Y, CentrePoint.Y, Environment.StackTrace);
                    return;
                }

                if (Active)
                {
                    context.SetFillColor(_colourActive.CGColor);
                    context.SetStrokeColor(_colourActive.CGColor);
                }
                else
                {
                    context.SetFillColor(_colourInactive.CGColor);
                    context.SetStrokeColor(_colourInactive.CGColor);
                }

                // Only the pointer wedge from the point to Rect's nearest corner is filled here.
                // The early return skips the box and the text.
                if (drawBackground)
                {
                    PointF arrowPoint1, arrowPoint2;
                    DeconflictionManager.GetArrowAnchors(Rect, CentrePoint, out arrowPoint1, out arrowPoint2);
                    context.MoveTo(0, 0);
                    context.AddLineToPoint(arrowPoint1.X, arrowPoint1.Y);
                    context.AddLineToPoint(arrowPoint2.X, arrowPoint2.Y);
                    context.AddLineToPoint(0, 0);
                    context.FillPath();
                    return;
                }

                var rect = new CGRect(x, y, Rect.Width + 0, Rect.Height + 0);
                using (var boxPath = CGPath.FromRoundedRect(rect, 3, 3))
                {
                    context.AddPath(boxPath);
                    context.FillPath();
                }

                using (var textColour = new CGColor(1f, 1f, 1f, 0.9f))
                {
                    // Text starts a third of the font size below the box top and moves down by the
                    // same per-line step Initialise used, so the lines fill the measured height.
                    // Adding BORDER to x keeps them inside the padding.
                    nfloat lineY = rect.Top + (font.Size / 3f);

                    foreach (var label in _labels)
                    {
                        if (!string.IsNullOrEmpty(label))
                        {
                            var heightLine = CoreGraphicsHelper.MeasureString(context, font, "A").Height;

                            using (new CoreGraphicsTextTransform(context, heightLine))
                            {
                                CoreGraphicsHelper.DrawString(context, font, textColour, new CGPoint(x + BORDER, lineY), label);
                            }

                            lineY += heightLine + font.Size / 6f;
                        }
                    }
                }
            }
            finally
            {
                context.RestoreState();
            }
        }
        #endregion
    }
}
