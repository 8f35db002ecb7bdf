/*
 * Builds and transforms images by working on the System.Drawing bitmaps behind CGImage and UIImage
 * wrappers. Most methods pull the bitmap out through Image or CGImage.Image, redraw it into a new
 * Bitmap with a GDI+ ColorMatrix, a scaled DrawImage or a raw byte pass, and wrap the result
 * again. ColorTint does the per-pixel recolouring for the colourise methods. DropShadowHelper
 * builds a blurred silhouette that DropShadow draws the original over. The remaining methods draw
 * through UIGraphics image contexts or a CGContext, for hatch patterns, numbered markers and an
 * arrow path.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

using CoreGraphics;

using Foundation;

using UIKit;

using Image = CoreGraphics.CGImage;

namespace Garvelin.OSX.Graphics
{
	public static class ImageUtilities
	{
		/// <summary>
		/// Image.FromFile keeps its file open until disposed, so the pixels are copied into a
		/// separate Bitmap first; the file can then be released when the using block ends while the
		/// copy lives on in the returned UIImage.
		/// </summary>
		public static UIImage LoadImageIntoMemory(string path)
		{
            using (var img = System.Drawing.Image.FromFile(path)) {
                var bitmap = new System.Drawing.Bitmap(img);
                return new UIImage(new Image(bitmap));
            }
		}

        /// <summary>
        /// Runs two GDI+ passes. GDI+ multiplies the row vector [R G B A 1] by the matrix, so row n
        /// holds the weights of input channel n. The first pass sets red, green and blue to 0.3·R +
        /// 1·G + 0.11·B, clamped to the channel range; the second scales the three channels by r, g
        /// and b. Example: pixel (100,100,100) becomes 141 in all three, then with r=1, g=0.5, b=0
        /// ends near (141, 70, 0). Alpha passes through both.
        /// </summary>
        public static UIImage ColourMatrix(Image sourceImage, float r, float g, float b, float scale = 1)
        {
            var greyMatrix = new ColorMatrix(
                new[]{
                    new[]{0.3f, 0.3f, 0.3f, 0, 0},
                    new[]{1f,   1f,   1f,   0, 0},
                    new[]{0.11f, 0.11f, 0.11f, 0,  0},
                    new[]{0f  , 0f,    0f,   1, 0},
                    new[]{0f,   0f,    0f,    0, 1}});

            var colourMatrix = new ColorMatrix(
                new[]{
                    new[]{r, 0, 0, 0, 0},
                    new[]{0, g, 0, 0, 0},
                    new[]{0, 0, b, 0, 0},
                    new[]{0f, 0f, 0f, 1, 0},
                    new[]{0f,   0f,    0f,    0, 1}});
            

            // The cast requires the wrapped image to be a System.Drawing Bitmap; any other type
            // throws InvalidCastException here.
            var bitmap = (System.Drawing.Bitmap)sourceImage.Image;

            var ia = new ImageAttributes();
            ia.SetColorMatrix(greyMatrix); //Set the Color Matrix for the ImageAttributes

            var processedBitmap = new Bitmap(bitmap.Width, bitmap.Height);
            System.Drawing.Graphics processedGraphics = System.Drawing.Graphics.FromImage(processedBitmap);
            Rectangle rectangle = new Rectangle(0, 0, bitmap.Width, bitmap.Height);
            processedGraphics.DrawImage(bitmap, rectangle, 0, 0, bitmap.Width, bitmap.Height, GraphicsUnit.Pixel, ia); //Draw the image onto new bitmap using our settings from the ImageAttributes

            // The same ImageAttributes is reused for the second pass, so only the matrix changes,
            // and the greyed bitmap is the input.
            ia.SetColorMatrix(colourMatrix);

            var finalBitmap = new Bitmap(bitmap.Width, bitmap.Height);
            var finalGraphics = System.Drawing.Graphics.FromImage(finalBitmap);
            finalGraphics.DrawImage(processedBitmap, rectangle, 0, 0, bitmap.Width, bitmap.Height, GraphicsUnit.Pixel, ia);

            return new UIImage(new Image(finalBitmap));
        }

        /// <summary>
        /// Only the alpha diagonal entry differs from identity, so colours stay the same and alpha
        /// is multiplied by a. For example, a = 0.5 turns a fully opaque pixel about half
        /// transparent, and a = 0 makes the whole image invisible.
        /// </summary>
        public static UIImage AdjustAlpha(this Image sourceImage, float a, float scale = 1)
        {
            var colourMatrix = new ColorMatrix(
                new[]{
                    new[]{1f, 0, 0, 0, 0},
                    new[]{0, 1f, 0, 0, 0},
                    new[]{0, 0, 1f, 0, 0},
                    new[]{0f, 0f, 0f, a, 0},
                    new[]{0f,   0f,    0f,    0, 1}});


            var bitmap = (System.Drawing.Bitmap)sourceImage.Image;

            var ia = new ImageAttributes();

            ia.SetColorMatrix(colourMatrix);

            var finalBitmap = new Bitmap(bitmap.Width, bitmap.Height);
            var finalGraphics = System.Drawing.Graphics.FromImage(finalBitmap);
            var rectangle = new Rectangle(0, 0, bitmap.Width, bitmap.Height);

            finalGraphics.DrawImage(bitmap, rectangle , 0, 0, bitmap.Width, bitmap.Height, GraphicsUnit.Pixel, ia);

            return new UIImage(new Image(finalBitmap));
        }

        /// <summary>
        /// With -1 on the colour diagonal and 1 in the translation row, each colour channel becomes
        /// 1 minus its value on GDI+'s 0–1 scale, so red 200 becomes 55; alpha is copied unchanged.
        /// </summary>
        public static Image InvertImage(Image source)
        {
            var copyBitmap = new Bitmap(source.Width, source.Height);
            var gfx = System.Drawing.Graphics.FromImage(copyBitmap);
            var cm = new ColorMatrix(
                new[]{
                    new[]{-1f, 0, 0, 0, 0},
                    new[]{0, -1f, 0, 0, 0},
                    new[]{0, 0, -1f, 0, 0},
                    new[]{0, 0, 0, 1f, 0},
                    new[]{1f, 1, 1, 0, 1}});

            var attris = new ImageAttributes();
            attris.SetColorMatrix(cm);


            var destRect = new Rectangle(0, 0, source.Width, source.Height);
            gfx.DrawImage(source.Image, destRect, 0, 0, source.Width, source.Height, GraphicsUnit.Pixel, attris);
            // The Graphics is disposed before the bitmap is wrapped, so all drawing has finished
            // by the time it is returned.
            gfx.Dispose();

            return new Image(copyBitmap);
        }

        /// <summary>
        /// The target size is truncated to whole pixels (99.7 gives 99), and the source is
        /// stretched into it with high-quality bicubic interpolation and compositing.
        /// </summary>
        public static UIImage Resize(this UIImage image, bool opaque, float width, float height)
        {
            var copyBitmap = new Bitmap((int)width, (int)height);
            var gfx = System.Drawing.Graphics.FromImage(copyBitmap);

            gfx.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
            gfx.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;

            gfx.DrawImage(image.CGImage.Image, new Rectangle(0, 0, (int)width, (int)height));


            return new UIImage(new Image(copyBitmap));
        }

        public static UIImage Resize(this Image image, bool opaque, float width, float height, bool verticalFlip)
        {
            var copyBitmap = new Bitmap((int)width, (int)height);
            var gfx = System.Drawing.Graphics.FromImage(copyBitmap);

            gfx.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
            gfx.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;

            gfx.DrawImage(image.Image, new Rectangle(0, 0, (int)width, (int)height));

            if (verticalFlip)
            {
                // Rotate180FlipX is the same transform as a flip about the horizontal axis, so
                // this turns the resized image upside down without mirroring it left to right.
                copyBitmap.RotateFlip(RotateFlipType.Rotate180FlipX);
            }

            return new UIImage(new Image(copyBitmap));
        }

		public static string GetFilenameScale(this nfloat scale)
		{
			return "";
		}

		public static UIImage InvertImage(UIImage icon)
		{
			return icon;
		}

        /// <summary>
        /// Tints every pixel whose alpha is above zero, scaling r, g and b from 0–1 to 0–255 and
        /// passing them in ColorTint's blue, green, red order; fully transparent pixels keep their
        /// bytes. Example: r=1, g=0.5, b=0 gives red 255, green 127 and blue 0 on each visible
        /// pixel.
        /// </summary>
        public static UIImage ColourMatrix2(Image sourceImage, float r, float g, float b, float scale)
        {
            return new UIImage(new Image(ColorTint((Bitmap)sourceImage.Image, b * 255, g * 255, r * 255,
                             (ra, ga, ba, aa) => aa > 0)));
        }

        public static UIImage CreateEmptyImage(float width, float height)
        {
            return CreateEmptyImage(width, height, false);
        }

        /// <summary>
        /// Opens a bitmap image context at scale 1 and takes its image before anything is drawn.
        /// The begin, get, end order matters because GetImageFromCurrentImageContext reads
        /// whichever context is current.
        /// </summary>
        public static UIImage CreateEmptyImage(float width, float height, bool opaque)
        {
            UIGraphics.BeginImageContextWithOptions(new CGSize(width, height), opaque, 1);
            var result = UIGraphics.GetImageFromCurrentImageContext();
            UIGraphics.EndImageContext();

            return result;
        }
		/// <summary>
		/// Same tint as ColourMatrix2, but the source is first redrawn into a bitmap half the
		/// UIImage's reported size in each dimension, so a 64×48 image gives a 32×24 result.
		/// </summary>
		public static UIImage ColouriseImage(UIImage sourceImage, float r, float g, float b, float scale)
		{
			return new UIImage(new Image(ColorTint(new Bitmap(sourceImage.CGImage.Image, 
				                 new System.Drawing.Size((int)(sourceImage.Size.Width / 2),
					                 (int)(sourceImage.Size.Height / 2))), b * 255, g * 255, r * 255,
                             (ra, ga, ba, aa) => aa > 0)));
		}

		/// <summary>
		/// With radius 1, CreateShadow returns a canvas 4 pixels wider and taller holding the
		/// blurred silhouette at 75% opacity, drawn 2 pixels in from the top and left. Drawing the
		/// original unscaled at (0,0) places it over the top-left, so the shadow shows 2 pixels
		/// down and to the right.
		/// </summary>
		public static UIImage DropShadow(UIImage image, float scale)
		{
			var result = DropShadowHelper.CreateShadow((Bitmap)image.CGImage.Image, 1, 0.75f);
			using (var gfx = System.Drawing.Graphics.FromImage(result))
			{
				gfx.DrawImageUnscaled(image.CGImage.Image, 0, 0);
			}
			return new UIImage(new Image(result));
		}

		/// <summary>
		/// Copies the pixels into a managed buffer, rewrites the colour bytes of each pixel the
		/// predicate accepts, and copies the buffer into a new bitmap of the same size; alpha bytes
		/// are never changed. The source is unlocked before the loop, so only the copy is edited.
		/// </summary>
		static Bitmap ColorTint(Bitmap sourceBitmap, float blueTint, float greenTint, float redTint, Func<byte, byte, byte, byte, bool> shouldReplace)
		{
			// Locking as Format32bppArgb makes GDI+ supply 4 bytes per pixel whatever the source
			// format. In memory these are blue, green, red, alpha, which is the order the loop
			// reads.
			var sourceData = sourceBitmap.LockBits(new Rectangle(0, 0, sourceBitmap.Width, sourceBitmap.Height),
				ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);

			var pixelBuffer = new byte[sourceData.Stride * sourceData.Height];

			Marshal.Copy(sourceData.Scan0, pixelBuffer, 0, pixelBuffer.Length);

			sourceBitmap.UnlockBits(sourceData);

			float blue = 0;
			float green = 0;
			float red = 0;

			for (int k = 0; k + 3 < pixelBuffer.Length; k += 4)
			{
				var b = pixelBuffer[k];
				var g = pixelBuffer[k + 1];
				var r = pixelBuffer[k + 2];
				var a = pixelBuffer[k + 3];

				if (shouldReplace(r, g, b, a))
				{
					blue = blueTint;
					green = greenTint;
					red = redTint;

					// Tints above 255 are clamped, so a tint of 300 is written as 255.
					if (blue > 255)
					{ blue = 255; }

					if (green > 255)
					{ green = 255; }

					if (red > 255)
					{ red = 255; }

					pixelBuffer[k] = (byte)blue;
					pixelBuffer[k + 1] = (byte)green;
					pixelBuffer[k + 2] = (byte)red;
				}
			}

			// A new Bitmap(width, height) is 32bpp ARGB by default and has the same width, so its
			// stride matches the buffer and one block copy fills it.
			var resultBitmap = new Bitmap(sourceBitmap.Width, sourceBitmap.Height);

			var resultData = resultBitmap.LockBits(new Rectangle(0, 0, resultBitmap.Width, resultBitmap.Height),
				ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);

			Marshal.Copy(pixelBuffer, 0, resultData.Scan0, pixelBuffer.Length);

			resultBitmap.UnlockBits(resultData);

			return resultBitmap;
		}

		/// <summary>
		/// Scaling is left to the Bitmap(Image, Size) constructor, so unlike Resize no
		/// interpolation or compositing mode is set; sizes are truncated to whole pixels.
		/// </summary>
		public static UIImage ResizeImage(this UIImage image, bool opaque, float width, float height)
		{
			return new UIImage(new Image(new Bitmap(image.CGImage.Image, new System.Drawing.Size((int)width, (int)height))));
		}

        /// <summary>
        /// Makes the context's fill a tiled pattern in which each cellSize×cellSize cell holds
        /// lines of lineWidth in the given colour. The pattern colour space has to be set on the
        /// context before SetFillPattern, because a pattern fill is only accepted in a pattern
        /// colour space.
        /// </summary>
        public static void SetPolygonHatchStyle(CGContext context, UIColor color, FillHatchStyle style, float lineWidth = 2f, float cellSize = 12f, float phaseX = 0, float phaseY = 0)
        {
            var bounds = new RectangleF(0, 0, cellSize, cellSize);
            // A pattern colour space with no base space is for coloured patterns, where the cell
            // supplies its own colours; this matches the true isColored flag passed to CGPattern
            // below.
            using (var colourSpace = CGColorSpace.CreatePattern(null))
			{
	            context.SetFillColorSpace(colourSpace);

	            // The callback captures color, lineWidth, style and cellSize, and can run when a
	            // shape is later filled, after this method has returned.
	            CGPattern.DrawPattern drawPattern = ctx => {
	                ctx.SetStrokeColor(color.CGColor);
	                ctx.SetLineWidth(lineWidth);
	                switch (style)
	                {
	                    case FillHatchStyle.Horizontal:
	                        ctx.MoveTo(0, cellSize / 2);
	                        ctx.AddLineToPoint(cellSize, cellSize / 2);
	                        ctx.StrokePath();
	                        break;
	                    case FillHatchStyle.Vertical:
	                        ctx.MoveTo(cellSize / 2, 0 );
	                        ctx.AddLineToPoint(cellSize / 2, cellSize);
	                        ctx.StrokePath();
	                        break;
	                    // ForwardDiagonal runs from (0, cellSize) to (cellSize, 0) and
	                    // BackwardDiagonal from (0,0) to (cellSize, cellSize); LargeGrid and
	                    // DiagonalCross stroke two lines per cell.
	                    case FillHatchStyle.ForwardDiagonal:
	                        ctx.MoveTo(0, cellSize );
	                        ctx.AddLineToPoint(cellSize, 0);
	                        ctx.StrokePath();
	                        break;
	                    case FillHatchStyle.BackwardDiagonal:
	                        ctx.MoveTo(0, 0);
	                        ctx.AddLineToPoint(cellSize, cellSize);
	                        ctx.StrokePath();
	                        break;
	                    case FillHatchStyle.LargeGrid:
	                        ctx.MoveTo(0, cellSize / 2);
	                        ctx.AddLineToPoint(cellSize, cellSize / 2);
	                        ctx.StrokePath();

	                        ctx.MoveTo(cellSize / 2, 0);
	                        ctx.AddLineToPoint(cellSize / 2, cellSize);
	                        ctx.StrokePath();
	                        break;
	                    case FillHatchStyle.DiagonalCross:
	                        ctx.MoveTo(0, 0);
	                        ctx.AddLineToPoint(cellSize, cellSize);
	                        ctx.StrokePath();
	                        ctx.MoveTo(0, cellSize);
	                        ctx.AddLineToPoint(cellSize, 0);
	                        ctx.StrokePath();
	                        break;
	                    // None and any unlisted style draw nothing, so every cell stays empty and
	                    // a fill with this pattern paints nothing.
	                    case FillHatchStyle.None:
	                        break;
	                    default:
	                        break;
	                }
	            };
	            

	            // The pattern bounds equal the cell and both steps are cellSize, so cells meet
	            // edge to edge. The single component 1 is the alpha for a coloured pattern, and
	            // the phase shifts where tiling starts: phaseX = 6 with cellSize 12 moves the
	            // lines by half a cell.
	            using (var pattern = new CGPattern(bounds, CGAffineTransform.MakeIdentity(), cellSize, cellSize, CGPatternTiling.NoDistortion, true, drawPattern))
	            {
	                context.SetFillPattern(pattern, new nfloat[] { 1 });
	                context.SetPatternPhase(new CGSize(phaseX, phaseY));
	            }                
            }
        }

        /// <summary>
        /// Draws a filled circle inset by margin on every side. When number is non-empty, it
        /// centres the number in bold size 24 over the circle in a contrasting colour. Example:
        /// size 40×40 with margin 4 gives a 32×32 circle at (4,4).
        /// </summary>
        public static UIImage NumberPoiIcon(string number, UIColor colour, CGSize size, float margin)
        {
            var topLeft = new CGPoint(margin, margin);
            var rect = new CGRect(margin, margin, size.Width - 2 * margin, size.Height - 2 * margin);

            UIGraphics.BeginImageContext(size);
            var context = UIGraphics.GetCurrentContext();

            context.SetFillColor(colour.CGColor);
            context.FillEllipseInRect(rect);


            if (!string.IsNullOrEmpty(number))
            {
                // Weights the first three colour components by 0.2126, 0.7152 and 0.0722 (relative
                // luminance) and picks dark text above 0.5, near-white text otherwise. This needs
                // an RGB colour with at least three components. Example: yellow (1,1,0) scores
                // about 0.93, so it gets dark text.
                if (colour.CGColor.Components[0] * 0.2126f + colour.CGColor.Components[1] * 0.7152f + colour.CGColor.Components[2] * 0.0722f > 0.5)
                {
                    context.SetFillColor(0, 0, 0.1f, 1);
                }
                else
                {
                    context.SetFillColor(0.9f, 1, 1, 1);
                }

                // This measured height only feeds CoreGraphicsTextTransform; placement uses the
                // measurement taken again inside DrawBoldMeasuredString.
                var textSize = CoreGraphicsHelper.MeasureBoldString(context, 24, number);
                var oldHeight = textSize.Height;

                using (new CoreGraphicsTextTransform(context, oldHeight))
                {
                    // The callback receives the measured text rectangle and returns the point that
                    // centres it in the circle: with the circle 32 wide and text 20 wide, x = 4 +
                    // (32 − 20)/2 = 10.
                    CoreGraphicsHelper.DrawBoldMeasuredString(context, 24, number, 
                        rText => 
                    {
                        return new CGPoint(
                            topLeft.X + ((rect.Width - rText.Width) / 2),
                            topLeft.Y + ((rect.Height - rText.Height) / 2));
                    });
                }

            }

            // The image has to be taken before EndImageContext, which removes the context.
            var image = UIGraphics.GetImageFromCurrentImageContext();
            UIGraphics.EndImageContext();

            return image;
        }

        /// <summary>
        /// Gets the icon direction indicator path.
        /// </summary>
        /// <returns>The icon direction indicator path.</returns>
        /// <param name="width">Width.</param>
        /// <param name="height">Height.</param>
        /// <param name="dir">Dir.</param>
        public static CGPath GetIconDirectionIndicatorPath(nfloat width, nfloat height, nfloat dir)
        {
            // The arc radius is 85% of half the larger dimension, so 40×30 gives len = 17, and the
            // tip is placed at (0, −1.75·len) = (0, −29.75).
            var len = (float)Math.Max(width, height) / 2 * 0.85f;

            // Angle step between arc points in radians, about 0.214; the arc covers −0.75 to 0.75
            // radians either side of the negative y axis.
            var arrowHalfWidthRad = 3f / 14;

            var start = -3f / 4 + arrowHalfWidthRad;

            var startX = len * (float)Math.Sin(start);
            var startY = len * (float)Math.Cos(start);

            var path = new CGPath();
            // Arc points are x = len·sin θ, y = −len·cos θ, so θ = 0 lies at (0, −len), straight
            // towards the tip. The path runs from the tip to the arc start, along the arc and back
            // to the tip, giving an arrowhead whose base is a circular arc; the first loop pass
            // adds the start point again.
            path.MoveToPoint(0, -len * 1.75f);
            path.AddLineToPoint(startX, -startY);
            
            // θ starts at −0.75 + 3/14 ≈ −0.536 and grows by 3/14; float accumulation decides
            // whether a final point at exactly 0.75 is included, and the closing line to the tip
            // follows either way.
            for (; start <= 3f / 4; start += arrowHalfWidthRad)
            {
                var x = len * (float)Math.Sin(start);
                var y = len * (float)Math.Cos(start);
                path.AddLineToPoint(x, -y);
            }
            path.AddLineToPoint(0, -len * 1.75f);

            return path;
        }
	}

    /// <summary>
    /// Builds a soft shadow from a bitmap's alpha channel; CHANNELS is the 4 bytes per pixel of the
    /// 32bpp ARGB data that BoxBlur steps through.
    /// </summary>
    public static class DropShadowHelper
    {
        private const int CHANNELS = 4;

        /// <summary>
        /// Returns a new bitmap 4×radius larger in each dimension that holds the image's silhouette
        /// after three blur passes; the caller draws the original on top at whatever offset it
        /// chooses.
        /// </summary>
        public static Bitmap CreateShadow(Bitmap bitmap, int radius, float opacity)
        {
            // step 1: copy bitmap (and convert it to a single color)
            var opacityMatrix = new ColorMatrix(
                new float[][] {new float[5],new float[5],new float[5],
                new []{-1, -1, -1, opacity, 0},
                new []{1f, 1f, 1f, 0, 1f}});

            // The matrix ignores input colour. Each output colour channel becomes 1 − alpha, and
            // output alpha becomes opacity × alpha. So an opaque pixel turns black with alpha of
            // opacity (0.75 gives about 191), and a transparent one becomes white with alpha 0.
            var ia = new ImageAttributes();
            ia.SetColorMatrix(opacityMatrix, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);

            // The canvas adds 2×radius on every side, and the silhouette is drawn at (2r, 2r) so
            // the blur can spread past the original edges; radius 1 on a 32×32 image gives a 36×36
            // canvas.
            var shadow = new Bitmap(bitmap.Width + (4 * radius), bitmap.Height + (4 * radius));
            using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(shadow))
            {
                g.DrawImage(bitmap, new Rectangle(2 * radius, 2 * radius, bitmap.Width, bitmap.Height),
                    0, 0, bitmap.Width, bitmap.Height, GraphicsUnit.Pixel, ia);
            }

            // step 2: blur image
            var result = shadow.Clone() as Bitmap;

            // Both bitmaps are locked together because BoxBlur reads one and writes the other in
            // each direction: rows go from shadow into the clone, and columns go back into shadow.
            // The clone only serves as scratch space, which is why shadow is returned after both
            // are unlocked.
            var data1 = shadow.LockBits(new Rectangle(0, 0, shadow.Width, shadow.Height),
                ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
            var data2 = result.LockBits(new Rectangle(0, 0, result.Width, result.Height),
                ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);

            // Three box blurs of radius r−1, r−1 and r approximate a Gaussian. With radius 1, the
            // first two use radius 0, a one-pixel window, which copies the data unchanged.
            BoxBlur(data1, data2, shadow.Width, shadow.Height, radius - 1);
            BoxBlur(data1, data2, shadow.Width, shadow.Height, radius - 1);
            BoxBlur(data1, data2, shadow.Width, shadow.Height, radius);

            shadow.UnlockBits(data1);
            result.UnlockBits(data2);

            return shadow;
        }

        /// <summary>
        /// Separable box blur that keeps a running window sum of len = 2r + 1 samples per channel,
        /// so each output pixel costs one add and one subtract. The row pass reads data1 and writes
        /// data2, then the column pass reads data2 and writes data1. The result therefore ends in
        /// data1, and both buffers must be width×height 32bpp data. Samples past an edge count as
        /// copies of the first or last pixel of that row or column.
        /// </summary>
        static unsafe void BoxBlur(BitmapData data1, BitmapData data2, int width, int height, int radius)
        {
            int len = 2 * radius + 1;
            byte* p1 = (byte*)(void*)data1.Scan0;
            byte* p2 = (byte*)(void*)data2.Scan0;

            int[] sum = new int[CHANNELS];
            int[] L = new int[CHANNELS];
            int[] F = new int[CHANNELS];

            int stride = data1.Stride;
            for (int y = 0; y < height; y++)
            {
                int offset = y * stride;
                int i = offset;
                // ri indexes the pixel r positions ahead of i, the one that enters the window as i
                // advances.
                int ri = offset + radius * CHANNELS;

                // calculate the first pixel
                for (int z = 0; z < CHANNELS; z++)
                {
                    L[z] = p1[offset + z]; // left element
                    F[z] = p1[offset + (width - 1) * CHANNELS + z]; // element which is far away to the right

                    // Example with r = 1 (len 3) and a row starting p0, p1: sum starts at 2·p0 and
                    // the pre-fill adds p0. The first output step adds p1 and removes p0, leaving
                    // p0 + p0 + p1, the replicated edge pixel plus p0 and p1, which is divided by
                    // 3.
                    sum[z] = (radius + 1) * L[z]; // the sum of the mask depends on the left/right element
                }
                // the mask could be partly outside of the bitmap. We need to add the color of 
                // the pixels outside left edge to prevent artifacts

                for (int x = 0; x < radius; x++)
                    for (int z = 0; z < CHANNELS; z++)
                        sum[z] += p1[offset + x * CHANNELS + z];

                // now do the blur using the "cumulative moving average"-method 
                for (int x = 0; x <= radius; x++, ri += CHANNELS, i += CHANNELS)
                    for (int z = 0; z < CHANNELS; z++)
                    {
                        sum[z] += p1[ri + z] - L[z]; // add exactly one pixel and remove exactly one pixel
                        p2[i + z] = (byte)(sum[z] / len); // now calculate the average
                    }

                // From here offset trails i by r + 1 pixels, so p1[offset] is the pixel leaving
                // the window as p1[ri] enters.
                for (int x = radius + 1; x < width - radius; x++, i += CHANNELS, ri += CHANNELS, offset += CHANNELS)
                    for (int z = 0; z < CHANNELS; z++)
                    {
                        sum[z] += p1[ri + z] - p1[offset + z];
                        p2[i + z] = (byte)(sum[z] / len);
                    }

                // the last radius elements are special because we cannot add exactly one pixel and remove exactly one pixel.  :-/
                for (int x = width - radius; x < width; x++, i += CHANNELS, offset += CHANNELS)
                    for (int z = 0; z < CHANNELS; z++)
                    {
                        // No pixel is left to enter near the right edge, so the far-right pixel F
                        // stands in for each missing one.
                        sum[z] += F[z] - p1[offset + z];
                        p2[i + z] = (byte)(sum[z] / len);
                    }
            }

            // Column pass: the same algorithm with stride as the step between neighbours, reading
            // the row-blurred data2 and writing back into data1.
            stride = data2.Stride;
            for (int x = 0; x < width; x++)
            {
                int offset = x * CHANNELS;
                int i = offset;
                int ri = offset + radius * stride;

                // calculate the first pixel
                for (int z = 0; z < CHANNELS; z++)
                {
                    L[z] = p2[offset + z]; // left element
                    F[z] = p2[offset + (height - 1) * stride + z]; // element which is far away to the right

                    sum[z] = (radius + 1) * L[z]; // the mask depends on the left/right element
                }
                // the mask could be partly outside of the bitmap. We need to add the color of 
                // the pizels outside left edge to prevent artifacts
                for (int y = 0; y < radius; y++)
                    for (int z = 0; z < CHANNELS; z++)
                        sum[z] += p2[offset + y * stride + z];

                // now do the blur using the "cumulative moving average"-method 
                for (int y = 0; y <= radius; y++, ri += stride, i += stride)
                    for (int z = 0; z < CHANNELS; z++)
                    {
                        sum[z] += p2[ri + z] - L[z]; // add exactly one pixel and remove exactly one pixel
                        p1[i + z] = (byte)(sum[z] / len);  // now calculate the average
                    }

                for (int y = radius + 1; y < height - radius; y++, i += stride, ri += stride, offset += stride)
                    for (int z = 0; z < CHANNELS; z++)
                    {
                        sum[z] += p2[ri + z] - p2[offset + z];
                        p1[i + z] = (byte)(sum[z] / len);
                    }

                for (int y = height - radius; y < height; y++, i += stride, offset += stride)
                    for (int z = 0; z < CHANNELS; z++)
                    {
                        // F holds the bottom pixel of the column and replaces the samples below
                        // the image.
                        sum[z] += F[z] - p2[offset + z];
                        p1[i + z] = (byte)(sum[z] / len);
                    }
            }
        }
    }
}
