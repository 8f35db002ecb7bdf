/*
 * Wraps Huffman-coded pixel data as an image format. The bitmap constructor encodes the raw pixel
 * bytes with HuffmanEncoder, the other constructor takes stored bytes, and CopyToPointer decodes
 * them with AlternativeHuffmanDecoder.
 */
using System;
using System.Runtime.InteropServices;

namespace PRITEDEX.Freedom.UI.Drawing
{
	unsafe internal class HuffmanFormat : ImageFormat
	{
		public HuffmanFormat(NativeBitmap bmp)
			: base(bmp)
		{
			var bytes = new byte[bmp.Width * bmp.Height * bmp.BytesPerPixel];

			Marshal.Copy(bmp.PointerToBytes, bytes, 0, bytes.Length);
			var h = new HuffmanEncoder(bytes);

			_data = h.Encode();
			_dataLength = _data.Length;
		}

		readonly byte[] _data;
		readonly int _dataLength;

		public HuffmanFormat(byte[] data, int dataLength, int width, int height, int bytesPerPixel)
			: base(width, height, bytesPerPixel)
		{
			this._data = data;
			this._dataLength = dataLength;
		}

		/// <summary>
		/// Decompress from bytes to bmp
		/// </summary>
		protected override unsafe void CopyToPointer(byte* pointer)
		{
			var decoder = new AlternativeHuffmanDecoder(_data, _dataLength);
			decoder.Decode(pointer);
		}

		protected override byte[] GetRawBytes()
		{
			return _data;
		}

		public override float CompressionThresholdMultiplier
		{
			get
			{
				// For 100 x 100 pixels at 2 bytes each, 10,000 encoded bytes give 1.25 + 0.5 =
				// 1.75.
				var uncompressedLength = Width * Height * BytesPerPixel;
				return 1.25f + ((float)_dataLength) / uncompressedLength;
			}
		}
	}
}
