/*
 * Draws an attributed string's line of text onto a CGContext. It turns the text into a GDI+ path,
 * fills the path with the context's fill color, and also outlines it when the attributes set a
 * stroke width.
 */
using System;
using System.Drawing;
using CoreGraphics;
using Foundation;

namespace CoreText
{
	/// <summary>
	/// ct line.
	/// </summary>
	public class CTLine : IDisposable
	{
		private readonly NSAttributedString _attributedString;

		public CTLine (NSAttributedString attributedString)
		{
			_attributedString = attributedString;
		}

        public void Dispose()
        {
            
        }

        public void Draw(CGContext context)
        {
            context.Graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
            var path = new System.Drawing.Drawing2D.GraphicsPath();
            FontFamily fontFamily = new FontFamily("Arial");
            // The glyphs always come from Arial in style 1, which is FontStyle.Bold, starting at
            // context.TextPosition. The em size converts the attribute font's Size from points to
            // device pixels, so 12 at a DpiY of 96 gives 16.
            path.AddString(_attributedString.Line, fontFamily, 1, (context.Graphics.DpiY * _attributedString.Attributes.Font.Size) / 72, (PointF)(context.TextPosition), new StringFormat());
            context.Graphics.FillPath(new System.Drawing.SolidBrush(context.FillColor.ToGdiColour()), path);

            // Any nonzero width draws the outline, including a negative one, using the attribute
            // stroke color.
            if (_attributedString.Attributes.StrokeWidth != 0f)
            {
                using (var pen = new System.Drawing.Pen(_attributedString.Attributes.StrokeColor.ToGdiColour(), _attributedString.Attributes.StrokeWidth))
                {
                    pen.Alignment = System.Drawing.Drawing2D.PenAlignment.Outset;
                    context.Graphics.DrawPath(pen, path);
                }
            }
        }
    }
}
