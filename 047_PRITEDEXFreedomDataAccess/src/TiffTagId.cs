namespace PRITEDEX.Freedom.DataAccess
{
	/// <summary>
	/// The TIFF and GeoTIFF tag numbers the terrain reader looks up.
	/// </summary>
	internal enum TiffTagId : ushort
	{
		ImageWidth = 256,
		ImageLength = 257,
		StripOffsets = 273,
		GeoPixelScale = 33550,
		GeoTiePoints = 33922,
		GeoKeyDirectoryTag = 34735
	}
}
