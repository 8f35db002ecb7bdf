/*
 * Draws map labels onto a Core Graphics context whose origin is at the labelled point. DrawLabel
 * fills a pointer wedge and a rounded box in one dark translucent colour and centres light text in
 * the box. DrawGoogleEarthStyleLabel draws only outlined text centred on the offset, coloured by
 * whatever fill colour the context already has.
 */
using PRITEDEX.Freedom.Settings;
using Garvelin.OSX.Graphics;
using CoreGraphics;
using CoreText;
using Foundation;
using UIKit;

namespace Garvelin.iOS.UI
{
    public static class LabelPainter
    {
        public const int DefaultFontSize = 16;

        /// <summary>
        /// Makes the context fill glyphs rather than stroke them.
        /// </summary>
        public static void SetupStandardLabelDrawing(CGContext context)
        {
            context.SetTextDrawingMode(CGTextDrawingMode.Fill);
        }

        public static void DrawLabel(CGContext context, CGPoint offsetFromCentre, string line0, int fontSize = DefaultFontSize)
        {
            var font = Garvelin.Core.FontCache.GetDefaultFont(fontSize);
            var sizeLine0 = Garvelin.OSX.Graphics.CoreGraphicsHelper.MeasureString(context, font, line0).Size;
            context.SetFillColor(0.1f, 0.1f, 0.15f, 0.8f);
            // The wedge runs from the context origin to two points 7 apart on the box's left edge.
            // The box below reuses the fill colour set above.
            context.MoveTo(0, 0);
            context.AddLines(new[]{
                            new CGPoint(offsetFromCentre.X, offsetFromCentre.Y + 3),
                            new CGPoint(offsetFromCentre.X, offsetFromCentre.Y + 10),
                            new CGPoint(0, 0)
                        });
            context.FillPath();

            // The box is the text size plus 6 each way and is raised by 3 so the wedge meets its
            // left edge. Text is centred in it, e.g. a 40 by 14 string in a 46 by 20 box starts 3
            // in from each side.
            var rect = new CGRect(offsetFromCentre.X, offsetFromCentre.Y - 3, sizeLine0.Width + 6, sizeLine0.Height + 6);
            using (var boxPath = CGPath.FromRoundedRect(rect, 3, 3))
            {
                context.AddPath(boxPath);
                context.FillPath();
            }

            using (var textColour = new CGColor(0.95f, 0.95f, 0.95f, 1f))
            {

                using (new CoreGraphicsTextTransform(context, sizeLine0.Height))
                {
                    CoreGraphicsHelper.DrawString(context, font, textColour, new CGPoint(rect.Left + (rect.Width - sizeLine0.Width) / 2, rect.Top + (rect.Height - sizeLine0.Height) / 2), line0);
                }
            }
        }

        public static void DrawGoogleEarthStyleLabel(CGContext context, CGPoint offsetFromCentre, string line0, int fontSize)
        {
            // calculate centre for text, offsetting our drawing position
            var font = Garvelin.Core.FontCache.GetDefaultBoldFont(fontSize);
            var sizeLine0 = CoreGraphicsHelper.MeasureString(context, font, line0).Size;

            var attributedString = line0;
            // The negative stroke width makes Core Text both fill and stroke the glyphs, giving
            // text in the context colour with a black outline.
            var attributes = new CTStringAttributes
            {
                ForegroundColorFromContext = true, // use context fill colour
                Font = font,
                StrokeWidth = -4f,
                StrokeColor = UIColor.Black.CGColor
            };
            // calculate draw coordinates so that the text is centered on offsetFromCentre
            using (var s = new NSAttributedString(attributedString, attributes))
            {
                var ctLine = new CTLine(s);
                // X moves left by half the text width and Y moves by half its height, which
                // centres the line on offsetFromCentre.
                context.TextPosition = new CGPoint(offsetFromCentre.X - sizeLine0.Width / 2, offsetFromCentre.Y + sizeLine0.Height / 2);


                using (new CoreGraphicsTextTransform(context, sizeLine0.Height))
                {
                    ctLine.Draw(context);
                    ctLine.Dispose();
                }
            }
        }
    }
}
