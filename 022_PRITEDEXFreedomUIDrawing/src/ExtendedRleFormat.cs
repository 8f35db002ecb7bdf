/*
 * Run-length codes 2-byte pixels against a palette of their distinct values. Each 16-bit word
 * holds a palette index in its top _indexShift bits and a run length in the rest. The stored form
 * is the shift byte, then the palette as 2-byte values, then the words. The bitmap constructor
 * builds the palette and the runs, the byte-array constructor parses the stored form, and
 * CopyToPointer expands the runs back into pixels.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using Garvelin.Components.Common;

namespace PRITEDEX.Freedom.UI.Drawing
{
	unsafe internal class ExtendedRleFormat : ImageFormat
	{
		/// <summary>
		/// Mask for the run-length bits, which is also the longest run one word can hold: a shift
		/// of 3 gives 0x1FFF, or 8191 pixels.
		/// </summary>
		readonly ushort _countFilter;

		protected readonly byte _indexShift;
		private readonly short[] _colorIndex;
		private readonly byte[] _compressedBytes;

		private ExtendedRleFormat(int width, int height, int bytesPerPixel,
			byte indexShift, short[] colorIndex, byte[] compressedBytes)
			: base(width, height, bytesPerPixel)
		{
			_indexShift = indexShift;
			_countFilter = (ushort)(0xffff >> this._indexShift);
			// The palette must have exactly 1 << shift entries.
			if(colorIndex.Length != (1 << _indexShift))
			{
				throw new System.ArgumentException("Color index is invalid.");
			}
			if(bytesPerPixel != 2)
			{
				throw new System.NotSupportedException("Only 2 bpp is supported.");
			}
			if(compressedBytes.Length % 2 != 0)
			{
				throw new System.ArgumentException("Data provided is invalid.");
			}
			_colorIndex = colorIndex;
			_compressedBytes = compressedBytes;
		}

		/// <summary>
		/// Reads the layout GetRawBytes writes: one byte of index shift, the colour index
		/// (1 &lt;&lt; index shift colours of two bytes each), then the compressed words.
		/// </summary>
		public ExtendedRleFormat(byte[] allData, int allDataLength, int width, int height, int bytesPerPixel)
			: base(width, height, bytesPerPixel)
		{
			_indexShift = allData[0];
			_countFilter = (ushort)(0xffff >> this._indexShift);
			_colorIndex = new short[1 << _indexShift];
			int indexBytes = _colorIndex.Length * 2;
			// With a shift of 2 and 25 bytes in all, the words take 25 - 1 - 8 = 16 bytes.
			_compressedBytes = new byte[allDataLength - 1 - indexBytes];
			if(bytesPerPixel != 2)
			{
				throw new System.NotSupportedException("Only 2 bpp is supported.");
			}
			if(_compressedBytes.Length % 2 != 0)
			{
				throw new System.ArgumentException("Data provided is invalid.");
			}
			// BlockCopy moves raw bytes, so palette entries are read in the same machine byte
			// order that GetRawBytes wrote them.
			Buffer.BlockCopy(allData, 1, _colorIndex, 0, indexBytes);
			Array.Copy(allData, 1 + indexBytes, _compressedBytes, 0, _compressedBytes.Length);
		}

		public ExtendedRleFormat(NativeBitmap bmp)
			: base(bmp)
		{
			_compressedBytes = new byte[0];
			if(bmp.PointerToBytes != IntPtr.Zero)
			{
				var totalPixels = bmp.Width * bmp.Height;
				IList<short> colorBuilder = CreateColorIndex((byte*)bmp.PointerToBytes.ToPointer(), totalPixels * bmp.BytesPerPixel, bmp.BytesPerPixel);

				// We only support maximum of 16 bpp

				_indexShift = 1;
				// The shift grows until the palette fits: five colours give a shift of 3 and eight
				// slots. Above 15, no bit would be left for the run length.
				while(colorBuilder.Count > (1 << _indexShift))
				{
					++_indexShift;
				}
				if(_indexShift > 15)
				{
					throw new System.ArgumentException("This image contains too many colors");
				}
				this._countFilter = (ushort)(0xffff >> this._indexShift);

				_colorIndex = new short[1 << _indexShift];
				if(colorBuilder.Count > _colorIndex.Length)
				{
					throw new System.ArgumentException("This image contains too many colors");
				}

				while(colorBuilder.Count > (_colorIndex.Length))
				{
					colorBuilder.RemoveAt(colorBuilder.Count - 1);
				}

				var scan0 = (short*)bmp.PointerToBytes.ToPointer();

				colorBuilder.CopyTo(_colorIndex, 0);

				_compressedBytes = Compress(scan0, colorBuilder);
			}
		}

		private byte[] Compress(short* pImageBytes, IList<short> colorIndex)
		{
			var totalPixels = this.Width * this.Height;
			// One word per pixel is the worst case, so this buffer cannot overflow before
			// trimming.
			var bytes = new byte[totalPixels * 2];
			var count = 0;
			fixed(byte* ret = bytes)
			{
				var retWords = (ushort*)ret;
				var val = *pImageBytes;
				ushort pixelCount = 0;
				for(var i = 0; i < totalPixels; i++)
				{
					// A word is emitted when the colour changes or the run reaches the count mask,
					// so no run exceeds its bits. IndexOf searches the palette linearly once per
					// run.
					if(val != pImageBytes[i] || pixelCount >= this._countFilter)
					{
						var indexByte = (ushort)(colorIndex.IndexOf(val) << (0x10 - this._indexShift));
						var final = (ushort)(indexByte | pixelCount);
						retWords[count++] = final;
						val = pImageBytes[i];
						pixelCount = 0;
					}
					pixelCount++;
				}
				// For pixels A A B with palette A, B and a shift of 1, the earlier word is 0x0002
				// and this final one is 0x8001.
				var lastIndexByte = (ushort)(colorIndex.IndexOf(val) << (0x10 - this._indexShift));
				var lastWord = (ushort)(lastIndexByte + pixelCount);
				retWords[count++] = lastWord;
			}
			var trimmedBytes = new byte[count * 2];
			System.Array.Copy(bytes, trimmedBytes, trimmedBytes.Length);

			return trimmedBytes;
		}

		public override int RawSize
		{
			get { return _compressedBytes.Length + _colorIndex.Length * 2 + 1; }
		}

		protected override byte[] GetRawBytes()
		{
			byte[] bytes = new byte[RawSize];
			bytes[0] = _indexShift;
			Buffer.BlockCopy(_colorIndex, 0, bytes, 1, _colorIndex.Length * 2);
			Array.Copy(_compressedBytes, 0, bytes, 1 + _colorIndex.Length * 2, _compressedBytes.Length);
			return bytes;
		}

		protected override unsafe void CopyToPointer(byte* pointer)
		{
			short* output = (short*)pointer;
			fixed(byte* compressedPtr = _compressedBytes)
			fixed(short* pLookup = _colorIndex)
			{
				ushort* word = (ushort*)compressedPtr;
				int length = _compressedBytes.Length >> 1;
				int dShift = 16 - _indexShift;
				ushort cmpMask = _countFilter;
				ushort* wordsEnd = word + length;
				short* outputEnd = output + (Width * Height);
				// Decoding stops at whichever runs out first, the words or the Width * Height
				// pixels.
				while(word < wordsEnd && output < outputEnd)
				{
					// Runs are clipped at the end of the image. A run of zero still writes one
					// pixel, since the loop body runs before its test.
					short* pOutTo = output + (*word & cmpMask);
					if(pOutTo > outputEnd)
					{
						pOutTo = outputEnd;
					}
					short color = pLookup[(*word >> dShift)];
					do
					{
						*output++ = color;
					} while(output < pOutTo);
					word++;
				}
			}
		}
	}
}
