/*
 * Measures and draws strings on a CGContext by handing the work to the System.Drawing Graphics the
 * context exposes. Fonts come from FontCache by size, or from a CTFont's underlying GDI font.
 * Measuring and drawing share one correction of a sixth of the font's line height: measured
 * heights shrink by it, and draw points move left by it and up by half of it, e.g. an 18-pixel
 * line height gives 3 and 1.5. DrawMeasuredString measures first, lets a callback choose the point
 * from that rectangle, then draws there.
 */
using System;
using System.Drawing;

using Garvelin.Core;

using CoreGraphics;
using CoreText;

using Graphic = CoreGraphics.CGImage;

namespace Garvelin.OSX.Graphics
{
	public static class CoreGraphicsHelper
	{
		/// <summary>
		/// The matrix keeps x and negates y in text space, which mirrors glyphs vertically relative
		/// to the context's user space.
		/// </summary>
		public static void SetupTextMatrixUpright(CGContext context)
		{
			context.TextMatrix = new CGAffineTransform(
				1, 0, 
				0, -1, 
				0, 0);
		}

        public static CGRect MeasureString(this CGContext context, int fontSize, string str)
        {
            var fontDef = FontCache.GetDefaultFont(fontSize);

            return MeasureGdiString(context.Graphics, fontDef.Font, str);
        }

        public static CGRect MeasureBoldString(CGContext context, int fontSize, string str)
        {
            var fontDef = FontCache.GetDefaultBoldFont(fontSize);

            return MeasureGdiString(context.Graphics, fontDef.Font, str);
        }

		public static CGRect MeasureString(CGContext context, CTFont font, string str)
		{
			return MeasureGdiString(context.Graphics, font.Font, str);
		}

		/// <summary>
		/// GenericTypographic leaves out the extra padding GDI+ otherwise adds, and 10000 is the
		/// wrap width, so ordinary single-line text is measured on one line; the returned rectangle
		/// always starts at (0,0).
		/// </summary>
		private static CGRect MeasureGdiString(System.Drawing.Graphics graphics, System.Drawing.Font f, string str)
		{
			var fontSize = f.GetHeight(graphics);
            float CORRECTION = fontSize / 6f;

            var size = graphics.MeasureString(str, f, 10000, StringFormat.GenericTypographic);

            return new CGRect(0, 0, size.Width, size.Height - CORRECTION);
		}

        public static void DrawString(this CGContext context, int fontSize, CGColor colour, CGPoint point, string str)
        {
            var fontDef = FontCache.GetDefaultFont(fontSize);

            DrawGdiString(context.Graphics, fontDef.Font, colour.ToGdiColour(), point, str);
        }

        public static void DrawBoldString(CGContext context, int fontSize, CGColor colour, CGPoint point, string str)
        {
            var fontDef = FontCache.GetDefaultBoldFont(fontSize);

            DrawGdiString(context.Graphics, fontDef.Font, colour.ToGdiColour(), point, str);
        }

		public static void DrawString(CGContext context, CTFont font, CGColor colour, CGPoint point, string str)
		{
			DrawGdiString(context.Graphics, font.Font, colour.ToGdiColour(), point, str);
		}

        /// <summary>
        /// Overloads without a colour argument draw in the context's current fill colour.
        /// </summary>
        public static void DrawString(CGContext context, int fontSize, CGPoint point, string str)
        {
            DrawString(context, fontSize, context.FillColor, point, str);
        }

		public static void DrawBoldString(CGContext context, int fontSize, CGPoint point, string str)
		{
			DrawBoldString(context, fontSize, context.FillColor, point, str);
		}

		public static void DrawString(CGContext context, CTFont font, CGPoint point, string str)
		{
			DrawGdiString(context.Graphics, font.Font, context.FillColor.ToGdiColour(), point, str);
		}

		/// <summary>
		/// A new SolidBrush is created for each call and disposed as soon as the string has been
		/// drawn.
		/// </summary>
		private static void DrawGdiString(System.Drawing.Graphics graphics, System.Drawing.Font f, System.Drawing.Color colour, CGPoint point, string str)
		{
			var fontSize = f.GetHeight(graphics);
			float CORRECTION = fontSize / 6f;

			PointF pText = new PointF((float)point.X - CORRECTION, (float)point.Y - CORRECTION/2f);

			using (var b = new SolidBrush(colour))
			{
				graphics.DrawString(str, f, b, pText);
			}
		}

		public static void DrawMeasuredString(CGContext context, int fontSize, 
            string str, Func<CGRect, CGPoint> getDrawPoint)
		{
			DrawMeasuredString(context, FontCache.GetDefaultFont(fontSize), str, getDrawPoint);
		}

        public static void DrawBoldMeasuredString(CGContext context, int fontSize,
            string str, Func<CGRect, CGPoint> getDrawPoint)
		{
			DrawMeasuredString(context, FontCache.GetDefaultBoldFont(fontSize), str, getDrawPoint);
		}

        /// <summary>
        /// Bold fonts are measured through MeasureBoldString, which looks up the cache's default
        /// bold font at the size truncated to an int (12.5 becomes 12); other fonts are measured as
        /// given. Drawing always uses the given font.
        /// </summary>
        private static void DrawMeasuredString(CGContext context, CTFont font,
            string str, Func<CGRect, CGPoint> getDrawPoint)
        {
            CGRect iPhoneSize;
            if (font.Style == FontStyle.Bold)
            {
                iPhoneSize = MeasureBoldString(context, (int)font.Size, str);
            }
            else
            {
                iPhoneSize = MeasureString(context, font, str);
            }

            var point = getDrawPoint(iPhoneSize);

            DrawString(context, font, point, str);
        }

        public static void DrawImageUpright(CGContext context, CGImage image, CGRect rect)
        {
            context.DrawImage(rect, image);
        }
	}

	/// <summary>
	/// Its constructor and Dispose take no action, so wrapping drawing in it leaves the context
	/// unchanged.
	/// </summary>
	public class CoreGraphicsTextTransform : IDisposable
	{
		public CoreGraphicsTextTransform(CGContext context, nfloat offset)
		{
			
		}

		public void Dispose()
		{
			
		}
	}
}
