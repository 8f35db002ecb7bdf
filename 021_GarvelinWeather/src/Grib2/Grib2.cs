using System;
using System.Runtime.InteropServices;

namespace Garvelin.Weather.Grib2
{
  /// <summary>Building blocks of Grib2 messages.</summary>
  public class Grib2Section
  {
    /// <summary>Length of section</summary>
    public readonly uint Length;

    /// <summary>Section Id</summary>
    public readonly byte SectionId;

    /// <summary>Bytes for this section</summary>
    public readonly byte[] Bytes;

    /// <summary>Constructs a grib2 section</summary>
    /// <param name="length">section length</param>
    /// <param name="sectionId">section id</param>
    /// <param name="bytes">section bytes</param>
    public Grib2Section(uint length, byte sectionId, byte[] bytes)
    {
      // The array is kept as given, not copied.
      Length = length;
      SectionId = sectionId;
      Bytes = bytes;
    }
  }

  /// <summary>
  /// Explicit offsets with Size 25 make the struct mirror the packed template bytes exactly, so it
  /// can be overlaid on raw section data; multi-byte fields sit at odd offsets, leaving no padding.
  /// </summary>
  [StructLayout(LayoutKind.Explicit, Size = 25)]
  public struct ProductDefinitionTemplate4_0
  {
    [FieldOffset(0)] public CodeTable4_1 ParameterCategory;
    [FieldOffset(1)] public byte ParameterNumber;
    [FieldOffset(2)] public CodeTable4_3 TypeOfGeneratingProcess;
    [FieldOffset(3)] public byte BackgroundGeneratingProcessIdentifier;
    [FieldOffset(4)] public byte AnalysisOfForecastGeneratingProcessIdentifer;
    [FieldOffset(5)] public UInt16 HoursOfObservationDataCutOffAfterRefTime;
    [FieldOffset(7)] public byte MinsOfObservationalDataCutOffAfterRefTime;
    [FieldOffset(8)] public UnitOfTime IndicatorOfUnitOfTimeRange;
    /// <summary>Low-order two octets of the four-octet big-endian forecast time.</summary>
    [FieldOffset(11)] public UInt16 ForecastTime;
    [FieldOffset(13)] public CodeTable4_5 FirstFixedSurfaceType;
    [FieldOffset(14)] public byte FirstFixedSurfaceScaleFactor;
    /// <summary>
    /// Actual level is this value divided by ten to the scale factor, e.g. 85000 with factor 2
    /// gives 850.
    /// </summary>
    [FieldOffset(15)] public UInt32 FirstFixedSurfaceScaledValue;
    [FieldOffset(19)] public CodeTable4_5 SecondFixedSurfaceType;
    [FieldOffset(20)] public byte SecondFixedSurfaceScaleFactor;
    [FieldOffset(21)] public UInt32 SecondFixedSurfaceScaledValue;

    /// <summary>
    /// Multi-byte fields arrive big-endian and need swapping once after overlay; calling this twice
    /// restores the original order. Single-byte fields need no swap.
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
