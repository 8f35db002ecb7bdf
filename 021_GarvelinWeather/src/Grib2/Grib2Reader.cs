/*
 * Decodes a GRIB2 file into a list of Grib2Entry objects, one per message. The base class calls
 * ProcessGribHeaderData at each message header, which starts a new entry. It then calls
 * ProcessSection for each section, which dispatches on the section number to a reader that parses
 * the big-endian body bytes. Section 1 and 4 results go straight onto the current entry. The grid
 * from section 3 and the packing description from section 5 are kept in fields so the section 7
 * data can be unpacked with them later. Each section 7 is paired with a section 5 by counting how
 * many section 7s the whole file has shown so far.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Garvelin.Weather.Grib2
{
    public class Grib2Reader : Grib2ReaderBase
    {
        /// <summary>
        /// Every section 5 read, in file order and across all messages; it is never cleared, so the
        /// index taken from _sectionIterations[7] keeps matching it from one message to the next.
        /// </summary>
        private readonly IList<DataRepresentationSection5> _dataRepresentations = new List<DataRepresentationSection5>();
        private readonly List<Grib2Entry> _entries;
        /// <summary>
        /// Per section number, the count of occurrences minus one: zero after the first, one after
        /// the second, and so on, counted over the whole file rather than per message.
        /// </summary>
        private readonly IDictionary<int, int> _sectionIterations = new Dictionary<int, int>();
        /// <summary>
        /// Entry being filled; replaced at each message header, which ProcessContents reads before
        /// any section, so it is set before any Read method uses it.
        /// </summary>
        private Grib2Entry _currentEntry;
        /// <summary>
        /// Most recent section 3; section 7 template 3 unpacking uses whichever grid was read last.
        /// </summary>
        private GridDefinitionSection3 _gridDefinitionSection3;

        private Grib2Reader(string path)
            : base(path)
        {
            _entries = new List<Grib2Entry>();
        }

        /// <summary>
        /// Reference date from the last section 1 read; with several messages, earlier dates are
        /// overwritten.
        /// </summary>
        public Grib2Date Date { get; private set; }

        /// <summary>
        /// The using block closes the stream even when a section reader throws; the exception then
        /// reaches the caller and no partial list is returned.
        /// </summary>
        public static IList<Grib2Entry> Decode(string path)
        {
            using (var reader = new Grib2Reader(path))
            {
                reader.ProcessContents();
                // Entries is the same list the reader filled, so it stays usable after the reader
                // is disposed.
                return reader.Entries;
            }
        }

        protected override void ProcessGribHeaderData(Grib2Type grib2Type, ulong lengthBytes)
        {
            // A fresh entry per header makes the sections that follow fill this message's entry,
            // not the previous one.
            _currentEntry = new Grib2Entry(grib2Type);
            _entries.Add(_currentEntry);
        }

        protected override void ProcessSection(Grib2Section section)
        {
            // The first sighting stores 0 and later ones increment, so the stored value is a
            // zero-based index of the section just seen; for example, at the third section 7 in
            // the file it is 2.
            if (!_sectionIterations.ContainsKey(section.SectionId))
            {
                _sectionIterations.Add(section.SectionId, 0);
            }
            else
            {
                _sectionIterations[section.SectionId]++;
            }

            switch (section.SectionId)
            {
                case 1:
                    ReadIdentificationSection1(section);
                    break;
                case 2:
                    ReadLocalUseSection2(section);
                    break;
                //Defining an area of data on which to map data values
                case 3:
                    ReadGridDefinitionSection3(section);
                    break;
                //Part that describes what the actual meaning is of the data
                case 4:
                    ReadProductDefinitionSection4(section);
                    break;
                //How the data is packed
                case 5:
                    ReadDataRepresentationSection5(section);
                    break;
                //In bit-mapped 'F' fields' this section indicates which data points have actual values
                case 6:
                    ReadBitmapSection6(section);
                    break;
                //When combined with section 3, 4, 5 and 6 it holds the complete data description.
                case 7:
                    ReadDataSection7(section);
                    break;
                default:
                    // A section number outside 1 to 7 stops decoding of the whole file.
                    throw new NotImplementedException("Cannot proccess section " + section.SectionId);
            }
        }

        public IList<Grib2Entry> Entries
        {
            get { return _entries; }
        }

        /// <summary>
        /// Skips the first seven body bytes and lets Grib2Date read the reference time from there;
        /// the body must be at least 14 bytes long.
        /// </summary>
        private unsafe void ReadIdentificationSection1(Grib2Section section)
        {
            RequireLength(section.Bytes, 14, section.SectionId);
            fixed (byte* b = section.Bytes)
            {
                var current = b;
                current += 7;
                Date = Grib2Date.FromPointer(current);
                _currentEntry.ReferenceTime = Date.ToDateTime();
            }
        }

        /// <summary>
        /// Converts a sign-magnitude integer, the form GRIB2 uses for signed values, to two's
        /// complement: the bit at signBit is the sign and the rest is the magnitude. For example,
        /// 0x80000005 with signBit 31 gives -5, 0x8003 with signBit 15 gives -3, and 0x0003 stays
        /// 3.
        /// </summary>
        internal static int FromSignMagnitude(uint value, int signBit)
        {
            int magnitude = (int) (value & ~(1u << signBit));
            return (value & (1u << signBit)) != 0 ? -magnitude : magnitude;
        }

        /// <summary>
        /// Throws FormatException when the body is null or shorter than the bytes about to be read
        /// through a pointer, so no pointer read runs past the array.
        /// </summary>
        private static void RequireLength(byte[] bytes, int length, int sectionId)
        {
            if (bytes == null || bytes.Length < length)
            {
                throw new FormatException("GRIB2 section " + sectionId + " is too short");
            }
        }

        private void ReadLocalUseSection2(Grib2Section section)
        {
            //don't know specification for center specific section
        }

        /// <summary>
        /// Reads the common header of the grid definition and, only for template 0, the regular
        /// latitude/longitude fields that follow; any other template number leaves Template null.
        /// </summary>
        private unsafe void ReadGridDefinitionSection3(Grib2Section section)
        {
            byte[] bytes = section.Bytes;
            // Nine bytes: one source byte, four for the point count, two single bytes and two for
            // the template number.
            RequireLength(bytes, 9, section.SectionId);
            fixed (byte* source = bytes)
            {
                byte* current = source;
                _gridDefinitionSection3 = new GridDefinitionSection3();
                _gridDefinitionSection3.GridDefinitionSource = *current++;
                // Each multibyte pointer read goes through Endian.Swap, as GRIB2 stores integers
                // big-endian.
                _gridDefinitionSection3.NumberOfDataPoints = Endian.Swap(*(uint*) current);
                current += 4;
                _gridDefinitionSection3.OptionalNumberOfPoints = *current++;
                _gridDefinitionSection3.NumberOfPointsDefinition = *current++;
                _gridDefinitionSection3.GridDefinitionTemplateNumber =
                    Endian.Swap(*(ushort*) current);
                current += 2;

                if (_gridDefinitionSection3.GridDefinitionTemplateNumber == 0)
                {
                    //Regular latitude/longitude grid
                    RequireLength(bytes, 67, section.SectionId);
                    // The 67 bytes are the nine-byte header plus the 58 bytes read below, summed
                    // from the field widths in order.
                    var template = new GridDefinitionTable3_0();
                    template.ShapeOfEarth = *current++;
                    template.ScaleFactorOfRadiusOfSphericalEarth = *current++;
                    template.ScaleValueOfRadiusOfSphericalEarth = Endian.Swap(*(uint*) current);
                    current += 4;
                    template.ScaleFactorOfMajorAxisOfOblateSpheroidEarth = *current++;
                    template.ScaledValueOfMajorAxisOfOblateSpheroidEarth =
                        Endian.Swap(*(uint*) current);
                    current += 4;
                    template.ScaleFactorOfMinorAxisOfOblateSpheroidEarth = *current++;
                    template.ScaledValueOfMinorAxisOfOblateSpheroidEarth =
                        Endian.Swap(*(uint*) current);
                    current += 4;

                    template.Ni = Endian.Swap(*(uint*) current);
                    current += 4;

                    template.Nj = Endian.Swap(*(uint*) current);
                    current += 4;

                    template.BasicAngleOfInitialProductionDomain =
                        Endian.Swap(*(uint*) current);
                    current += 4;

                    template.SubdivisionOfBasicAngle = Endian.Swap(*(uint*) current);
                    current += 4;

                    // Latitudes and longitudes are 32-bit sign-magnitude values, so bit 31 is a
                    // sign flag and not part of a two's complement number.
                    template.La1 = FromSignMagnitude(Endian.Swap(*(uint*) current), 31);
                    current += 4;

                    template.Lo1 = FromSignMagnitude(Endian.Swap(*(uint*) current), 31);
                    current += 4;

                    template.ResolutionAndComponentFlags = *current++;

                    template.La2 = FromSignMagnitude(Endian.Swap(*(uint*) current), 31);
                    current += 4;

                    template.Lo2 = FromSignMagnitude(Endian.Swap(*(uint*) current), 31);
                    current += 4;

                    template.Di = Endian.Swap(*(uint*) current);
                    current += 4;

                    template.Dj = Endian.Swap(*(uint*) current);
                    current += 4;

                    template.ScanningMode = *current++;

                    _gridDefinitionSection3.Template = template;
                }
            }
        }

        /// <summary>
        /// Reads the two-byte count of coordinate values and the two-byte template number; only
        /// template 0 is handled, and any other number throws NotSupportedException, which ends
        /// decoding of the file.
        /// </summary>
        private unsafe void ReadProductDefinitionSection4(Grib2Section section)
        {
            RequireLength(section.Bytes, 4, section.SectionId);
            fixed (byte* source = section.Bytes)
            {
                byte* current = source;
                var numberOfExtraCoordinatesAfterDefinition = Endian.Swap(*(ushort*) current);
                current += 2;
                var productDefinitionTemplateNumber = Endian.Swap(*(ushort*) current);
                current += 2;

                switch (productDefinitionTemplateNumber)
                {
                    case 0:
                        // Marshal.SizeOf gives the explicit struct size of 25, so the body must
                        // hold 29 bytes before PtrToStructure copies them from just after the
                        // four-byte prefix.
                        RequireLength(section.Bytes, 4 + Marshal.SizeOf(typeof (ProductDefinitionTemplate4_0)),
                                      section.SectionId);
                        var productDefinitionTemplate4_0 =
                            (ProductDefinitionTemplate4_0) (Marshal.PtrToStructure(new IntPtr(current),
                                                                                    typeof (ProductDefinitionTemplate4_0)));
                        // PtrToStructure copies the bytes in file order, so the multibyte fields
                        // stay big-endian until this swap.
                        productDefinitionTemplate4_0.EndianSwap();
                        _currentEntry.ProductDefinitionTemplate4_0 = productDefinitionTemplate4_0;
                        break;
                    default:
                        throw new NotSupportedException("Product definition template not supported: " +
                                                        productDefinitionTemplateNumber);
                }
            }
        }

        /// <summary>
        /// Reads the point count and template number, copies the remaining bytes into a new array
        /// and parses them with the matching template reader; for example, a 21-byte body yields a
        /// 15-byte template array.
        /// </summary>
        private unsafe void ReadDataRepresentationSection5(Grib2Section section)
        {
            RequireLength(section.Bytes, 6, section.SectionId);
            fixed (byte* source = section.Bytes)
            {
                byte* current = source;
                var template = new DataRepresentationSection5();
                template.Section = section;
                template.NumberOfDataPoints = Endian.Swap(*(uint*) current);
                current += 4;
                template.DataRepresentationTemplateNumber = Endian.Swap(*(ushort*) current);
                current += 2;
                var templateBytes = new byte[section.Bytes.Length - ((int) (current - source))];
                Array.Copy(section.Bytes, ((int) (current - source)), templateBytes, 0, templateBytes.Length);

                switch (template.DataRepresentationTemplateNumber)
                {
                    case 3:
                        //Grid point data - complex packing and spatial differencing
                        DataRepresentationTemplate5_3 template5_3 = ReadDataRepresentationTemplate5_3(template,
                                                                                                       templateBytes);
                        template.Template = template5_3;
                        break;

                    case 40:
                        //Grid point data - JPEG2000
                        DataRepresentationTemplate5_40 template5_40 =
                            ReadDataRepresentationTemplate5_40(template, templateBytes);
                        template.Template = template5_40;
                        break;
                }

                // Added even when the template number is neither 3 nor 40 and Template stays null,
                // so the n-th section 5 still lines up with the n-th section 7.
                _dataRepresentations.Add(template);
            }
        }

        /// <summary>
        /// Parses the 38-byte complex packing template with offsets relative to the copied array,
        /// so offset 0 is the byte right after the template number. Scale factors are kept as raw
        /// unsigned values, and their sign bit is handled only where they are used.
        /// </summary>
        private unsafe DataRepresentationTemplate5_3 ReadDataRepresentationTemplate5_3(
            DataRepresentationSection5 section, byte[] bytes)
        {
            RequireLength(bytes, 38, 5);
            fixed (byte* source = bytes)
            {
                var template = new DataRepresentationTemplate5_3();
                template.ReferenceValueR = bytes.Ieeefloat(0);
                byte* current = source + 4;
                template.BinaryScaleFactorE = Endian.Swap(*(ushort*) current);
                current += 2;
                template.DecimalScaleFactorD = Endian.Swap(*(ushort*) current);
                current += 2;
                template.BitDepth = *current++;
                template.TypeOfOriginalFieldValues = *current++;
                template.GroupSplittingMethod = *current++;
                template.MissingValueManagement = *current++;
                // The float helper takes an array index, so the pointer's distance from source
                // gives it: 12 here and 16 for the secondary substitute, keeping pointer and index
                // reads in step.
                template.PrimaryMissingValueSubstitute = bytes.Ieeefloat((int) (current - source));
                current += 4;
                template.SecondaryMissingValueSubstitute =
                    bytes.Ieeefloat((int) (current - source));
                current += 4;
                template.NumberOfGroupsOfDataValues = Endian.Swap(*(uint*) current);
                current += 4;
                template.ReferenceForGroupWidths = *current++;
                template.NumberOfBitsUsedForGroupWidths = *current++;
                template.ReferenceForGroupsLengths = Endian.Swap(*(uint*) current);
                current += 4;
                template.LengthIncrementForGroupLengths = *current++;
                template.TrueLengthOfLastGroup = Endian.Swap(*(uint*) current);
                current += 4;
                template.NumberOfBitsUsedForScaledGroupLengths = *current++;
                template.OrderOfSpatialDifference = *current++;
                template.NumberOfBytesRequiredInDataSectionToSpecifyExtraDescriptorsForSpatialDifferencing =
                    *current++;
                return template;
            }
        }

        /// <summary>
        /// Parses the 12 bytes of the JPEG2000 template: a four-byte reference value, two two-byte
        /// scale factors and four single bytes.
        /// </summary>
        private unsafe DataRepresentationTemplate5_40 ReadDataRepresentationTemplate5_40(
            DataRepresentationSection5 section, byte[] bytes)
        {
            RequireLength(bytes, 12, 5);
            fixed (byte* source = bytes)
            {
                var template = new DataRepresentationTemplate5_40();
                template.ReferenceValueR = bytes.Ieeefloat(0);
                byte* current = source + 4;
                template.BinaryScaleFactorE = Endian.Swap(*(ushort*) current);
                current += 2;
                template.DecimalScaleFactorD = Endian.Swap(*(ushort*) current);
                current += 2;
                template.BitDepth = *current++;
                template.TypeOfOriginalFieldValues = *current++;
                template.TypeOfCompressionUsed = *current++;
                template.TargetCompressionRatio = *current++;
                return template;
            }
        }

        private void ReadBitmapSection6(Grib2Section section)
        {
            //Not implemented, this section has never been used
        }

        private unsafe void ReadDataSection7(Grib2Section section)
        {
            // _sectionIterations[7] was just updated for this section, so the first section 7 in
            // the file takes the first section 5, the second takes the second, and so on; a
            // section 7 without an earlier section 5 to match makes this index fail.
            DataRepresentationSection5 drs5 = _dataRepresentations[_sectionIterations[7]];
            Console.WriteLine("GRIB2 point template: {0} - {1}", drs5.DataRepresentationTemplateNumber,
                              drs5.NumberOfDataPoints);

            // Template numbers other than 3 and 40 leave DataF unset on the entry.
            switch (drs5.DataRepresentationTemplateNumber)
            {
                case 3:
                    _currentEntry.DataF = ReadDataSection7Template3(section, drs5,
                                                                     (DataRepresentationTemplate5_3) (drs5.Template));
                    break;

                case 40:
                    _currentEntry.DataF = ReadDataSection7Template40(section, drs5,
                                                                      (DataRepresentationTemplate5_40) (drs5.Template));
                    break;
            }
        }


        private float[] ReadDataSection7Template3(Grib2Section section, DataRepresentationSection5 drs5,
                                                   DataRepresentationTemplate5_3 template5_3)
        {
            // Unpacking combines the grid from the most recent section 3 with this message's
            // packing parameters.
            var cpwsd = new ComplexPackingWithSpatialDifferencing(section, _gridDefinitionSection3, drs5,
                                                                   template5_3);
            return cpwsd.ComplexUnpackingWithSpatial();
        }

        private float[] ReadDataSection7Template40(Grib2Section section, DataRepresentationSection5 drs5,
                                                    DataRepresentationTemplate5_40 template5_40)
        {
            int[] values = null;
            uint numberOfPoints = drs5.NumberOfDataPoints;
            float[] pvals = new float[numberOfPoints];
            float miss = 0.0f;
            int nBits = template5_40.BitDepth;
            // Values follow (R + X * 2^E) / 10^D, with E and D read as 16-bit sign-magnitude; for
            // example, R = 100, E = 0x8001 (-1), D = 1 and X = 6 give (100 + 3) / 10 = 10.3.
            float divf = (float) Math.Pow(10.0, FromSignMagnitude(template5_40.DecimalScaleFactorD, 15));
            float r = template5_40.ReferenceValueR;
            float bscale = (float) Math.Pow(2.0, FromSignMagnitude(template5_40.BinaryScaleFactorE, 15));
            bool[] bitmap = null;

            if (bitmap == null)
            {
                // A bit depth of zero means no packed values are stored, so every point gets miss,
                // which is 0.
                if (nBits == 0)
                {
                    for (int ii = 0; ii < numberOfPoints; ii++)
                    {
                        pvals[ii] = miss;
                    }
                }
                else
                {
                    if (values.Length != numberOfPoints)
                    {
                        pvals = null;
                        return null;
                    }
                    for (int ii = 0; ii < numberOfPoints; ii++)
                    {
                        pvals[ii] = (r + values[ii]*bscale)/divf;
                    }
                }
            }
            else
            {
                int m = 0;
                int n = 0;
                while (m < bitmap.Length)
                {
                    if (bitmap[m])
                        pvals[m] = (r + values[n++]*bscale)/divf;
                    else
                        pvals[m] = miss;
                    m++;
                }
            }
            return pvals;
        }
    }

    public struct GridDefinitionSection3
    {
        public byte GridDefinitionSource;

        public uint NumberOfDataPoints;

        public byte OptionalNumberOfPoints;

        public byte NumberOfPointsDefinition;

        public ushort GridDefinitionTemplateNumber;

        //Grid definition section. The template can be different depending on defined grid definition template number.
        //Not dynamic, but the types are defined befored.
        public object Template;

        public override string ToString()
        {
            return string.Format("[GridDefinitionSection3] Template: {4}, {0}, Data points: {1}, {2}, {3}",
                                 GridDefinitionSource, NumberOfDataPoints, OptionalNumberOfPoints,
                                 NumberOfPointsDefinition, GridDefinitionTemplateNumber);
        }
    }

    public struct DataRepresentationSection5
    {
        public Grib2Section Section;

        public uint NumberOfDataPoints;

        public ushort DataRepresentationTemplateNumber;

        public byte[] DataRepresentationTemplate;

        //Template that determines how the data is packed. The template can be different depending on defined packaging method.
        //Not dynamic, but the types are defined befored.
        public object Template;

        public override string ToString()
        {
            return string.Format("[DataRepresentationSection5] Template number: {0}, Points: {1}",
                                 DataRepresentationTemplateNumber, NumberOfDataPoints);
        }
    }

    public struct DataRepresentationTemplate5_40
    {
        public float ReferenceValueR;

        public ushort BinaryScaleFactorE;

        public ushort DecimalScaleFactorD;

        public byte BitDepth;

        public byte TypeOfOriginalFieldValues;

        public byte TypeOfCompressionUsed;

        public byte TargetCompressionRatio;

        public override string ToString()
        {
            return string.Format(
                "[DataRepresentationTemplate5_40] Binary scale factor: {0}, Decimal scale factor: {1}, Bit depth: {2}, Type of original field values: {3}, Type of compression: {4}",
                BinaryScaleFactorE, DecimalScaleFactorD, BitDepth, TypeOfOriginalFieldValues, TypeOfCompressionUsed);
        }
    }
}
