/*
 * Same two-form design as JpegFormat, but with PNG encoding. A PngFormat built from a NativeBitmap
 * keeps a managed Bitmap and re-encodes it on request. One built from a byte buffer keeps the
 * buffer and its used length, which GetRawBytes copies and ToNativeBitmap streams.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace PRITEDEX.Freedom.UI.Drawing
{
	public class PngFormat : ImageFormat
	{
		private readonly byte[] _data;
		private readonly int _dataLength;
		private readonly Bitmap _bitmap;

		public PngFormat(NativeBitmap bmp)
			: base(bmp)
		{
			// This constructor sets only _bitmap, so GetRawBytes takes the encoding path.
			_bitmap = bmp.ToManagedBitmap();
		}

		public PngFormat(byte[] allData, int allDataLength, int width, int height, int bytesPerPixel)
			: base(width, height, bytesPerPixel)
		{
			_data = allData;
			_dataLength = allDataLength;
		}

		protected override unsafe void CopyToPointer(byte* pointer)
		{
			throw new System.NotSupportedException("PNG decompression is done by the OS");
		}

		protected override byte[] GetRawBytes()
		{
			if(_bitmap == null)
			{
				// A length smaller than the buffer trims trailing unused bytes from the copy.
				var bytes = new byte[_dataLength];
				System.Array.Copy(_data, bytes, _dataLength);
				return bytes;
			}
			try
			{
				using(var strm = new MemoryStream(256 * 1024))
				{
					_bitmap.Save(strm, System.Drawing.Imaging.ImageFormat.Png);
					return strm.ToArray();
				}
			}
			catch(System.Exception ex)
			{
				// The exception is printed to the console and null returned instead of rethrowing.
				System.Console.WriteLine(ex);
				return null;
			}
		}

		public override NativeBitmap ToNativeBitmap(bool reverseLineOrder)
		{
			// The bitmap reads from its stream for as long as it lives, so the stream is left open.
			return NativeBitmap.FromStream(new MemoryStream(_data, 0, _dataLength));
		}
	}
}
