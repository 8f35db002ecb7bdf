/*
 * Wraps a GDI+ Image for the CoreGraphics API, exposing the image with its pixel width and height;
 * disposing the wrapper disposes the image.
 */
using System.Drawing;
using System.IO;

namespace CoreGraphics
{
    public class CGImage:System.IDisposable
    {
        private readonly System.Drawing.Image _image;

        /// <summary>
        /// Decodes encoded image bytes in any format GDI+ can read.
        /// </summary>
        internal static CGImage FromBytes(byte[] bytes)
        {
            // GDI+ reads from the stream for the lifetime of the image, so it stays open.
            var m = new MemoryStream(bytes);
            return new CGImage(Image.FromStream(m));
        }

        public CGImage(Image image)
        {
            _image = image;
        }

        public void Dispose()
        {
            _image.Dispose();
        }

        public Image Image {
            get { return _image; }
        }

        public int Width {
            get { return _image.Width;}
        }

        public int Height {
            get { return _image.Height; }
        }
    }
}
