/*
 * Defines ushort codes for reading TIFF and GeoTIFF data. TiffDataType numbers the TIFF field
 * types, GeoTagId names the GeoTIFF keys in blocks starting at 1024, 2048, 3072 and 4096, and
 * GeoTagLocation has the values 0 and 1.
 */
using System.Diagnostics.CodeAnalysis;

namespace PRITEDEX.Freedom.DataAccess
{
	internal enum TiffDataType : ushort
	{
		/// <summary>
		/// Each following name is one higher, so DOUBLE is 12.
		/// </summary>
		BYTE = 1,
		ASCII,
		SHORT,
		LONG,
		RATIONAL,
		SBYTE,
		UNDEFINED,
		SSHORT,
		SLONG,
		SRATIONAL,
		FLOAT,
		DOUBLE
	}

	/// <summary>
	/// The ushort base matches the 16-bit key ids used in GeoTIFF key directories.
	/// </summary>
	[SuppressMessage("Microsoft.Design", "CA1028:EnumStorageShouldBeInt32")]
	internal enum GeoTagId : ushort
	{
		GTModelTypeGeoKey = 1024,
		GTRasterTypeGeoKey,
		GTCitationGeoKey,
		GeographicTypeGeoKey = 2048,
		GeogCitationGeoKey,
		GeogGeodeticDatumGeoKey,
		GeogPrimeMeridianGeoKey,
		/// <summary>
		/// The explicit 2061 here and the reset to 2052 on the next member mean the following names
		/// run 2053 to 2060, so no two keys share a value.
		/// </summary>
		GeogPrimeMeridianLongGeoKey = 2061,
		GeogLinearUnitsGeoKey = 2052,
		GeogLinearUnitSizeGeoKey,
		GeogAngularUnitsGeoKey,
		GeogAngularUnitSizeGeoKey,
		GeogEllipsoidGeoKey,
		GeogSemiMajorAxisGeoKey,
		GeogSemiMinorAxisGeoKey,
		GeogInvFlatteningGeoKey,
		GeogAzimuthUnitsGeoKey,
		ProjectedCSTypeGeoKey = 3072,
		PCSCitationGeoKey,
		ProjectionGeoKey,
		ProjCoordTransGeoKey,
		ProjLinearUnitsGeoKey,
		ProjLinearUnitSizeGeoKey,
		ProjStdParallel1GeoKey,
		ProjStdParallel2GeoKey,
		ProjNatOriginLongGeoKey,
		ProjNatOriginLatGeoKey,
		ProjFalseEastingGeoKey,
		ProjFalseNorthingGeoKey,
		ProjFalseOriginLongGeoKey,
		ProjFalseOriginLatGeoKey,
		ProjFalseOriginEastingGeoKey,
		ProjFalseOriginNorthingGeoKey,
		ProjCenterLongGeoKey,
		ProjCenterLatGeoKey,
		ProjCenterEastingGeoKey,
		ProjCenterNorthingGeoKey,
		ProjScaleAtNatOriginGeoKey,
		ProjScaleAtCenterGeoKey,
		ProjAzimuthAngleGeoKey,
		ProjStraightVertPoleLongGeoKey,
		VerticalCSTypeGeoKey = 4096,
		VerticalCitationGeoKey,
		VerticalDatumGeoKey,
		VerticalUnitsGeoKey
	}

	internal enum GeoTagLocation : ushort
	{
		Short = 0x0,
		Ascii = 0x1
	}
}
