using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace PRITEDEX.Freedom.Drawing
{
    /// <summary>
    /// Framing of a picture for a printout: finding and cropping to its content, a frame and an
    /// outline drawn on it, and a drop shadow behind it.
    /// </summary>
    public static class BitmapProcessing
    {
        /// <summary>
        /// The smallest rectangle holding every pixel that differs from the background colour by
        /// more than the tolerance in any channel; the whole bitmap when every pixel is background.
        /// </summary>
        public static Rectangle FindEdges(Bitmap bitmap, Color background, int tolerance)
        {
            int left = bitmap.Width, top = bitmap.Height, right = -1, bottom = -1;
            for (int y = 0; y < bitmap.Height; y++)
            {
                for (int x = 0; x < bitmap.Width; x++)
                {
                    Color pixel = bitmap.GetPixel(x, y);
                    if (Math.Abs(pixel.R - background.R) > tolerance || Math.Abs(pixel.G - background.G) > tolerance || Math.Abs(pixel.B - background.B) > tolerance)
                    {
                        left = Math.Min(left, x);
                        top = Math.Min(top, y);
                        right = Math.Max(right, x);
                        bottom = Math.Max(bottom, y);
                    }
                }
            }

            if (right < 0)
                return new Rectangle(0, 0, bitmap.Width, bitmap.Height);

            return Rectangle.FromLTRB(left, top, right + 1, bottom + 1);
        }

        /// <summary>
        /// A new bitmap of the given part.
        /// </summary>
        public static Bitmap Crop(Bitmap bitmap, Rectangle bounds)
        {
            var cropped = new Bitmap(bounds.Width, bounds.Height);
            using (Graphics graphics = Graphics.FromImage(cropped))
            {
                graphics.DrawImage(bitmap, new Rectangle(0, 0, bounds.Width, bounds.Height), bounds, GraphicsUnit.Pixel);
            }
            return cropped;
        }

        /// <summary>
        /// Paints a frame of the given width inside the bitmap's edges.
        /// </summary>
        public static void FrameImage(Bitmap bitmap, int frameWidth, Brush brush)
        {
            using (Graphics graphics = Graphics.FromImage(bitmap))
            {
                graphics.FillRectangle(brush, 0, 0, bitmap.Width, frameWidth);
                graphics.FillRectangle(brush, 0, bitmap.Height - frameWidth, bitmap.Width, frameWidth);
                graphics.FillRectangle(brush, 0, frameWidth, frameWidth, bitmap.Height - 2 * frameWidth);
                graphics.FillRectangle(brush, bitmap.Width - frameWidth, frameWidth, frameWidth, bitmap.Height - 2 * frameWidth);
            }
        }

        /// <summary>
        /// Draws a line of the given colour and width along the bitmap's edges.
        /// </summary>
        public static void DrawOutlineAroundBitmap(Bitmap bitmap, Color colour, float width)
        {
            using (Graphics graphics = Graphics.FromImage(bitmap))
            using (var pen = new Pen(colour, width) { Alignment = PenAlignment.Inset })
            {
                graphics.DrawRectangle(pen, 0, 0, bitmap.Width - 1, bitmap.Height - 1);
            }
        }

        /// <summary>
        /// A new bitmap, larger by the offsets, with the picture over a grey shadow shifted by them.
        /// </summary>
        public static Bitmap DropShadowBitmap(Bitmap bitmap, int offsetX, int offsetY)
        {
            var shadowed = new Bitmap(bitmap.Width + offsetX, bitmap.Height + offsetY);
            using (Graphics graphics = Graphics.FromImage(shadowed))
            using (var shadow = new SolidBrush(Color.FromArgb(96, 0, 0, 0)))
            {
                graphics.FillRectangle(shadow, offsetX, offsetY, bitmap.Width, bitmap.Height);
                graphics.DrawImage(bitmap, 0, 0, bitmap.Width, bitmap.Height);
            }
            return shadowed;
        }
    }
}
