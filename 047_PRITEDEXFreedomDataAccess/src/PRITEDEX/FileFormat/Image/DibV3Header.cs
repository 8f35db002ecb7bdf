namespace PRITEDEX.FileFormat.Image
{
	/// <summary>
	/// The image size from the version 3 (BITMAPINFOHEADER) header of a .bmp file.
	/// </summary>
	public struct DibV3Header
	{
		public uint Width;
		public uint Height;
	}
}
