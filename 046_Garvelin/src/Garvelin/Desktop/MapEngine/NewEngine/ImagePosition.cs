/*
 * One of the two buffers BackgroundImageRenderer paints into. It holds the bitmap, brush, global
 * pixel bounds and scale used for that render, pixel size, update ticks and a volatile flag set
 * while a reader holds it.
 */
using System.Drawing;
using PRITEDEX.Freedom.UI.Drawing;

namespace Garvelin.Desktop.MapEngine.NewEngine
{
	public class ImagePosition
	{
		public readonly int Id;

		public NativeBitmap NativeImage;
		public Bitmap ManagedImage;
		public TextureBrush BitmapBrush;

		public RectangleF GlobalPixelRect;
        public float Scale;

        public int ImageWidth;
        public int ImageHeight;
		public long LastUpdated;
        public volatile bool RedrawingDisabled;

        public ImagePosition(int id) {
            Id = id;
        }
    }
}
