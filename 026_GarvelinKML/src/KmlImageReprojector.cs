/*
 * Warps an image covering a latitude/longitude box, whose rows and columns are evenly spaced in
 * degrees, into the spherical Mercator layout of the same box, and returns it as a UIImage of the
 * same size. Both paths first pull edge values off exactly ±180 longitude or ±90 latitude. They
 * then project the box corners with SphericalMercator to get its extent in projected units, and
 * place each source pixel by scaling its projected offset into that extent. ReprojectFast copies
 * whole source rows into output rows through raw RGBA buffers. ReprojectSlow, which Reproject
 * uses, paints one filled rectangle per source pixel.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Garvelin.Components.Common;
using Garvelin.iOS.Common.Helpers;
using CoreGraphics;
using UIKit;

namespace Garvelin.KML
{
    public static class KmlImageReprojector
    {
        /// <summary>
        /// Wraps the CGImage in a UIImage and hands it, with the bounds unchanged, to the per-pixel
        /// rectangle path.
        /// </summary>
        public static UIImage Reproject(CGImage sourceImage, Single topLatitude, Single leftLongitude, Single bottomLatitude,
            Single rightLongitude)
        {
            return ReprojectSlow(new UIImage(sourceImage), topLatitude, leftLongitude, bottomLatitude, rightLongitude);
        }

        public static unsafe UIImage ReprojectFast(CGImage sourceImage, Single topLatitude, Single leftLongitude, Single bottomLatitude,
            Single rightLongitude)
        {
            // Edge values of exactly -180, 180, 90 or -90 move inward by 0.00001 degrees, so the
            // corners given to the projection sit just inside those limits; any other value passes
            // through unchanged.
            if (leftLongitude == -180)
                leftLongitude += 0.00001f;
            if (rightLongitude == 180)
                rightLongitude -= 0.00001f;
            if (topLatitude == 90)
                topLatitude -= 0.00001f;
            if (bottomLatitude == -90)
                bottomLatitude += 0.00001f;

            var image = sourceImage;
            // Both buffers use 4 bytes per pixel, laid out by the contexts below as 8-bit R, G, B,
            // A with premultiplied alpha last; the output stays zero, or transparent, wherever no
            // source pixel is copied.
            var bytes = new byte[image.Width * image.Height * 4];
            var reprojectedBytes = new byte[image.Width * image.Height * 4];

            using (var colorSpace = CGColorSpace.CreateDeviceRGB())
            {
                using (var context = new CGBitmapContext(bytes, image.Width, image.Height, 8, 4*image.Width, colorSpace, CGBitmapFlags.PremultipliedLast | CGBitmapFlags.ByteOrder32Big))
                {
                    using(var reprojectedContext = new CGBitmapContext(reprojectedBytes, image.Width, image.Height, 8, 4*image.Width, colorSpace, CGBitmapFlags.PremultipliedLast | CGBitmapFlags.ByteOrder32Big))
                    {
                        // Drawing the source fills bytes with its pixels, which the loops read as
                        // one 32-bit int per pixel.
                        context.DrawImage(new CGRect(0, 0, image.Width, image.Height), image);

                        // Degrees per source column and row, linear across the box: for example,
                        // left -10 and right 10 over 200 pixels gives 0.1 degrees per column.
                        var deltaLon = (rightLongitude - leftLongitude) / sourceImage.Width;
                        var deltaLat = (topLatitude - bottomLatitude) / sourceImage.Height;

                        var width = image.Width;
                        var height = image.Height;

                        var topLeftM = SphericalMercator.LatLonToProjection(topLatitude, leftLongitude);
                        var bottomRightM = SphericalMercator.LatLonToProjection(bottomLatitude, rightLongitude);
                        // widthM and heightM turn a projected offset from the top-left corner into
                        // a fraction of the output width or height.
                        var widthM = (float)(bottomRightM.X - topLeftM.X);
                        var heightM = (float)(topLeftM.Y - bottomRightM.Y);

                        float lat = topLatitude;

                        fixed (byte* sourceBytesPtr = bytes)
                        {
                            fixed (byte* reprojectedBytesPtr = reprojectedBytes)
                            {
                                var sourcePixel = (int*)sourceBytesPtr;
                                var reprojectedPixels = (int*)reprojectedBytesPtr;
                                int lasty = 0;
                                int position = 0;
                                for (int y = 0; y < height; y++)
                                {
                                    // sourceRowEnd marks the end of the current source row, so the
                                    // inner loop copies exactly one row.
                                    var sourceRowEnd = sourcePixel + width;
                                    // Each source row's latitude is projected to the last output
                                    // row it reaches, and the row is copied into every output row
                                    // from lasty through y2. Rows therefore stretch where
                                    // projected spacing widens, and a row is dropped when y2 is
                                    // below lasty. Example: if row 0 gives y2 = 0 and row 1 gives
                                    // y2 = 2, output row 0 gets source row 0, and output rows 1
                                    // and 2 both get source row 1.
                                    double lat2M = SphericalMercator.LatToProjection(lat);
                                    int y2 = (int)Math.Round((topLeftM.Y - lat2M) / heightM * height);
                                    // The final source row, and any y2 past the bottom, is pinned
                                    // to the last output row, so the bottom gets filled and writes
                                    // stay inside the buffer.
                                    if (y == height - 1 || y2 > height - 1)
                                        y2 = height - 1;
                                    for (int ay = lasty; ay <= y2; ay++)
                                    {
                                        float lon = leftLongitude;
                                        for (; sourcePixel < sourceRowEnd; sourcePixel++)
                                        {
                                            // Each column's longitude is projected and scaled to
                                            // an output column; the int cast truncates toward
                                            // zero.
                                            double lon2M = SphericalMercator.LonToProjection(lon) - topLeftM.X;
                                            float x = (float)lon2M / widthM * width;

                                            reprojectedPixels[ay * width + (int)x] = *sourcePixel;
                                            lon += deltaLon;
                                        }
                                        // The inner loop advanced sourcePixel by one row. Stepping
                                        // back lets the next output row repeat the same source
                                        // row, and the step after the ay loop moves to the next
                                        // source row even when no output row was written.
                                        sourcePixel -= width;
                                    }
                                    sourcePixel += width;
                                    lat -= deltaLat;
                                    position += width;
                                    lasty = y2 + 1;
                                }
                            }
                        }
                        bytes = null;
                        // reprojectedContext wraps reprojectedBytes, so its image holds the pixels
                        // written through reprojectedPixels.
                        return new UIImage(reprojectedContext.ToImage());
                    }
                }
            }
        }

        /// <summary>
        /// Fills gaps between spread-out rows and columns by painting each source pixel as a
        /// rectangle over its projected cell, at the cost of two projections and one fill per
        /// pixel.
        /// </summary>
        public static UIImage ReprojectSlow(UIImage sourceImage, Single topLatitude, Single leftLongitude, Single bottomLatitude,
            Single rightLongitude)
        {
            if (leftLongitude == -180)
                leftLongitude += 0.00001f;
            if (rightLongitude == 180)
                rightLongitude -= 0.00001f;
            if (topLatitude == 90)
                topLatitude -= 0.00001f;
            if (bottomLatitude == -90)
                bottomLatitude += 0.00001f;

            var image = sourceImage.CGImage;
            var bytes = new byte[image.Width * image.Height * 4];

            using (var colorSpace = CGColorSpace.CreateDeviceRGB())
            {
                using (var bitmapContext = new CGBitmapContext(bytes, image.Width, image.Height, 8, 4 * image.Width, colorSpace, CGBitmapFlags.PremultipliedLast | CGBitmapFlags.ByteOrder32Big))
                {
                    bitmapContext.DrawImage(new CGRect(0, 0, image.Width, image.Height), image);

                    // Step sizes come from the UIImage size, while width and height below are the
                    // CGImage pixel dimensions.
                    var lonPerPixel = (System.Single)((rightLongitude - leftLongitude) / sourceImage.Size.Width);
                    var latPerPixel = (System.Single)((topLatitude - bottomLatitude) / sourceImage.Size.Height);

                    var width = image.Width;
                    var height = image.Height;

                    var projectedTopLeft = SphericalMercator.LatLonToProjection(topLatitude, leftLongitude);
                    var projectedBottomRight = SphericalMercator.LatLonToProjection(bottomLatitude, rightLongitude);
                    var projectedWidth = (Single)(projectedBottomRight.X - projectedTopLeft.X);
                    var projectedHeight = (Single)(projectedTopLeft.Y - projectedBottomRight.Y);

                    return ImageRenderer.CreateImage(context =>
                    {
                        var lat = topLatitude;
                        // The BMP reading below expects 4 bytes per pixel, so any other format is
                        // cloned into 32bpp ARGB and sourceImage is replaced.
                        if (sourceImage.CGImage.Image.PixelFormat != PixelFormat.Format32bppArgb)
                        {
                            using (var img = new Bitmap(sourceImage.CGImage.Image))
                            {
                                var converted = img.Clone(new Rectangle(0, 0, img.Width, img.Height), PixelFormat.Format32bppArgb);
                                sourceImage = new UIImage(new CGImage(converted));
                            }
                        }
                        using (var ms = new MemoryStream())
                        {
                            sourceImage.CGImage.Image.Save(ms, ImageFormat.Bmp);
                            bytes = ms.ToArray();
                            // A BMP stores its header before the pixel array, so offset is the
                            // header length: the total size minus width * height * 4.
                            var offset = bytes.Length - width*height*4;
                            // BMP rows are stored bottom-up, so walking y down from height - 1
                            // starts at the image's top row, matching lat starting at topLatitude.
                            // Within a 32bpp pixel the bytes run blue, green, red, alpha, hence
                            // the +2, +1, +0, +3 reads.
                            for (int y = height - 1; y >= 0; y--)
                            {
                                var lon = leftLongitude;
                                for (int x = 0; x < width; x++)
                                {
                                    var byteindex = (y*width + x) * 4 + offset;
                                    var r = bytes[byteindex + 2];
                                    var g = bytes[byteindex + 1];
                                    var b = bytes[byteindex + 0];
                                    var a = bytes[byteindex + 3];

                                    // The cell corners are (lat, lon) and one degree step further
                                    // in each direction. Their projected offsets from
                                    // projectedTopLeft, divided by the box extent and multiplied
                                    // by the pixel size, give the rectangle. Example: with
                                    // projectedWidth 1000 and width 100, a corner 250 units east
                                    // of the left edge gives x = 25.
                                    var topLeft = SphericalMercator.LatLonToProjection(lat, lon);
                                    var bottomRight = SphericalMercator.LatLonToProjection(lat + latPerPixel,
                                        lon + lonPerPixel);

                                    var rect = new CGRect((Single) (((Single) (topLeft.X - projectedTopLeft.X))/projectedWidth*width),
                                        (Single) (((Single) (projectedTopLeft.Y - topLeft.Y))/projectedHeight*height),
                                        (Single) (((Single) (bottomRight.X - topLeft.X))/projectedWidth*width),
                                        (Single)
                                            (((Single) (bottomRight.Y - topLeft.Y))/projectedHeight*
                                             height));

                                    // Components are scaled from 0..255 to 0..1 and used as read.
                                    context.SetFillColor(r / 255f, g / 255f, b / 255f, a / 255f);
                                    context.FillRect(rect);

                                    lon += lonPerPixel;
                                }
                                lat -= latPerPixel;
                            }
                            bytes = null;
                        }
                    }, sourceImage.Size);
                }
            }
        }
    }
}
