/*
 * Holds one rendered map image slot: native and managed bitmaps, the brush made from them,
 * projected rectangle, pixel size, last update ticks and a volatile redraw-disabled flag.
 */
using System.Drawing;
using PRITEDEX.Freedom.UI.Drawing;

namespace Garvelin.Desktop.MapEngine
{
	public class ImageLocation
	{
		public readonly int Id;

		public NativeBitmap NativeImage;
		public Bitmap ManagedImage;
		public TextureBrush BitmapBrush;
		public RectangleF ProjectedRect;
		public int ImageWidth;
		public int ImageHeight;
		public long LastUpdated;
		public volatile bool RedrawingDisabled;

        public ImageLocation(int id) {
            Id = id;
        }
    }
}
