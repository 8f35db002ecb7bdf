using System;
using System.Drawing;
using System.Drawing.Imaging;
using PRITEDEX.Freedom.Domain;
using Garvelin.Components.Common;
using System.IO;

namespace PRITEDEX.Freedom.UI.Drawing
{
	public sealed class NativeBitmap : IDisposable
	{
		public static NativeBitmap FromFile(string file)
		{
			return new NativeBitmap((Bitmap)Image.FromFile(file));
		}

		private Bitmap _bitmap;

        /// <summary>
        /// BitmapData holding our 16-BPP bitmap as an actual byte array, we need this so we can set
        /// the individual pixels of the bitmap.
        /// </summary>
        private BitmapData _bitmapData;

        /// <summary>
        /// libgdiplus (Mono) can neither lock a bitmap as 16-bit nor draw on a 16-bit bitmap. There
        /// the bitmaps are 32-bit, and PointerToBytes hands out a 16-bit RGB555 copy of the pixels
        /// that UnlockBits writes back.
        /// </summary>
        private static readonly bool s_convertPixels = Type.GetType("Mono.Runtime") != null;

        private IntPtr _convertedPixels;

        public NativeBitmap(Bitmap bitmap)
		{
			_bitmap = bitmap;
        }

        public void Dispose()
		{
			GC.SuppressFinalize(this);
			if (_convertedPixels != IntPtr.Zero)
				System.Runtime.InteropServices.Marshal.FreeHGlobal(_convertedPixels);
			_bitmap.Dispose();
		}

		private static uint MAKERGB(int r, int g, int b)
		{
			return ((uint)((((byte)(b) | ((ushort)((byte)(r)) << 8)) | (((uint)(byte)(g)) << 16))));
		}

		public int BytesPerPixel
		{
			get
			{
				return 2;
			}
        }

        public int Width
        {
			get
			{
				return _bitmap.Width;
			}
		}

		public int Height
		{
			get
			{
				return _bitmap.Height;
			}
		}

		public Size Size
		{
			get
			{
				return _bitmap.Size;
			}
		}

		public Rectangle Bounds
		{
			get
			{
				return new Rectangle(0, 0, Width, Height);
			}
		}

		[NotNull]
		public static NativeBitmap FromScreen(int width, int height)
		{
			// Uses the same 16-bit RGB555 format that PointerToBytes locks with.
			return new NativeBitmap(new Bitmap(width, height, s_convertPixels ? PixelFormat.Format32bppRgb : System.Drawing.Imaging.PixelFormat.Format16bppRgb555));
		}

		public Color GetPixel(int x, int y)
		{
			return _bitmap.GetPixel(x, y);
		}

		internal static NativeBitmap FromStream(Stream stream)
		{
			return new NativeBitmap((Bitmap)Image.FromStream(stream));
		}

		public Bitmap ToManagedBitmap()
		{
			// This is the wrapped bitmap itself, so disposing this object disposes it too.
			return _bitmap;
		}

		/// <summary>
		/// A pointer to the raw bitmap data, this will cause the bitmap to GDI lock and we can get/set the individual
		/// pixels.  MUST be followed by a call to UnlockBits() so the bitmap is unlocked.
		/// </summary>
		public IntPtr PointerToBytes
		{
			get
			{
				// Locked once until UnlockBits: a second LockBits on a locked bitmap fails.
				if (_bitmapData != null)
					return _convertedPixels != IntPtr.Zero ? _convertedPixels : _bitmapData.Scan0;
                Rectangle area = new Rectangle(0, 0, Width, Height);
				// A 16-bit row of odd width is padded to four bytes, so it takes the packed copy too.
				if (s_convertPixels || Width % 2 != 0)
					return LockConverted(area);
                // Locking as Format16bppRgb555 gives two bytes per pixel, matching BytesPerPixel;
                // _bitmapData is kept so UnlockBits can release this lock.
                _bitmapData = _bitmap.LockBits(area, ImageLockMode.ReadWrite, PixelFormat.Format16bppRgb555);
				return _bitmapData.Scan0;
			}
		}

		private unsafe IntPtr LockConverted(Rectangle area)
		{
			_bitmapData = _bitmap.LockBits(area, ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
			_convertedPixels = System.Runtime.InteropServices.Marshal.AllocHGlobal(Width * Height * 2);
			short* pixels = (short*)_convertedPixels;
			for (int y = 0; y < Height; y++)
			{
				uint* row = (uint*)((byte*)_bitmapData.Scan0 + y * _bitmapData.Stride);
				for (int x = 0; x < Width; x++)
				{
					uint argb = row[x];
					*pixels++ = (short)(((argb >> 9) & 0x7C00) | ((argb >> 6) & 0x03E0) | ((argb >> 3) & 0x001F));
				}
			}
			return _convertedPixels;
		}

		private unsafe void UnlockConverted()
		{
			short* pixels = (short*)_convertedPixels;
			for (int y = 0; y < Height; y++)
			{
				uint* row = (uint*)((byte*)_bitmapData.Scan0 + y * _bitmapData.Stride);
				for (int x = 0; x < Width; x++)
				{
					// Each 5-bit channel widens to 8 bits by repeating its top bits.
					uint r = (uint)(*pixels >> 10) & 0x1F, g = (uint)(*pixels >> 5) & 0x1F, b = (uint)*pixels & 0x1F;
					row[x] = 0xFF000000 | (r << 19 | r << 14) & 0xFF0000 | (g << 11 | g << 6) & 0xFF00 | (b << 3 | b >> 2);
					pixels++;
				}
			}
			System.Runtime.InteropServices.Marshal.FreeHGlobal(_convertedPixels);
			_convertedPixels = IntPtr.Zero;
		}

		public void UnlockBits()
		{
			if (_convertedPixels != IntPtr.Zero)
				UnlockConverted();
            _bitmap.UnlockBits(_bitmapData);
            _bitmapData = null;
		}

		/// <summary>
		/// Returns a bitmap handle.  The bitmap is the GDI object so it should be cast to uint when passed back.
		/// </summary>
		public IntPtr Handle
		{
			get
			{
                return _bitmap.GetHbitmap();
			}
		}

		public bool IsBlank(Color blankColour)
		{
			// IsBlank() yields the shared colour, or Color.Empty when pixels differ, and that
			// result is compared with blankColour.
			return ColorSupport.AreEqual(blankColour, IsBlank());
		}

		public unsafe Color IsBlank()
		{
			IntPtr pointer = PointerToBytes;
			if (pointer == IntPtr.Zero)
			{
				UnlockBits();
				throw (new InvalidOperationException("No bytes available"));
			}

			bool eq = true;
			short* bytes = (short*)pointer.ToPointer();
			int size = Width * Height;
			// A zero-width or zero-height image has no pixel to compare, so it reports Black.
			if (size == 0)
			{
				UnlockBits();
				return Color.Black;
			}
			// The first pixel is the reference; the loop stops at the first pixel that differs,
			// leaving eq false.
			short comparison = *bytes;
			for (int pixel = 0; pixel < size && eq; pixel++)
			{
				eq = eq && (bytes[pixel] == comparison);
			}

			UnlockBits();
			return (eq == false) ? Color.Empty : ColorSupport.From8BitRgb(comparison);

		}
	}
}
