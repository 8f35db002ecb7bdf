/*
 * Gives drawing code a GDI+ canvas: each constructor allocates a new width-by-height Bitmap and
 * passes its Graphics to the base CGContext. The bitmap is kept so that ToImage can wrap whatever
 * has been drawn in a CGImage.
 */
using System.Drawing;
using System.Drawing.Imaging;

namespace CoreGraphics
{
	/// <summary>
	/// cg bitmap context.
	/// ----------------------------
	/// HACK: we are just returninga WindowsGraphics class
	/// </summary>
	public class CGBitmapContext : CGContext
	{
		private readonly Bitmap _bitmap;

		public CGBitmapContext (byte[] data, int width, int height, int bitsPerComponent, int bytesPerRow, CGColorSpace colorSpace, CGBitmapFlags bitmapInfo) 
			: this (width, height, new Bitmap(width, height))
		{
			
		}

		/// <summary>
		/// Because the bitmap arrives as a parameter, the same instance both feeds
		/// Graphics.FromImage and is stored in _bitmap.
		/// </summary>
		private CGBitmapContext (int width, int height, Bitmap bitmap) : base (Graphics.FromImage (bitmap))
		{
			_bitmap = bitmap;
		}

		internal CGBitmapContext (int width, int height) 
			: this(width, height, new Bitmap(width, height))
		{
		}

		public CGImage ToImage ()
		{
			return new CGImage (_bitmap);
		}
	}
}
