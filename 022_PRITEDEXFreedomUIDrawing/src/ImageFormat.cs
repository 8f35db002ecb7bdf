/*
 * Defines the base for 16-bit tile formats and the tile file layout: a raw-memory header, then the
 * format's own bytes. The header holds the format's position in the _derivedTypes generator table,
 * the tile size, the bytes per pixel and the content length. FromNativeBitmap optionally reduces
 * colours with SmoothBitmap, builds every non-obsolete format and keeps the one with the smallest
 * weighted RawSize; WriteToStream and WriteToFile then write header and content. FromStream and
 * FromBytes read the header and call the generator at its type index, and FromStream falls back to
 * plain bitmap decoding when the header fails its checks. CopyToImage and ToNativeBitmap expand a
 * tile into a bitmap through each subclass's CopyToPointer.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;

using PRITEDEX.Freedom.Domain;

using Garvelin.Common;
using Garvelin.Components.Common;
using Garvelin.IO;

#endregion

namespace PRITEDEX.Freedom.UI.Drawing
{
    public abstract partial class ImageFormat
    {
        /// <summary>
        /// Cached position of this instance's type in _derivedTypes; it stays -1 until TypeIndex
        /// first computes it.
        /// </summary>
        private int _typeIndex = -1;

        /// <summary>
        /// Used to lookup the index of a specific class type during generation.
        /// </summary>
        private static readonly MapFormatGenerator[] _derivedTypes = new[]
        { // NOTE: No index can appear after another one if its type name is a substring of the other one. (i.e. 'SimpleRleFormat' before 'RleFormat')
            new MapFormatGenerator(bmp => new RawDataFormat(bmp), (bytes, count, width, height, bpp) => new RawDataFormat(bytes, count, width, height, bpp), typeof(RawDataFormat), true),
            new MapFormatGenerator(bmp => new EightBitFormat(bmp), (bytes, count, width, height, bpp) => new EightBitFormat(bytes, count, width, height, bpp), typeof(EightBitFormat), false),
            new MapFormatGenerator(bmp => new SimpleRleFormat(bmp), (bytes, count, width, height, bpp) => new SimpleRleFormat(bytes, count, width, height, bpp), typeof(SimpleRleFormat), true),
            new MapFormatGenerator(bmp => new HuffmanFormat(bmp), (bytes, count, width, height, bpp) => new HuffmanFormat(bytes, count, width, height, bpp), typeof(HuffmanFormat), true),
            new MapFormatGenerator(bmp => new ExtendedRleFormat(bmp), (bytes, count, width, height, bpp) => new ExtendedRleFormat(bytes, count, width, height, bpp), typeof(ExtendedRleFormat), false),
            new MapFormatGenerator(bmp => new PngFormat(bmp), (bytes, count, width, height, bpp) => new PngFormat(bytes, count, width, height, bpp), typeof(PngFormat), true),
            new MapFormatGenerator(bmp => new JpegFormat(bmp), (bytes, count, width, height, bpp) => new JpegFormat(bytes, count, width, height, bpp), typeof(JpegFormat), true),
        };

        /// <summary>
        /// Return the index of the type in the '_derivedTypes' array after searching for it.
        /// </summary>
        private int TypeIndex
        {
            // The index found here is written into every tile header, and FromBytes uses it to
            // choose the decoder. Moving or removing entries in _derivedTypes therefore changes
            // how existing files are read.
            get
            {
                if (_typeIndex < 0)
                {
                    Type type = GetType();

                    // Types are compared exactly, so a subclass of a listed format is not matched
                    // and throws below.
                    for (int i = 0; i < _derivedTypes.Length; i++)
                    {
                        if (type == _derivedTypes[i].FormatType)
                        {
                            _typeIndex = i;
                        }
                    }

                    if (_typeIndex < 0)
                    {
                        throw new NotSupportedException(String.Format("ImageFormat type '{0}' is not supported as it is not defined in 'ImageFormat._derivedTypes", type.Name));
                    }
                }

                return _typeIndex;
            }
        }

        /// <summary>
        /// Format specific copy to bitmap
        /// </summary>
        protected abstract unsafe void CopyToPointer(byte* pointer);

        /// <summary>
        /// Both checks run before anything is written. The bitmap must have a pixel pointer and
        /// must match this tile's width, height and bytes per pixel.
        /// </summary>
        public unsafe void CopyToImage(NativeBitmap bitmap, bool reverseLineOrder)
        {
            IntPtr ptr = bitmap.PointerToBytes;

            if (ptr == IntPtr.Zero)
            {
                throw new ArgumentException("Image pointer is invalid");
            }

            if (bitmap.Width != Width || bitmap.Height != Height || bitmap.BytesPerPixel != BytesPerPixel)
            {
                throw new ArgumentException("The image size does not match the expected size.");
            }

            // A decoding exception is logged, not rethrown. The caller still gets the bitmap,
            // holding whatever CopyToPointer wrote before failing, and it is still flipped and
            // unlocked.
            try
            {
                // Render tile
                CopyToPointer((byte*)ptr.ToPointer());
            }
            catch (Exception ex)
            {
                Logging.Instance.LogError("Tile decompression failed", ex);
            }

            // Flipping runs after decoding, through ReverseLineOrder, which subclasses may
            // override.
            if (reverseLineOrder)
            {
                ReverseLineOrder((byte*)ptr.ToPointer());
            }

            // Also reached after a logged decoding failure; the argument checks above throw before
            // this point and leave the bitmap locked.
            bitmap.UnlockBits();
        }

        /// <summary>
        /// Only generators whose Obsolete flag is false are candidates. With the table as listed
        /// that means EightBitFormat and ExtendedRleFormat, so the other formats can be read but
        /// are never produced here.
        /// </summary>
        public static ImageFormat FromNativeBitmap([NotNull] NativeBitmap bitmap, bool reduceColours)
        {
            if (bitmap.PointerToBytes == IntPtr.Zero)
            {
                throw new ArgumentException("Image pointer is invalid");
            }

            ImageFormat bestFormat = null;

            if (reduceColours)
            {
                // SmoothBitmap rewrites the caller's pixels in place, so the bitmap passed in is
                // altered, not just the result.
                SmoothBitmap(bitmap);
            }

            for (int i = 0; i < _derivedTypes.Length; i++)
            {
                if (!_derivedTypes[i].Obsolete)
                {
                    // Any constructor exception propagates and ends the selection, for example
                    // EightBitFormat's too-many-colours error when colours were not reduced.
                    ImageFormat format = _derivedTypes[i].FromImage(bitmap);

                    // Each candidate's RawSize is weighted by its multiplier, and only a strictly
                    // smaller product replaces the current best, so ties keep the earlier table
                    // entry. For example, 1000 × 1.0 beats 900 × 1.2 = 1080.
                    if (bestFormat == null
                        || bestFormat.RawSize * bestFormat.CompressionThresholdMultiplier > format.RawSize * format.CompressionThresholdMultiplier)
                    {
                        bestFormat = format;
                    }
                }
            }

            // Only possible when every table entry is obsolete.
            if (bestFormat == null)
            {
                throw new InvalidOperationException("Failed to generate ImageFormat for image");
            }

            return bestFormat;
        }

        /// <summary>
        /// Reduces a 16-bit bitmap to at most 256 distinct colours by merging similar colours into
        /// more frequent ones, widening the allowed distance until the count fits.
        /// </summary>
        private static unsafe void SmoothBitmap([NotNull] NativeBitmap bitmap)
        {
            try
            {
                // Only works on 16bpp format
                if (bitmap.PointerToBytes == IntPtr.Zero)
                {
                    throw new ArgumentException("Pointer is invalid");
                }

                if (bitmap.BytesPerPixel != 2)
                {
                    throw new ArgumentException("Image must be 16bpp");
                }

                short* p = (short*)(void*)bitmap.PointerToBytes;
                int length = bitmap.Width * bitmap.Height;
                int collectibleColours = 0;
                List<ColourInfo> colourList;
                Dictionary<short, ColourInfo> colourDict;
                // Merge distance in 8-bit RGB units; it starts at 24 and grows by 8 after each
                // pass.
                int currentThreashold = 24;

                do
                {
                    // Each pass rebuilds the counts and ColourInfo objects from the still
                    // unchanged pixels. Merges from the previous pass are therefore discarded and
                    // redone with the larger threshold.
                    colourDict = new Dictionary<short, ColourInfo>();
                    for (int i = 0; i < length; i++)
                    {
                        if (!colourDict.ContainsKey(p[i]))
                        {
                            colourDict.Add(p[i], new ColourInfo(p[i], 1));
                        }
                        else
                        {
                            colourDict[p[i]].Repititions++;
                        }
                    }

                    colourList = new List<ColourInfo>(colourDict.Values);
                    // Sorted by pixel count, highest first, so a colour is only ever merged into
                    // one that is at least as frequent.
                    colourList.Sort((one, two) => two.Repititions.CompareTo(one.Repititions));

                    for (int j = 0; j < colourList.Count; j++)
                    {
                        // An unreplaced colour absorbs every later colour within the threshold
                        // that has no replacement yet. For example, (200,100,50) and (210,108,50)
                        // differ by sqrt(100 + 64 + 0) ≈ 12.8, which is under 24, so the rarer
                        // colour is merged into the more frequent one.
                        if (colourList[j].Replacement == null)
                        {
                            for (int k = j + 1; k < colourList.Count; k++)
                            {
                                if (GetNorm(colourList[j].Colour, colourList[k].Colour) < currentThreashold)
                                {
                                    if (colourList[k].Replacement == null)
                                    {
                                        colourList[k].Replacement = colourList[j];
                                    }
                                }
                            }
                        }
                    }

                    collectibleColours = 0;
                    // Colours with no replacement are the survivors being counted; the same loop
                    // points each merged colour at the end of its replacement chain.
                    for (int j = 0; j < colourList.Count; j++)
                    {
                        ColourInfo info = colourList[j];
                        if (info.Replacement == null)
                        {
                            collectibleColours++;
                        }

                        while (info.Replacement != null && info.Replacement.Replacement != null)
                        {
                            info.Replacement = info.Replacement.Replacement;
                        }
                    }

                    // Raising the threshold makes the next pass merge more colours, which repeats
                    // until at most 256 survive.
                    currentThreashold += 8;
                } while (collectibleColours > 256);

                // Survivors point to themselves, so every dictionary entry has a replacement to
                // read in the rewrite below.
                for (int i = 0; i < colourList.Count; i++)
                {
                    ColourInfo info = colourList[i];
                    if (info.Replacement == null)
                    {
                        info.Replacement = info;
                    }
                }

                // Pixels are rewritten only after the loop ends, using the last pass's dictionary,
                // which has an entry for every colour in the image.
                for (int i = 0; i < length; i++)
                {
                    p[i] = colourDict[p[i]].Replacement.RawColour;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        private static double GetNorm(Color color)
        {
            return GetNorm(color.R, color.G, color.B);
        }

        /// <summary>
        /// Euclidean distance between the 8-bit red, green and blue values of two colours; alpha is
        /// ignored.
        /// </summary>
        private static double GetNorm(Color colorOne, Color colorTwo)
        {
            return GetNorm(colorOne.R - colorTwo.R, colorOne.G - colorTwo.G, colorOne.B - colorTwo.B);
        }

        private static double GetNorm(int r, int g, int b)
        {
            return Math.Sqrt(r * r + g * g + b * b);
        }

        /// <summary>
        /// A file laid out the way WriteToFile writes it is decoded by its header; for any other
        /// file, FromStream's bitmap fallback applies.
        /// </summary>
        public static ImageFormat FromFile(string path)
        {
            using (FileStream stream = File.OpenRead(path))
            {
                return FromStream(stream);
            }
        }

        /// <summary>
        /// Uses the whole tile array as the content.
        /// </summary>
        public static ImageFormat FromBytes(byte[] metaDataBytes, byte[] tileBytes)
        {
            return FromBytes(metaDataBytes, tileBytes, tileBytes.Length);
        }

        /// <summary>
        /// Reads only the first tileByteCount bytes of tileBytes, so a reused buffer larger than the
        /// tile can be passed. The header is read in its in-memory layout, as FromStream reads it
        /// and GetHeaderBytes writes it (marshalling would take its chars as single bytes).
        /// </summary>
        public static unsafe ImageFormat FromBytes(byte[] metaDataBytes, byte[] tileBytes, int tileByteCount)
        {
            MapTileFormatMeta metaData;
            // metaDataBytes must hold at least MapTileFormatMetaSizeBytes bytes, and an empty
            // array throws at the index. Unlike FromStream, this path checks neither the magic
            // number, the length nor the type index; an out-of-range type index throws when
            // _derivedTypes is indexed.
            fixed (byte* ptr = &metaDataBytes[0])
            {
                metaData = *(MapTileFormatMeta*)ptr;
            }
            return FromBytes(metaData, tileBytes, tileByteCount);
        }
        public static unsafe ImageFormat FromStream(Stream stream)
        {
            byte[] headerBuffer = new byte[sizeof(MapTileFormatMeta)];
            // Requires the stream to be positioned at the start of a header. The length check
            // below also needs a stream that reports its Length.
            if (stream.Read(headerBuffer, 0, headerBuffer.Length) != headerBuffer.Length)
            {
                throw new IOException("Unexpected end of stream");
            }
            MapTileFormatMeta metaData;
            fixed (byte* ptr = &headerBuffer[0])
            {
                metaData = *(MapTileFormatMeta*)ptr;
            }

            // Old images which may be possible to show
            if (!metaData.CheckMagicNumber()
                || (stream.Length != (metaData.ContentLength + headerBuffer.Length))
                || (metaData.TypeIndex < 0)
                || (metaData.TypeIndex >= _derivedTypes.Length))
            {
                // Any failed header check rewinds the stream and decodes it whole as an ordinary
                // bitmap held in RawDataFormat, so the stream must be seekable. The length must
                // equal header plus ContentLength exactly, so trailing data also sends a file down
                // this path.
                stream.Seek(0, SeekOrigin.Begin);
                RawDataFormat res = null;
                try
                {
                    using (NativeBitmap bmp = NativeBitmap.FromStream(stream))
                    {
                        res = new RawDataFormat(bmp);
                    }
                }
                catch (Exception ex)
                {
                    // A failure here is logged and the method returns null instead of throwing, so
                    // callers must handle a null result.
                    Logging.Instance.LogInformation("Failed creating original Bmp from stream: " + ex);
                }
                // return null if it fails, so we don't crash later one (decoded metadata is crap)
                return res;
            }

            // Read remaining bytes
            byte[] bytes = StreamHelper.ReadToEnd(stream);
            // bytes holds only the content after the header, whose length the check above matched
            // to ContentLength.
            return FromBytes(metaData, bytes, bytes.Length);
        }


        /// <summary>
        /// Picks the generator registered at the header's type index and passes the header's width,
        /// height and bytes per pixel to that format's byte constructor.
        /// </summary>
        private static ImageFormat FromBytes(MapTileFormatMeta meta, byte[] data, int dataLength)
        {
            return _derivedTypes[meta.TypeIndex].FromRawBytes(
                data, dataLength, meta.TileWidth, meta.TileHeight, meta.BytesPerPixel);
        }

        /// <summary>
        /// Writes the header, then the content. ContentLength is taken from the same GetRawBytes
        /// result that is written, which is what FromStream's length check expects.
        /// </summary>
        public void WriteToStream(Stream stream)
        {
            byte[] contentBytes = GetRawBytes();

            byte[] headerBytes = GetHeaderBytes(contentBytes);

            stream.Write(headerBytes, 0, headerBytes.Length);
            stream.Write(contentBytes, 0, contentBytes.Length);
        }

        protected abstract byte[] GetRawBytes();

        /// <summary>
        /// Tile header copied to and from bytes as raw memory, so its field order and types define
        /// the stored layout. Changing them makes existing files fail FromStream's checks or decode
        /// wrongly.
        /// </summary>
        private struct MapTileFormatMeta
        {
            #region Fields

            private const string MAGIC_NUMBERS = "ABMT";
            private char MagicNumber0;
            private char MagicNumber1;
            private char MagicNumber2;
            private char MagicNumber3;

            internal int TypeIndex;
            internal int TileHeight;
            internal int TileWidth;
            internal int BytesPerPixel;
            internal int ContentLength;

            // 16 bytes header
            internal byte TileVersion; // do not use, should be set to 0
            internal MapTileType TileType;
            internal short ReservedSpace1;
            internal int ReservedSpace2;
            internal int ReservedSpace3;
            internal int ReservedSpace4;

            #endregion

            #region Public enums

            public enum MapTileType : byte
            {
                Normal = 0,
                Empty = 1,
                Transparent = 2
            }

            #endregion

            #region Internal methods

            /// <summary>
            /// Also zeroes the reserved fields; TileVersion and TileType keep the zero they get
            /// from a new struct.
            /// </summary>
            internal void SetMagicNumber()
            {
                MagicNumber0 = MAGIC_NUMBERS[0];
                MagicNumber1 = MAGIC_NUMBERS[1];
                MagicNumber2 = MAGIC_NUMBERS[2];
                MagicNumber3 = MAGIC_NUMBERS[3];
                this.ReservedSpace1 = 0;
                this.ReservedSpace2 = ReservedSpace1;
                this.ReservedSpace3 = ReservedSpace2;
                this.ReservedSpace4 = ReservedSpace3;
            }

            /// <summary>
            /// Compares the four header chars with "ABMT"; a mismatch sends FromStream to its
            /// bitmap fallback.
            /// </summary>
            internal bool CheckMagicNumber()
            {
                return MagicNumber0 == MAGIC_NUMBERS[0] &&
                       MagicNumber1 == MAGIC_NUMBERS[1] &&
                       MagicNumber2 == MAGIC_NUMBERS[2] &&
                       MagicNumber3 == MAGIC_NUMBERS[3];
            }

            public override string ToString()
            {
                return String.Format("[MapTileFormatMeta] Type: {0}, Content length: {1}", TypeIndex, ContentLength);
            }

            #endregion
        }

        /// <summary>
        /// Size of the header in bytes, which is how much FromBytes reads from metaDataBytes.
        /// </summary>
        public static readonly unsafe int MapTileFormatMetaSizeBytes = sizeof(MapTileFormatMeta);

        /// <summary>
        /// contentData is only used for its length. The TypeIndex lookup throws here for any format
        /// type missing from _derivedTypes, so such a format cannot be written.
        /// </summary>
        private unsafe byte[] GetHeaderBytes([NotNull] byte[] contentData)
        {
            byte[] fixedData = new byte[sizeof(MapTileFormatMeta)];

            MapTileFormatMeta metaData = new MapTileFormatMeta();
            metaData.TypeIndex = this.TypeIndex;
            metaData.TileWidth = Width;
            metaData.TileHeight = Height;
            metaData.BytesPerPixel = BytesPerPixel;
            metaData.ContentLength = contentData.Length;
            metaData.SetMagicNumber();

            fixed (byte* ptr = &fixedData[0])
            {
                *(MapTileFormatMeta*)ptr = metaData;
            }

            return fixedData;
        }

        /// <summary>
        /// Writes the image, preceded by its header, to a file.
        /// </summary>
        /// <param name="path">Path to write to</param>
        public void WriteToFile(string path)
        {
            using (FileStream stream = File.Create(path))
            {
                WriteToStream(stream);
            }
        }

        /// <summary>
        /// Returns each distinct 16-bit value once, in order of first appearance; List.Contains
        /// makes this a linear search for every pixel.
        /// </summary>
        protected static unsafe IList<short> CreateColorIndex(byte[] data, int bytesPerPixel)
        {
            fixed (byte* ptr = data)
            {
                return CreateColorIndex(ptr, data.Length, bytesPerPixel);
            }
        }
        protected static unsafe IList<short> CreateColorIndex(byte* pData, int dataLength, int bytesPerPixel)
        {
            if (bytesPerPixel != 2
                || dataLength % 2 != 0) // Length must be even as each value is 2 bytes
            {
                throw new NotSupportedException("Only 16 bit images supported");
            }

            // A capacity of 256 is only a starting size; the list grows past it, and callers check
            // the count themselves.
            List<short> colors = new List<short>(256);
            short* p = (short*)pData;
            int length = dataLength / 2;
            for (int i = 0; i < length; i++)
            {
                if (!colors.Contains(p[i]))
                {
                    colors.Add(p[i]);
                }
            }

            return colors;
        }

        /// <summary>
        /// CopyToImage throws unless the bitmap from FromScreen has this tile's bytes per pixel,
        /// which the constructor fixes at 2.
        /// </summary>
        public virtual NativeBitmap ToNativeBitmap(bool reverseLineOrder)
        {
            NativeBitmap bitmap = NativeBitmap.FromScreen(Width, Height);
            CopyToImage(bitmap, reverseLineOrder);
            return bitmap;
        }

        /// <summary>
        /// Weight on RawSize in FromNativeBitmap; a value above 1 lets the format win only when it
        /// is that much smaller than the others.
        /// </summary>
        public virtual float CompressionThresholdMultiplier
        {
            get { return 1f; }
        }

        public int BytesPerPixel { get; private set; }

        public int Width { get; private set; }

        public int Height { get; private set; }

        /// <summary>
        /// Table entry that pairs a format's two factories, one from a bitmap and one from stored
        /// bytes, with its exact type and the flag that makes FromNativeBitmap skip it.
        /// </summary>
        private class MapFormatGenerator
        {
            internal delegate ImageFormat FromImageDelegate(NativeBitmap bmp);
            internal delegate ImageFormat FromBytesDelegate(byte[] bytes, int byteCount, int width, int height, int bytesPerPixel);

            [NotNull]
            private readonly FromImageDelegate _fromImageDel;
            [NotNull]
            private readonly FromBytesDelegate _fromBytesDel;
            [NotNull]
            private readonly Type _formatType;

            public bool Obsolete { get; private set; }

            public MapFormatGenerator([NotNull] FromImageDelegate fromImageDel, [NotNull] FromBytesDelegate fromBytesDel, [NotNull] Type formatType, bool obsolete)
            {
                Obsolete = obsolete;
                _fromImageDel = fromImageDel;
                _formatType = formatType;
                _fromBytesDel = fromBytesDel;
            }

            public Type FormatType { get { return _formatType; } }

            public ImageFormat FromImage(NativeBitmap bmp)
            {
                return _fromImageDel(bmp);
            }

            public ImageFormat FromRawBytes(byte[] bytes, int byteCount, int width, int height, int bytesPerPixel)
            {
                return _fromBytesDel(bytes, byteCount, width, height, bytesPerPixel);
            }
        }

        /// <summary>
        /// The default builds the full byte array just to measure it; EightBitFormat and
        /// SimpleRleFormat override it with arithmetic.
        /// </summary>
        public virtual int RawSize
        {
            get { return GetRawBytes().Length; }
        }

        /// <summary>
        /// Every format is fixed at 2 bytes per pixel; width and height are stored without checks.
        /// </summary>
        protected ImageFormat(int width, int height, int bytesPerPixel)
        {
            Width = width;
            Height = height;
            if (bytesPerPixel != 2)
            {
                throw new ArgumentException("Only 2bpp images are supported");
            }
            BytesPerPixel = bytesPerPixel;
        }

        protected ImageFormat(NativeBitmap bmp) : this(bmp.Width, bmp.Height, bmp.BytesPerPixel)
        {
        }

        /// <summary>
        /// A re-used helper method that flips the image vertically by swapping its lines.
        /// </summary>
        protected virtual unsafe void ReverseLineOrder(byte* pointer)
        {
            short* p = (short*)pointer;
            int halfLength = Height / 2;

            int lineA = 0;
            for (int line = 0; line < halfLength; line++)
            {
                int lineB = (Height - line - 1) * Width;

                int lineEnd = lineA + Width;
                while (lineA < lineEnd)
                {
                    short temp = p[lineA];
                    p[lineA] = p[lineB];
                    p[lineB] = temp;

                    lineA++;
                    lineB++;
                }
            }
        }

        /// <summary>
        /// Expands each 5-bit channel to 8 bits by copying its top 3 bits into the low bits, so 31
        /// becomes 248 | 7 = 255 and 16 becomes 128 | 4 = 132. Bit 15 and any sign extension from
        /// the cast are masked off, and alpha is set to 255.
        /// </summary>
        protected static uint Rgb1555ToRgb8888(short rgb1555)
        {
            // XRGB 1555 to ARGB 8888
            uint argb8888 = (uint)rgb1555;
            uint r = (argb8888 >> 10) & 0x1F;
            uint g = (argb8888 >> 5) & 0x1F;
            uint b = argb8888 & 0x1F;
            // Restore reduced precision
            r = r << 3 | r >> 2;
            g = g << 3 | g >> 2;
            b = b << 3 | b >> 2;
            return 0xFF000000 | r << 16 | g << 8 | b;
        }

        /// <summary>
        /// Create an image format object for a given Bitmap file. This will convert the file to the 
        /// native window format. Only supports uncompressed 16-bit images.
        /// </summary>
        /// <param name="tempPath">Path to load the 16-bit image from</param>
        public static ImageFormat CreateFromBitmapFile(string tempPath)
        {
            // Drawing the loaded file onto a FromScreen bitmap converts it to that bitmap's pixel
            // format, which must be 2 bytes per pixel for the format constructors. Colours are
            // then reduced in place before encoding.
            using (NativeBitmap org = NativeBitmap.FromFile(tempPath))
            {
                using (NativeBitmap condensed = NativeBitmap.FromScreen(org.Width, org.Height))
                {
                    using (NativeDeviceContext ndc = NativeDeviceContext.FromBitmap(condensed))
                    {
                        ndc.DrawBitmap(org, Point.Empty, org.Bounds);
                    }

                    return FromNativeBitmap(condensed, true);
                }
            }
        }
    }
}
