/*
 * Checks that chart tiles of 16-bit pixels come back unchanged through every tile image encoding.
 * Each test fills a 16x8 NativeBitmap from a short array, encodes it with an ImageFormat, writes
 * that to a memory stream, decodes the stream with ImageFormat.FromStream and compares the pixel
 * arrays. Format classes are looked up by name in the drawing assembly, so one theory covers each
 * of them. Every copy through PointerToBytes is followed by UnlockBits before the bitmap is used
 * again.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using PRITEDEX.Freedom.UI.Drawing;
using Xunit;

namespace Garvelin.MissionControl.Tests.Drawing
{
    public class TileImageFormatTests
    {
        private const int Width = 16, Height = 8;

        // A 16-bit (RGB555) tile of a few colour runs, as chart tiles are.
        private static short[] TilePixels()
        {
            var pixels = new short[Width * Height];
            // Of the 128 pixels, 0 to 39 take one value and 40 to 89 a second. From 90 to 127,
            // pixels take 0x7C00 where the index divides by three (13 pixels) and 0x03E0 otherwise
            // (25 pixels), so runs of several lengths appear.
            for (int i = 0; i < pixels.Length; i++)
                pixels[i] = (short)(i < 40 ? 0x7FFF : i < 90 ? 0x001F : (i % 3 == 0 ? 0x7C00 : 0x03E0));
            return pixels;
        }

        private static NativeBitmap Bitmap(short[] pixels)
        {
            var bitmap = NativeBitmap.FromScreen(Width, Height);
            Marshal.Copy(pixels, 0, bitmap.PointerToBytes, pixels.Length);
            bitmap.UnlockBits();
            return bitmap;
        }

        private static short[] Pixels(NativeBitmap bitmap)
        {
            var pixels = new short[Width * Height];
            Marshal.Copy(bitmap.PointerToBytes, pixels, 0, pixels.Length);
            bitmap.UnlockBits();
            return pixels;
        }

        private static short[] WrittenAndReadBack(ImageFormat format)
        {
            var stream = new MemoryStream();
            format.WriteToStream(stream);
            // Rewinds the stream so FromStream reads from the first byte written rather than from
            // the end.
            stream.Position = 0;
            using (var decoded = ImageFormat.FromStream(stream).ToNativeBitmap(false))
                return Pixels(decoded);
        }

        [Theory]
        [InlineData("RawDataFormat")]
        [InlineData("EightBitFormat")]
        [InlineData("SimpleRleFormat")]
        [InlineData("HuffmanFormat")]
        [InlineData("ExtendedRleFormat")]
        [InlineData("PngFormat")]
        public void TileEncodedInEachFormatDecodesToTheSamePixels(string formatName)
        {
            var pixels = TilePixels();
            var type = typeof(ImageFormat).Assembly.GetType("PRITEDEX.Freedom.UI.Drawing." + formatName);
            using (var bitmap = Bitmap(pixels))
            {
                var format = (ImageFormat)Activator.CreateInstance(type, bitmap);
                Assert.Equal(pixels, WrittenAndReadBack(format));
            }
        }

        [Fact]
        public void ABitmapReadIntoARawTileCanBeDrawnOnAndReadAgainAfterwards()
        {
            var type = typeof(ImageFormat).Assembly.GetType("PRITEDEX.Freedom.UI.Drawing.RawDataFormat");
            using (var bitmap = Bitmap(TilePixels()))
            {
                Activator.CreateInstance(type, bitmap);
                using (var graphics = System.Drawing.Graphics.FromImage(bitmap.ToManagedBitmap()))
                    graphics.Clear(System.Drawing.Color.Black);
                // Black is 0 in RGB555, so all 128 pixels read back as zero only if the drawing
                // reached the same bits that the raw format was created from.
                Assert.Equal(new short[Width * Height], Pixels(bitmap));
            }
        }

        [Fact]
        public void BestFormatIsChosenForATileAndDecodesToTheSamePixels()
        {
            var pixels = TilePixels();
            using (var bitmap = Bitmap(pixels))
            {
                var format = ImageFormat.FromNativeBitmap(bitmap, false);
                // Raw 16-bit pixels take 16 x 8 x 2 = 256 bytes, so the chosen format must come
                // out smaller than that.
                Assert.True(format.RawSize < Width * Height * 2);
                Assert.Equal(pixels, WrittenAndReadBack(format));
            }
        }
    }
}
