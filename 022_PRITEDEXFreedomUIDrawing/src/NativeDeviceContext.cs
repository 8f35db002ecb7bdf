using System;
using System.Drawing;

namespace PRITEDEX.Freedom.UI.Drawing
{
	/// <summary>
	/// A drawing surface over a NativeBitmap or the screen, used to copy one bitmap into another
	/// (converting it to the target's pixel format on the way).
	/// </summary>
	public sealed class NativeDeviceContext : IDisposable
	{
		private readonly Graphics _graphics;

		private NativeDeviceContext(Graphics graphics)
		{
			_graphics = graphics;
		}

		public static NativeDeviceContext FromBitmap(NativeBitmap bitmap)
		{
			return new NativeDeviceContext(Graphics.FromImage(bitmap.ToManagedBitmap()));
		}

		public static NativeDeviceContext FromScreen()
		{
			return new NativeDeviceContext(Graphics.FromHwnd(IntPtr.Zero));
		}

		/// <summary>
		/// Draws the sourceArea of bitmap at destination, unscaled.
		/// </summary>
		public void DrawBitmap(NativeBitmap bitmap, Point destination, Rectangle sourceArea)
		{
			_graphics.DrawImage(bitmap.ToManagedBitmap(), new Rectangle(destination, sourceArea.Size), sourceArea, GraphicsUnit.Pixel);
		}

		public void Dispose()
		{
			_graphics.Dispose();
		}
	}
}
