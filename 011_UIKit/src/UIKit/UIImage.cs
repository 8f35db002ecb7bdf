/*
 * Wraps a CGImage around a GDI+ image built from raw bytes, files, bundle-relative paths or
 * streams. It draws into whichever context is on top of the UIGraphics stack. Size comes from the
 * underlying image's pixel dimensions, and scale is always reported as 1. The image can save or
 * encode itself as PNG.
 */
using CoreGraphics;
using Foundation;
using System;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;

namespace UIKit
{
    public class UIImage
        : IDisposable
    {
        private readonly CGImage _image;
        /// <summary>
        /// Holds a copy of the NSData bytes when the image is built from data, and stays null
        /// otherwise.
        /// </summary>
        private byte[] _imageBytes;
           
        public CGImage CGImage => _image;

        public UIImage(CGImage image)
        {
            _image = image;
        }

        public UIImage(NSData data)
        {
            // The bytes are copied, so later changes to data.Bytes do not reach _imageBytes.
            _imageBytes = new byte[data.Bytes.Length];
            Buffer.BlockCopy(data.Bytes, 0, _imageBytes, 0, data.Bytes.Length);
            _image = CGImage.FromBytes(_imageBytes);
        }

        public void Dispose()
        {
            _image.Dispose();
        }

        public void Draw(CoreGraphics.CGRect rect)
        {
            UIGraphics.GetCurrentContext().DrawImage(rect, _image);
        }

        public void Draw(CGPoint point)
        {
            // The destination rectangle uses the image's own pixel size, placed at the given
            // point.
            UIGraphics.GetCurrentContext().DrawImage(new CGRect(point, this.Size), _image);
        }

        public void Draw(CGPoint point, CGBlendMode blendMode, float scale)
        {
            UIGraphics.GetCurrentContext().DrawImage(new CGRect(point, this.Size), _image);
        }

        public static UIImage FromBundle(string path)
        {
            // Relative paths resolve against the executing assembly's folder; for example,
            // "img/a.png" is looked for beside the assembly.
            path = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), path);
            return new UIImage(new CGImage(System.Drawing.Image.FromFile(path)));
        }

        public static UIImage FromFile(string path)
        {
            return new UIImage(new CGImage(System.Drawing.Image.FromFile(path)));
        }

        public CGSize Size
        {
            get { return new CGSize(_image.Image.Size.Width, _image.Image.Size.Height); ; }
        }

        /// <summary>
        /// Reports failure through err, which receives the exception message, instead of throwing.
        /// err is null on success.
        /// </summary>
        public void SaveAsPNG(string path, out string err)
        {
            err = null;

            try
            {
                _image.Image.Save(path, ImageFormat.Png);
            }
            catch(Exception ex)
            {
                err = ex.Message;
            }
        }

        /// <summary>
        /// The image encoded as PNG.
        /// </summary>
        public NSData AsPNG()
        {
            using (var stream = new MemoryStream())
            {
                _image.Image.Save(stream, ImageFormat.Png);
                return new NSData(stream.ToArray());
            }
        }

        public static UIImage LoadFromData(NSData data, float scale)
        {
            // The stream stays open, because GDI+ reads an image from its source stream while the
            // image lives.
            return new UIImage(new CGImage(System.Drawing.Image.FromStream(new MemoryStream(data.Bytes))));
        }

        public static UIImage LoadFromData(NSData data)
        {
            return new UIImage(new CGImage(System.Drawing.Image.FromStream(new MemoryStream(data.Bytes))));
        }

        public nfloat CurrentScale
        {
            get { return 1; }
        }
    }
}
