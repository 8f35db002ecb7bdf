/*
 * Draws onto a small RGBA bitmap context through CoreGraphics and CoreText calls, converts the
 * context to a System.Drawing bitmap, and checks chosen pixels for an expected colour or for zero
 * alpha. Each test builds its own context, so no stroke colour, fill colour or transform carries
 * over from one test to the next.
 */
using System.Drawing;
using CoreGraphics;
using CoreText;
using Foundation;
using Xunit;

namespace Garvelin.MissionControl.Tests.UIKit
{
    public class CoreGraphicsDrawingTests
    {
        /// <summary>
        /// Creates a 100 by 60 context with 8 bits per component and 400 bytes per row, which is 4
        /// bytes for each of the 100 pixels, ordered red, green, blue, then premultiplied alpha.
        /// </summary>
        private static CGBitmapContext NewContext()
        {
            using (var colorSpace = CGColorSpace.CreateDeviceRGB())
            {
                return new CGBitmapContext(null, 100, 60, 8, 400, colorSpace, CGBitmapFlags.PremultipliedLast | CGBitmapFlags.ByteOrder32Big);
            }
        }

        [Fact]
        public void PathRectangleAndTextAreDrawnOntoTheBitmap()
        {
            using (var context = NewContext())
            {
                context.SetStrokeColor(1f, 0f, 0f, 1f);
                context.SetLineWidth(4);
                context.MoveTo(5, 10);
                // A red stroke 4 wide along y = 10 covers y 8 to 12, so (25,10) is red and (25,16)
                // lies outside it.
                context.AddLineToPoint(45, 10);
                context.StrokePath();

                context.SetFillColor(0f, 0f, 1f, 1f);
                // The rectangle spans x 60 to 90 and y 5 to 25, so (75,15) is inside it, while
                // (55,15) falls in the gap between the line's end at x 45 and the rectangle.
                context.FillRect(new CGRect(60, 5, 30, 20));

                // Pure green at full alpha equals Color.Lime, not Color.Green, which is why the
                // count below compares against Lime.
                context.SetFillColor(0f, 1f, 0f, 1f);
                context.TextPosition = new CGPoint(5, 25);
                using (var font = new CTFont(FontFamily.GenericSansSerif, 24))
                using (var text = new NSAttributedString("HH", new CTStringAttributes { Font = font }))
                using (var line = new CTLine(text))
                {
                    line.Draw(context);
                }

                var bitmap = (Bitmap)context.ToImage().Image;
                Assert.Equal(Color.Red.ToArgb(), bitmap.GetPixel(25, 10).ToArgb());
                Assert.Equal(0, bitmap.GetPixel(25, 16).A);
                Assert.Equal(Color.Blue.ToArgb(), bitmap.GetPixel(75, 15).ToArgb());
                Assert.Equal(0, bitmap.GetPixel(55, 15).A);

                // Only exact lime pixels count, so antialiased glyph edges are left out; more than
                // 30 of them shows the glyphs were drawn, and (2,40), left of the text start at x
                // 5, must stay empty.
                var textPixels = 0;
                for (var x = 0; x < 60; x++)
                    for (var y = 20; y < 60; y++)
                        if (bitmap.GetPixel(x, y).ToArgb() == Color.Lime.ToArgb())
                            textPixels++;
                Assert.True(textPixels > 30, "text pixels: " + textPixels);
                Assert.Equal(0, bitmap.GetPixel(2, 40).A);
            }
        }

        [Fact]
        public void ArcInARectangleRunsTheSameWayAsAnArcAboutItsCentre()
        {
            using (var context = NewContext())
            {
                context.SetStrokeColor(1f, 0f, 0f, 1f);
                context.SetLineWidth(4);
                // The rectangle gives centre (30,30) and radius 20, so angle 0 is at (50,30) and a
                // quarter turn ends at (30,50).
                context.AddArc(new CGRect(10, 10, 40, 40), 0, (float)(System.Math.PI / 2), false);
                context.StrokePath();

                // Not clockwise, as about a centre, runs from the right through the lower right to the bottom.
                var bitmap = (Bitmap)context.ToImage().Image;
                // (44,44) is about 19.8 from the centre, inside the stroke, while (30,10), the top
                // of the circle, must not be painted.
                Assert.Equal(Color.Red.ToArgb(), bitmap.GetPixel(44, 44).ToArgb());
                Assert.Equal(0, bitmap.GetPixel(30, 10).A);
            }
        }

        [Fact]
        public void LineAfterAnArcInARectangleStartsWhereTheArcEnds()
        {
            using (var context = NewContext())
            {
                context.SetStrokeColor(1f, 0f, 0f, 1f);
                context.SetLineWidth(4);
                context.AddArc(new CGRect(10, 10, 40, 40), 0, (float)(System.Math.PI / 2), false);
                // The segment runs straight down from the arc's end at (30,50) to (30,58), so
                // (30,55) is red, and (15,27), off both the arc and that segment, must stay clear.
                context.AddLineToPoint(30, 58);
                context.StrokePath();

                var bitmap = (Bitmap)context.ToImage().Image;
                Assert.Equal(Color.Red.ToArgb(), bitmap.GetPixel(30, 55).ToArgb());
                Assert.Equal(0, bitmap.GetPixel(15, 27).A);
            }
        }

        [Fact]
        public void RestoreStateUndoesTranslationAndColour()
        {
            using (var context = NewContext())
            {
                context.SetFillColor(1f, 0f, 0f, 1f);
                // SaveState records the red fill and the untranslated transform; the blue
                // rectangle drawn after translating lands at x 50 to 60 and y 30 to 40, and once
                // RestoreState has run, the same rectangle falls at the origin in red.
                context.SaveState();
                context.TranslateCTM(50, 30);
                context.SetFillColor(0f, 0f, 1f, 1f);
                context.FillRect(new CGRect(0, 0, 10, 10));
                context.RestoreState();
                context.FillRect(new CGRect(0, 0, 10, 10));

                var bitmap = (Bitmap)context.ToImage().Image;
                Assert.Equal(Color.Blue.ToArgb(), bitmap.GetPixel(55, 35).ToArgb());
                Assert.Equal(Color.Red.ToArgb(), bitmap.GetPixel(5, 5).ToArgb());
            }
        }
    }
}
