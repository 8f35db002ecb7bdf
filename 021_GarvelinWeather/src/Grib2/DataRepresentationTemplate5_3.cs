namespace Garvelin.Weather.Grib2
{
    /// <summary>
    /// Data representation template 5.3: grid point data, complex packing and spatial
    /// differencing.
    /// </summary>
    public struct DataRepresentationTemplate5_3
    {
        public float ReferenceValueR;

        public ushort BinaryScaleFactorE;

        public ushort DecimalScaleFactorD;

        public byte BitDepth;

        public byte TypeOfOriginalFieldValues;

        public byte GroupSplittingMethod;

        public byte MissingValueManagement;

        public float PrimaryMissingValueSubstitute;

        public float SecondaryMissingValueSubstitute;

        public uint NumberOfGroupsOfDataValues;

        public byte ReferenceForGroupWidths;

        public byte NumberOfBitsUsedForGroupWidths;

        public uint ReferenceForGroupsLengths;

        public byte LengthIncrementForGroupLengths;

        public uint TrueLengthOfLastGroup;

        public byte NumberOfBitsUsedForScaledGroupLengths;

        public byte OrderOfSpatialDifference;

        /// <summary>
        /// Octets per extra descriptor (first values and overall minimum) at the start of the data
        /// section.
        /// </summary>
        public int NumberOfBytesRequiredInDataSectionToSpecifyExtraDescriptorsForSpatialDifferencing;
    }
}
