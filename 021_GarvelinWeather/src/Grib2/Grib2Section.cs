/*
 * Grib2Section carries one section from ReadSection. ProductDefinitionTemplate4_0 mirrors the 25
 * bytes of product definition template 0, so Marshal.PtrToStructure can fill it straight from
 * section 4's body. EndianSwap then turns its multibyte big-endian fields into host order.
 */
using System.Runtime.InteropServices;

namespace Garvelin.Weather.Grib2
{
    public class Grib2Section
    {
        /// <summary>
        /// Length in bytes of this message
        /// </summary>
        public readonly uint Length;

        /// <summary>
        /// Number of the specific section
        /// </summary>
        public readonly byte SectionId;

        /// <summary>
        /// Raw bytes of the corresponding section
        /// </summary>
        public readonly byte[] Bytes;

        /// <summary>
        /// Length is the full section length, so Bytes holds Length minus 5 bytes, without the
        /// length and number bytes.
        /// </summary>
        public Grib2Section(uint length, byte sectionId, byte[] bytes)
        {
            Length = length;
            SectionId = sectionId;
            Bytes = bytes;
        }
    }

    /// <summary>
    /// Explicit offsets pin every field to its byte position, including unaligned ones such as the
    /// uint at 15; offsets 9 and 10 belong to no field.
    /// </summary>
    [StructLayout(LayoutKind.Explicit, Size = 25)]
    public struct ProductDefinitionTemplate4_0 //total: 25
    {
        [FieldOffset(0)] public CodeTable4_1 ParameterCategory;

        [FieldOffset(1)] public byte ParameterNumber;

        [FieldOffset(2)] public CodeTable4_3 TypeOfGeneratingProcess;

        [FieldOffset(3)] public byte BackgroundGeneratingProcessIdentifier;

        [FieldOffset(4)] public byte AnalysisOfForecastGeneratingProcessIdentifer;

        [FieldOffset(5)] public ushort HoursOfObservationDataCutOffAfterRefTime;

        [FieldOffset(7)] public byte MinsOfObservationalDataCutOffAfterRefTime;

        [FieldOffset(8)] public UnitOfTime IndicatorOfUnitOfTimeRange;

        // Low-order two octets of the four-octet big-endian forecast time.
        [FieldOffset(11)] public ushort ForecastTime;

        [FieldOffset(13)] public CodeTable4_5 FirstFixedSurfaceType;

        [FieldOffset(14)] public byte FirstFixedSurfaceScaleFactor;

        [FieldOffset(15)] public uint FirstFixedSurfaceScaledValue;

        [FieldOffset(19)] public CodeTable4_5 SecondFixedSurfaceType;

        [FieldOffset(20)] public byte SecondFixedSurfaceScaleFactor;

        [FieldOffset(21)] public uint SecondFixedSurfaceScaledValue;

        /// <summary>
        /// Swaps only the multibyte fields, since single bytes have no byte order; call it once per
        /// copy, as a second call swaps them back.
        /// </summary>
        public void EndianSwap()
        {
            HoursOfObservationDataCutOffAfterRefTime = Endian.Swap(HoursOfObservationDataCutOffAfterRefTime);
            ForecastTime = Endian.Swap(ForecastTime);
            FirstFixedSurfaceScaledValue = Endian.Swap(FirstFixedSurfaceScaledValue);
            SecondFixedSurfaceScaledValue = Endian.Swap(SecondFixedSurfaceScaledValue);
        }
    }
}
