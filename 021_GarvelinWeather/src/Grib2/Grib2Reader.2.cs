/*
 * Walks the sections of one or more GRIB2 messages in a file and fills one Grib2Entry per message.
 * The base class calls ProcessGribHeaderData at each message header and ProcessSection for each
 * section until the end marker. Section 1 fills the reference time and section 3 fills the grid,
 * and both are stored as the file is read. Section 4 fills the product template. Each section 5 is
 * queued in order, and the nth section 7 in the file is unpacked with the nth queued section 5, so
 * the two lists must stay aligned across all messages.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Garvelin.Weather.Grib2
{
    public class Grib2Reader : Grib2ReaderBase
    {
        private readonly List<Grib2Entry> _entries;
        private Grib2Entry _currentEntry;
        private GridDefinitionSection3 _gridDefinitionSection3;

        public Grib2Date Date { get; private set; }

        /// <summary>
        /// Disposing the reader closes the file, but the returned entry list stays usable because
        /// it holds only decoded values.
        /// </summary>
        public static IList<Grib2Entry> Decode(string path)
        {
            // Wraps the file in "using" to ensure it's disposed
            using(var reader = new Grib2Reader(path))
            {
                reader.ProcessContents();
                return reader.Entries;
            }
        }

        /// <summary>
        /// Every section 5 is appended, even one with an unhandled template, so its index always
        /// matches the count of data sections that follow.
        /// </summary>
        private readonly System.Collections.Generic.IList<DataRepresentationSection5> _dataRepresentations = new System.Collections.Generic.List<DataRepresentationSection5>();
        /// <summary>
        /// Maps a section id to how many times it has appeared, minus one: the first section 7 gets
        /// 0. The counts are never reset between messages.
        /// </summary>
        private readonly System.Collections.Generic.IDictionary<int, int> _sectionIterations = new System.Collections.Generic.Dictionary<int, int>();

        private Grib2Reader(string path)
            : base(path)
        {
            _entries = new List<Grib2Entry>();
        }

        /// <summary>
        /// Runs once per message before its sections, so every later Read method writes into the
        /// entry created here.
        /// </summary>
        protected override void ProcessGribHeaderData(Grib2Type grib2Type, ulong lengthBytes)
        {
            _currentEntry = new Grib2Entry(grib2Type);
            _entries.Add(_currentEntry);
        }

        protected override void ProcessSection(Grib2Section section)
        {
            if (_sectionIterations.ContainsKey(section.SectionId) == false)
            {
                _sectionIterations.Add(section.SectionId, 0);
            }
            else {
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
                case 3:
                    ReadGridDefinitionSection3(section);
                    break;
                case 4:
                    ReadProductDefinitionSection4(section);
                    break;
                case 5:
                    ReadDataRepresentationSection5(section);
                    break;
                case 6:
                    ReadBitmapSection6(section);
                    break;
                case 7:
                    ReadDataSection7(section);
                    break;
                default:
                    // Section 8 never gets here, because ReadSection returns null on the end
                    // marker; any other unknown id stops decoding with NotImplementedException.
                    throw new NotImplementedException("Cannot proccess section " + section.SectionId);
            }
        }

        public IList<Grib2Entry> Entries
        {
            get { return _entries; }
        }

        /// <summary>
        /// Throws FormatException on a null array or one shorter than required, before any unsafe
        /// pointer read can go past its end.
        /// </summary>
        private static void EnsureLength(byte[] bytes, int required)
        {
            if (bytes == null || bytes.Length < required)
            {
                throw new FormatException("GRIB2 section too short");
            }
        }

        /// <summary>
        /// GRIB2 stores signed values as sign and magnitude, not two's complement: 0x8003 gives -3
        /// and 0x0003 gives 3.
        /// </summary>
        private static int SignMagnitude16(int value)
        {
            return (value & 0x8000) != 0 ? -(value & 0x7FFF) : value;
        }

        /// <summary>
        /// Same rule for 32-bit fields: 0x80000005 gives -5.
        /// </summary>
        private static int SignMagnitude32(uint value)
        {
            return (value & 0x80000000u) != 0 ? -(int)(value & 0x7FFFFFFFu) : (int)value;
        }

        private unsafe void ReadIdentificationSection1(Grib2Section section)
        {
            // The reference time starts 7 bytes into the payload, which is after the 5-byte header
            // already removed by ReadSection.
            EnsureLength(section.Bytes, 7 + Marshal.SizeOf(typeof(Grib2Date)));
            fixed (byte* ptr = section.Bytes)
            {
                var current = ptr + 7;
                // Date keeps only the latest section 1 read, while every entry gets its own copy
                // as ReferenceTime.
                Date = Grib2Date.FromPointer(current);

                _currentEntry.ReferenceTime = Date.ToDateTime();
            }
        }

        private void ReadLocalUseSection2(Grib2Section section)
        {
            // Do Nothing
        }

        private unsafe void ReadGridDefinitionSection3(Grib2Section section)
        {
            byte[] bytes = section.Bytes;
            // Nine bytes cover the fixed header: source (1), point count (4), two 1-byte fields
            // and the template number (2).
            EnsureLength(bytes, 9);
            fixed (byte* ptr = bytes)
            {
                var current = ptr;
                _gridDefinitionSection3 = new GridDefinitionSection3();
                _gridDefinitionSection3.GridDefinitionSource = *(current++);
                _gridDefinitionSection3.NumberOfDataPoints = Endian.Swap(*((uint*) current));
                current += 4;
                _gridDefinitionSection3.OptionalNumberOfPoints = *(current++);
                _gridDefinitionSection3.NumberOfPointsDefinition = *(current++);
                _gridDefinitionSection3.GridDefinitionTemplateNumber = Endian.Swap(*((ushort*) current));
                current += 2;
                // Only template 0 is parsed; for other template numbers Template stays null.
                if (_gridDefinitionSection3.GridDefinitionTemplateNumber == 0)
                {
                    // 9 header bytes plus 58 template bytes, taken as 1+1+4+1+4+1+4 for the earth
                    // shape and 4 each for Ni, Nj, angle and subdivision, then La1, Lo1, the flags
                    // byte, La2, Lo2, Di, Dj and the scanning mode, gives 67.
                    EnsureLength(bytes, 67);
                    GridDefinitionTable3_0 gdr = new GridDefinitionTable3_0();
                    gdr.ShapeOfEarth = *(current++);
                    gdr.ScaleFactorOfRadiusOfSphericalEarth = *(current++);
                    gdr.ScaleValueOfRadiusOfSphericalEarth = Endian.Swap(*((uint*) current));
                    current += 4;
                    gdr.ScaleFactorOfMajorAxisOfOblateSpheroidEarth = *(current++);
                    gdr.ScaledValueOfMajorAxisOfOblateSpheroidEarth = Endian.Swap(*((uint*) current));
                    current += 4;
                    gdr.ScaleFactorOfMinorAxisOfOblateSpheroidEarth = *(current++);
                    gdr.ScaledValueOfMinorAxisOfOblateSpheroidEarth = Endian.Swap(*((uint*) current));
                    current += 4;
                    gdr.Ni = Endian.Swap(*((uint*) current));
                    current += 4;
                    gdr.Nj = Endian.Swap(*((uint*) current));
                    current += 4;
                    gdr.BasicAngleOfInitialProductionDomain = Endian.Swap(*((uint*) current));
                    current += 4;
                    gdr.SubdivisionOfBasicAngle = Endian.Swap(*((uint*) current));
                    current += 4;
                    // Grid corner coordinates can be negative, so they go through sign-magnitude
                    // decoding, while Ni, Nj, Di and Dj are used as unsigned.
                    gdr.La1 = SignMagnitude32(Endian.Swap(*((uint*) current)));
                    current += 4;
                    gdr.Lo1 = SignMagnitude32(Endian.Swap(*((uint*) current)));
                    current += 4;
                    gdr.ResolutionAndComponentFlags = *(current++);
                    gdr.La2 = SignMagnitude32(Endian.Swap(*((uint*) current)));
                    current += 4;
                    gdr.Lo2 = SignMagnitude32(Endian.Swap(*((uint*) current)));
                    current += 4;
                    gdr.Di = Endian.Swap(*((uint*) current));
                    current += 4;
                    gdr.Dj = Endian.Swap(*((uint*) current));
                    current += 4;
                    gdr.ScanningMode = *(current++);
                    _gridDefinitionSection3.Template = gdr;
                }
            }
        }
        
        private unsafe void ReadProductDefinitionSection4(Grib2Section section)
        {
            // Four bytes hold the coordinate count and template number that come before the
            // template body.
            EnsureLength(section.Bytes, 4);
            fixed (byte* ptr = section.Bytes)
            {
                var current = ptr;
                var numberOfCoordinates = Endian.Swap(*((ushort*)current));
                current += 2;
                var templateNumber = Endian.Swap(*((ushort*)current));
                current += 2;

                if (templateNumber == 0)
                {
                    // Requires the marshalled struct to fit in the bytes after the 4-byte prefix,
                    // so PtrToStructure cannot read past the array.
                    EnsureLength(section.Bytes, 4 + Marshal.SizeOf(typeof(ProductDefinitionTemplate4_0)));
                    var dto = (ProductDefinitionTemplate4_0)Marshal.PtrToStructure(new IntPtr(current), typeof(ProductDefinitionTemplate4_0));
                    // The marshalled copy goes through its EndianSwap before it is stored on the
                    // current entry.
                    dto.EndianSwap();
                    _currentEntry.ProductDefinitionTemplate4_0 = dto;
                }
                else {
                    // Any template other than 0 aborts decoding of the whole file.
                    throw new NotSupportedException("Product definition template not supported: " + templateNumber);
                }
            }
        }

        private unsafe void ReadDataRepresentationSection5(Grib2Section section)
        {
            EnsureLength(section.Bytes, 6);
            fixed (byte* ptr = section.Bytes)
            {
                var current = ptr;
                var drs5 = new DataRepresentationSection5();
                drs5.Section = section;
                drs5.NumberOfDataPoints = Endian.Swap(*((uint*) current));
                current += 4;
                drs5.DataRepresentationTemplateNumber = Endian.Swap(*((ushort*) current));
                current += 2;

                // Everything after the 4-byte point count and 2-byte template number becomes the
                // template bytes, which are indexed from 0 by the template readers.
                var template = new byte[section.Bytes.Length - (int)(current - ptr)];
                Array.Copy(section.Bytes, (int)(current - ptr), template, 0, template.Length );
                
                // Templates other than 3 and 40 leave Template null; the data section for them
                // then sets no values.
                switch (drs5.DataRepresentationTemplateNumber)
                {
                    case (0x03):
                        // Complex Packing with Spatial Differencing
                        var drs5_03 = this.ReadDataRepresentationTemplate5_3(drs5, template);
                        drs5.Template = drs5_03;
                        break;
                    case (40):
                        var drs5_40 = this.ReadDataRepresentationTemplate5_40(drs5, template);
                        drs5.Template = drs5_40;
                        break;
                }


        
                _dataRepresentations.Add(drs5);
            }
        }

        private unsafe DataRepresentationTemplate5_3 ReadDataRepresentationTemplate5_3(DataRepresentationSection5 section, byte[] bytes)
        {
                // The template needs 38 bytes: 4+2+2+1+1+1+1, two 4-byte missing-value floats, 4,
                // 1, 1, 4, 1, 4, then three single bytes.
                EnsureLength(bytes, 38);
                var template = new DataRepresentationTemplate5_3();
               
                // The reference value goes through Endian.Ieeefloat rather than a pointer cast
                // because its four bytes need reversing into a float.
                template.ReferenceValueR = Endian.Ieeefloat(bytes, 0);

                 fixed (byte* ptr = bytes)
                 {
                var current = ptr + 4;
                template.BinaryScaleFactorE = Endian.Swap(*((ushort*)current));
                current += 2;
                template.DecimalScaleFactorD = Endian.Swap(*((ushort*)current));
                current += 2;
                template.BitDepth = *(current++);
                template.TypeOfOriginalFieldValues = *(current++);
                template.GroupSplittingMethod = *(current++);
                template.MissingValueManagement = *(current++);
                // The offset passed to Ieeefloat is the pointer's distance from the array start,
                // here 12, so both ways of reading stay in step.
                template.PrimaryMissingValueSubstitute = Endian.Ieeefloat(bytes, (int)(current-ptr));
                current += 4;
                template.SecondaryMissingValueSubstitute = Endian.Ieeefloat(bytes, (int)(current - ptr));
                current += 4;
                template.NumberOfGroupsOfDataValues = Endian.Swap(*((uint*)current));
                current += 4;
                template.ReferenceForGroupWidths = *(current++);
                template.NumberOfBitsUsedForGroupWidths = *(current++);
                template.ReferenceForGroupsLengths = Endian.Swap(*((uint*)current));
                current += 4;
                template.LengthIncrementForGroupLengths = *(current++);
                template.TrueLengthOfLastGroup = Endian.Swap(*((uint*)current));
                current += 4;
                template.NumberOfBitsUsedForScaledGroupLengths = *(current++);
                template.OrderOfSpatialDifference = *(current++);
                template.NumberOfBytesRequiredInDataSectionToSpecifyExtraDescriptorsForSpatialDifferencing = *(current++);

                return template;
                }
        }

        private unsafe DataRepresentationTemplate5_40 ReadDataRepresentationTemplate5_40(DataRepresentationSection5 section, byte[] bytes)
        {
            // Twelve bytes: a 4-byte float, two 2-byte scale factors and four single-byte fields.
            EnsureLength(bytes, 12);
            var template = new DataRepresentationTemplate5_40();
            template.ReferenceValueR = Endian.Ieeefloat(bytes, 0);

            fixed (byte* ptr = bytes)
            {
                var current = ptr + 4;
                template.BinaryScaleFactorE = Endian.Swap(*((ushort*)current));
                current += 2;
                template.DecimalScaleFactorD = Endian.Swap(*((ushort*)current));
                current += 2;
                template.BitDepth = *(current++);
                template.TypeOfOriginalFieldValues = *(current++);
                template.TypeOfCompressionUsed = *(current++);
                template.TargetCompressionRatio = *(current++);

                return template;
            }
        }
        private void ReadBitmapSection6(Grib2Section section)
        {
        }

        private void ReadDataSection7(Grib2Section section)
        {
            // The zero-based count of section 7 sections seen so far picks the section 5 queued in
            // the same position.
            var drs5 = _dataRepresentations[_sectionIterations[7]];

            System.Console.WriteLine("GRIB2 point template: {0} - {1}", drs5.DataRepresentationTemplateNumber, drs5.NumberOfDataPoints);

            switch (drs5.DataRepresentationTemplateNumber)
            {
                case 0x03:
                    // Template is stored boxed as object, so it is unboxed to the struct type that
                    // the template number says it holds.
                    _currentEntry.DataF = this.ReadDataSection7Template3(section, drs5, ((DataRepresentationTemplate5_3)drs5.Template));
                    break;
                case 40:
                    _currentEntry.DataF = this.ReadDataSection7Template40(section, drs5, ((DataRepresentationTemplate5_40)drs5.Template));
                    break;
            }
        }

        private float[] ReadDataSection7Template3(Grib2Section section, DataRepresentationSection5 drs5, DataRepresentationTemplate5_3 template5_3)
        {
           // Uses the most recent section 3 read, so the grid must come before the data section it
           // describes.
           var complex = new ComplexPackingWithSpatialDifferencing(section, _gridDefinitionSection3, drs5, template5_3);
                        
           return complex.ComplexUnpackingWithSpatial();
        }

        private float[] ReadDataSection7Template40(Grib2Section section, DataRepresentationSection5 drs5, DataRepresentationTemplate5_40 template5_40)
        {
            // from section 7
            int[] dataValues = null;

            uint numberOfDataPoints = drs5.NumberOfDataPoints;
            
            float[] data = new float[numberOfDataPoints];
            float m_fMissingValue = 0;
            int bitDepth = template5_40.BitDepth;
            // The decimal factor D is turned into the divisor 10^D; raw 1 gives 10, and raw 0x8001
            // gives 0.1.
            float scaleFactor = (float)(Math.Pow(10, SignMagnitude16((int)template5_40.DecimalScaleFactorD)));
            float referenceValue = template5_40.ReferenceValueR;
            // The binary factor E is turned into the multiplier 2^E; raw 0x8001 gives 0.5.
            float scaleValue = (float)Math.Pow(2, SignMagnitude16((int)template5_40.BinaryScaleFactorE));
            
            bool[] table630 = null;

            if (table630 == null)
            {
                // A bit depth of 0 means no packed values are present, so every point is set to 0.
                if (bitDepth == 0)
                {
                    for (int i = 0; i < numberOfDataPoints; i++)
                    {
                        data[i] = m_fMissingValue;
                    }
                }
                else
                {
                    if (dataValues.Length != numberOfDataPoints)
                    {
                        data = null;
                        return null;
                    }

                    for (int i = 0; i < numberOfDataPoints; ++i)
                    {
                        // Y = (R + X*2^E) / 10^D; with R = 250, E = -1, D = 1 and X = 20 this
                        // gives (250 + 10) / 10 = 26.
                        data[i] = (referenceValue + dataValues[i] * scaleValue) / scaleFactor;
                    }
                }
            }
            else
            {
                int j = 0;
                for (int i = 0; i < table630.Length; ++i)
                {
                    if (table630[i])
                    {
                        data[i] = (referenceValue + dataValues[j++] * scaleValue) / scaleFactor;
                    }
                    else
                    {
                        data[i] = m_fMissingValue;
                    }
                }
            }

            return data;
        }
    }
}
