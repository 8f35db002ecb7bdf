using System;
using System.IO;

namespace PRITEDEX.FileFormat.Image
{
	/// <summary>
	/// Reads the headers of a .bmp file without loading its pixels.
	/// </summary>
	public class LightWeightBitmap
	{
		/// <summary>
		/// The 14-byte file header that precedes the DIB header.
		/// </summary>
		private const int FileHeaderSize = 14;

		public DibV3Header DibV3Header { get; private set; }

		public static LightWeightBitmap MetaDataForBitmap(string path)
		{
			using (var reader = new BinaryReader(File.OpenRead(path)))
			{
				if (reader.ReadUInt16() != 0x4D42)
				{
					throw new InvalidDataException("Not a bitmap file: " + path);
				}

				reader.BaseStream.Seek(FileHeaderSize + 4, SeekOrigin.Begin);
				int width = reader.ReadInt32();
				// A negative height marks a top-down bitmap.
				int height = reader.ReadInt32();

				return new LightWeightBitmap
				{
					DibV3Header = new DibV3Header { Width = (uint)Math.Abs(width), Height = (uint)Math.Abs(height) }
				};
			}
		}
	}
}
