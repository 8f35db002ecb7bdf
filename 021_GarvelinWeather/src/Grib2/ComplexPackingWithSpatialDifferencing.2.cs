/*
 * Decodes one GRIB2 field stored with complex packing and spatial differencing into a float array.
 * ComplexUnpackingWithSpatial reads bit fields from a MemoryStream over the section bytes through
 * bits2UInt, which keeps its partial-byte state in bitPos and bitBuf. It reads the sign-magnitude
 * differencing descriptors first, then the per-group reference values, widths and lengths, then
 * the packed values group by group. It then undoes first- or second-order differencing and applies
 * the reference value and the binary and decimal scale factors. Last, scanningModeCheck reorders
 * rows, relying on scanMode and Xlength that the main method sets just before calling it.
 */
using System;
using System.IO;
using Garvelin.Components.Common;

namespace Garvelin.Weather.Grib2
{
    public class ComplexPackingWithSpatialDifferencing
    {
        private readonly Grib2Section _section;
        private readonly DataRepresentationSection5 _drs;
        private readonly DataRepresentationTemplate5_3 _template;
        private readonly GridDefinitionSection3 _gridDefinitionSection3;
        /// <summary>
        /// Byte source for bits2UInt; nothing seeks it, so its position only moves forward and the
        /// order of reads must match the layout of the packed bytes.
        /// </summary>
        private readonly MemoryStream raf;
        private readonly GridDefinitionTable3_0 _table;
        /// <summary>
        /// Count of unread bits left in bitBuf, from 0 to 8; zero makes the next non-empty read
        /// fetch a fresh byte. Resetting it and bitBuf to zero drops the rest of the current byte,
        /// so the next field starts on a byte boundary.
        /// </summary>
        private int bitPos;
        /// <summary>
        /// Holds the unread low bits of the last byte taken from raf; consumed high bits are masked
        /// off after each read.
        /// </summary>
        private int bitBuf;
        private int scanMode ;
        /// <summary>
        /// Row length in points, taken from Ni of the grid template; scanningModeCheck treats data
        /// as consecutive rows of this length.
        /// </summary>
        private uint Xlength;
        private readonly StreamWriter _sw;

        public ComplexPackingWithSpatialDifferencing(Grib2Section section, GridDefinitionSection3 gridDefinitionSection3, DataRepresentationSection5 drs5, DataRepresentationTemplate5_3 template5_3)
        {
            _section = section;
            _drs = drs5;
            _template = template5_3;
            _gridDefinitionSection3 = gridDefinitionSection3;
            // Ni and ScanningMode are later read from this template 3.0 view of the grid.
            _table = ((GridDefinitionTable3_0) _gridDefinitionSection3.Template);
            raf = new MemoryStream(section.Bytes);
            // Every diagnostic WriteLine goes to StreamWriter.Null, which discards it.
            _sw = StreamWriter.Null;
        }

      
        /// <summary>
        /// Returns decoded values in grid order, or null when the differencing order is neither 1
        /// nor 2 or when no value is non-missing. The descriptors and the X1, NB and L tables each
        /// start on a byte boundary, as do the packed values after them.
        /// </summary>
        public float[] ComplexUnpackingWithSpatial()
        {
            _sw.WriteLine("----");

            int mvm = _template.MissingValueManagement;
            _sw.WriteLine("DS mvm=" + mvm);
            float pmv = _template.PrimaryMissingValueSubstitute;
            _sw.WriteLine("DS pmv=" + pmv);
            uint NG = _template.NumberOfGroupsOfDataValues;
            _sw.WriteLine("DS NG=" + NG);
            var os = _template.OrderOfSpatialDifference;
            int ibit=0;
            int bias = 0;
            int h1 = 0;
            int h2 = 0;
            int hMin = 0;
            int ds = _template.NumberOfBytesRequiredInDataSectionToSpecifyExtraDescriptorsForSpatialDifferencing;
            _sw.WriteLine("DS os=" + os + " ds =" + ds);
            bitPos = 0;
            bitBuf = 0;
            // Each descriptor is ds bytes in sign and magnitude form: one sign bit followed by
            // ds*8-1 magnitude bits, so with ds = 2 the magnitude takes 15 bits.
            ds = ds * 8 - 1;
            // First-order differencing stores the first original value (ibit) and the minimum
            // (bias) that was subtracted from the differences.
            if (os == 1) { 
                int neg = bits2UInt(1, raf);
                ibit = bits2UInt(ds, raf);
                if (neg == 1)
                {
                    ibit *= -1;
                }
                int neg2 = bits2UInt(1, raf);
                bias = bits2UInt(ds, raf);
                if (neg2 == 1)
                {
                    bias *= -1;
                }
            }
            else if (os == 2)
            {
                // Second-order differencing stores the first two original values h1 and h2 and the
                // minimum hMin of the second differences.
                int neg1 = bits2UInt(1, raf);
                h1 = bits2UInt(ds, raf);
                if (neg1 == 1)
                {
                    h1 *= -1;
                }
                int neg2 = bits2UInt(1, raf);
                h2 = bits2UInt(ds, raf);
                if (neg2 == 1)
                {
                    h2 *= -1;
                }
                int neg3 = bits2UInt(1,raf);
                hMin = bits2UInt(ds, raf);
                if (neg3 == 1)
                {
                    hMin *= -1;
                }
                _sw.WriteLine("DS ds =" + ds + " h1=" + h1 + " h2 =" + h2 + " hMin=" + hMin);
            }
            else
            {
                // Any other order ends decoding with null before any group data is read.
                _sw.WriteLine("DS error os="+ os + " ds ="+ds);
                return null;
            }

            /////////////////////////////////////////////////////////////////
            //            X1 and NB
            /////////////////////////////////////////////////////////////////
            int[] X1 = new int[NG];
            // Group reference values X1 use the field's bit depth; the reset below starts this
            // table on the next whole byte.
            int nb = _template.BitDepth;
            _sw.WriteLine("DS nb=" + nb);
           
            bitPos = 0;
            bitBuf = 0;
            for (int i = 0; i < NG; i++)
            {
                X1[i] = bits2UInt(nb, raf);
                _sw.WriteLine("DS X1[ i ]=" + X1[i]);
            }
           
            int[] NB = new int[NG];
            nb = _template.NumberOfBitsUsedForGroupWidths;
            _sw.WriteLine("DS nb=" + nb);
            bitPos = 0;
            bitBuf = 0;
            for (int i = 0; i < NG; i++)
            {
                // Widths are stored as offsets from ReferenceForGroupWidths; a width of 0 means
                // the whole group equals its X1.
                NB[i] = bits2UInt(nb, raf) + _template.ReferenceForGroupWidths;
                _sw.WriteLine("DS NB[ i ]=" + NB[i]);
            }

            //////////////////////////////////////////////////////
            //        calc L[i]
            //////////////////////////////////////////////////////
            int[] L = new int[NG];
            int   count = 0;
            int reference = (int)_template.ReferenceForGroupsLengths;
            _sw.WriteLine("DS ref=" + reference);
            int len_inc = _template.LengthIncrementForGroupLengths;
            _sw.WriteLine("DS len_inc=" + len_inc);
            nb = _template.NumberOfBitsUsedForScaledGroupLengths;
            _sw.WriteLine("DS nb=" + nb);
            bitPos = 0;
            bitBuf = 0;
            for (int i = 0; i < NG; i++)
            {
                // Lengths are scaled: reference 10, increment 2 and stored 3 give 16. count sums
                // these nominal lengths.
                L[i] = reference + bits2UInt(nb, raf) * len_inc;
                _sw.WriteLine("DS L[ i ]=" + L[i]);
                count += L[i];
            }

            /////////////////////////////////////////////////////
            //     count number of values to extract
            /////////////////////////////////////////////////////

            _sw.WriteLine("DS countL="+count);
            // The last group's nominal length is replaced by its true length: with L = {10, 10,
            // 10} and a true last length of 4 the array holds 30 - 10 + 4 = 24 values.
            float[] data = new float[count - L[NG - 1] + (int)_template.TrueLengthOfLastGroup];
            _sw.WriteLine("DS countL=" + count + " dataPoints=");
            // bitsmv1[n] is the all-ones pattern of n bits (2^n - 1, e.g. 7 for n = 3), which
            // marks a missing value under mode 1; widths from 0 to 30 can be looked up.
            int[] bitsmv1 = new int[31];
            for (int i = 0; i <31; i++) 
            {
                bitsmv1[i] = (int)Math.Pow(2, i) - 1;
                _sw.WriteLine("DS bitsmv1[ " + i + " ] =" + bitsmv1[i]);
            }
           
             count = 0;
             // Set here because scanningModeCheck reads it after decoding.
             Xlength = _table.Ni;
            bitPos = 0;
            bitBuf = 0;
            // Every group but the last is expanded with its nominal length L[i]; the last group
            // follows with its true length.
            for (int i = 0; i < NG-1; i++)
            {
                _sw.WriteLine("DS pmv=" + pmv);
                _sw.WriteLine("DS count=" + count);
                _sw.WriteLine("DS L[ " + i + " ]=" + L[i]);
                _sw.WriteLine("DS NB[ " + i + " ]=" + NB[i]);
                _sw.WriteLine("DS X1[ " + i + " ]=" + X1[i]);
                _sw.WriteLine("DS cumlative L[i] =" + (count + L[i]));
                for (int k = 0; k < L[i]; k++)
                {
                    // A zero-width group reads no bits from raf: under mode 0 or 1 each value is
                    // X1, or the substitute when X1 is all ones at the field's bit depth.
                    if (NB[i] == 0)
                    {
                        if (mvm == 0) 
                        {
                            data[count++] = X1[i];
                        }
                        else if (mvm == 1)
                        {
                            data[count++] = X1[i] == bitsmv1[_template.BitDepth] ? pmv : X1[i];
                        }
                    }
                    else
                    {
                        // The packed value is an offset from the group reference: X1 = 40, width 3
                        // and stored 5 give 45, while stored 7 (all ones) gives the substitute
                        // under mode 1.
                        int workval = bits2UInt(NB[i], raf);
                        if (mvm == 0)
                        {
                            data[count++] = X1[i] + workval;
                        }
                        else if (mvm == 1)
                        {
                            if (workval == bitsmv1[NB[i]])
                            {
                                data[count++] = pmv;
                            }
                            else
                            {
                                data[count++] = X1[i] + workval;
                            }
                        }
                    }
                }
            }

            /////////////////////////////////////////////////////////
            //
            //    handle the last group, with ( NG-1) index.
            //
            /////////////////////////////////////////////////////////
            
            uint ilast = _template.TrueLengthOfLastGroup;
            _sw.WriteLine("DS last=" + ilast);

            // Same expansion as the loop above, for TrueLengthOfLastGroup values of the final
            // group.
            for (int k = 0; k < ilast; k++)
            {
                if (NB[NG - 1] == 0)
                {
                    if (mvm == 0)
                    {
                        data[count++] = X1[NG - 1];
                    }
                    else if (mvm == 1)
                    {
                        data[count++] = X1[NG - 1] == bitsmv1[_template.BitDepth] ? pmv : X1[NG - 1];
                    }
                }
                else
                {
                   int workval = bits2UInt(NB[NG - 1], raf);

                    if (mvm == 0)
                    {
                        data[count++] = X1[NG - 1] + workval;
                    }
                    else if (mvm == 1)
                    {
                        if (workval == bitsmv1[NB[NG-1]])
                        {
                            data[count++] = pmv;
                        }
                        else
                        {
                            data[count++] = X1[NG - 1] + workval;
                        }
                    }
                }
            }

           
            /////////////////////////////////////////////////////////
            //         spatial differencing.
            /////////////////////////////////////////////////////////
            _sw.WriteLine("DS mvm =" + mvm);
            // Values now hold differences minus their removed minimum; the blocks below add it
            // back and rebuild the original integers by running sums.
            if (os == 1)
            {
                float sum = 0;
                
                if (mvm == 0)
                {
                    // Example with no missing values: ibit 100, bias -2 and stored {_, 3, 4, 1}
                    // give differences {1, 2, -1} and values {100, 101, 103, 102}.
                    for (int i = 1; i < data.Length; i++)
                    {
                       
                        data[i] += bias;
                    }
                    data[0] = ibit;
                    for (int i = 1; i <data.Length; i++)
                    {
                       
                        sum += data[i];
                        data[i] = data[0] + sum;
                    }
                }
                else
                {
                    // The first non-missing slot takes ibit and later non-missing ones get bias
                    // added; min_i is that first slot's index plus one, where the next loop
                    // starts. If no slot is non-missing, min stays pmv and null is returned.
                    float min = pmv;
                    int min_i = 0;
                    for (int j = 0; j < data.Length; j++)
                    {
                        if (data[j] != pmv)
                        {
                            if (min_i == 0)
                            {
                                data[j] = ibit;
                                min = data[j];
                                min_i = j + 1;
                            }
                            else
                            {
                                data[j] = data[j] + bias;
                            }
                        }
                    }

                    _sw.WriteLine("DS data[ 0 ] =" + data[0]);


                    if (min == pmv)
                    {
                        _sw.WriteLine("DS bad spatial differencing data");
                        return null;
                    }

                    // Each non-missing value becomes the previous non-missing value plus its
                    // difference; missing slots are skipped and keep pmv, and sum here only feeds
                    // the log.
                    for (int j = min_i; j <  data.Length; j++)
                    {
                        if (data[j] != pmv)
                        {
                            _sw.WriteLine("DS i=" + j + " sum =" + sum);
                            sum = sum + data[j];
                            data[j] = min + data[j];
                            min = data[j];
                            _sw.WriteLine("DS data[ " + j + " ] =" + data[j]);
                        }
                    }
    
                }
            }
            else if (os == 2)
            {

                // tmp is the first difference h2 - h1, the seed for rebuilding later first
                // differences from the stored second differences.
                float tmp = (h2 - h1);
                float sum = 0;
 
                if (mvm == 0)
                {
                    // Example: h1 10, h2 12, hMin 0 and stored {_, _, 1, -1}: sum goes 2, 3, 2 and
                    // the values become 10, 12, 15, 17.
                    for (int j = 2; j< data.Length; j++)
                    {     
                        data[j] += hMin;
                    }

                    data[0] = h1;
                    data[1] = h2;

                    sum = tmp;
                    for (int j = 2; j < data.Length; j++)
                    {
                        sum = sum + data[j];
                        data[j] = data[j - 1] + sum;
                    }
                }
                else
                {
                    // The first non-missing slot takes h1, the second h1 + tmp (equal to h2), and
                    // later ones get hMin added; with two such slots, min_i ends one past the
                    // second, where the running sum starts from tmp.
                    int min_i = 0;
                    float min = pmv;
                    for (int j = 0; j < data.Length; j++)
                    {
                        if (data[j] != pmv)
                        {
                            if (min_i == 0)
                            {
                                data[j] = h1;
                                sum = 0;
                                min = data[j];
                                min_i++;

                            }
                            else if (min_i == 1)
                            {
                                data[j] = h1 + tmp;
                                sum = tmp;
                                min = data[j];
                                min_i = j+1;
                            }
                            else
                            {
                                data[j] += hMin;
                            }
                        }
                    }

                    if (min == pmv)
                    {
                        _sw.WriteLine("DS bad spatial differencing data");
                        return null;
                    }

                    // sum turns second differences into the current first difference, and each
                    // non-missing value is the previous non-missing value plus that difference.
                    for (int j = min_i; j < data.Length; j++)
                    {
                        if (data[j] != pmv)
                        {
                            _sw.WriteLine("DS i=" + j + " sum =" + sum);
                            sum = sum + data[j];
                            _sw.WriteLine("DS before data[ " + j + " ] =" + data[j]);
                            data[j] = min + sum;
                            min = data[j];
                            _sw.WriteLine("DS after data[ " + j + " ] =" + data[j]);
                        }
                    }

                }

            }
            //////////////////////////////////////////////////////////
            //     Unpack Data Values using reference value 
            //         and binary and decimal scaling factors 
            //
            //         pixel = (base + (2^E)*(file.Value))/(10^D) 
            //
            //////////////////////////////////////////////////////////
            int d = (_template.DecimalScaleFactorD & 0x8000) != 0 ? -(_template.DecimalScaleFactorD & 0x7FFF) : _template.DecimalScaleFactorD;
            _sw.WriteLine("DS D=" + d);

            float DD = (float)Math.Pow(10, d);
            _sw.WriteLine("DS DD=" + DD);
            float R = _template.ReferenceValueR;
            _sw.WriteLine("DS R=" + R);
            int E = (_template.BinaryScaleFactorE & 0x8000) != 0 ? -(_template.BinaryScaleFactorE & 0x7FFF) : _template.BinaryScaleFactorE;
            _sw.WriteLine("DS E=" + E);
            float EE = (float)Math.Pow(2, E);
            _sw.WriteLine("DS EE=" + EE);

            // Example: R 250, E -1, D 1 and X 20 give (250 + 20 * 0.5) / 10 = 26. Under mode 1 pmv
            // entries are skipped, so missing points keep the substitute.
            if (mvm == 0)
            {
                for (int i = 0; i < data.Length; i++)
                {
                    data[i] = (R + data[i] * EE) / DD;

                }
            }
            else
            {
                for (int i = 0; i < data.Length; i++)
                {
                    if (data[i] != pmv)
                    {
                        data[i] = (R + data[i] * EE) / DD;
                    }

                }
            }

            /////////////////// start Scan Mode

            scanMode = _table.ScanningMode;
            // Uses scanMode and Xlength set above.
            scanningModeCheck(data);

            return data;
        }

        /// <summary>
        /// Reorders data in place, row by row of Xlength points: modes 0x00 and 0x40 leave it
        /// unchanged, 0x80 and 0xC0 reverse each row, and any other value reverses only rows whose
        /// index (start / Xlength, counted from 0) is odd.
        /// </summary>
        private void scanningModeCheck(float[] data)
        {
            if (scanMode == 0b00000000 || scanMode == 0b01000000)
            {
                // no additional scan mode. 
                return;
            }
            float auxfloat;

            if (scanMode == 0b10000000 || scanMode == 0b11000000)
            {
                // Swapping positions j and Xlength - j - 1 for j below Xlength / 2 reverses a row;
                // with odd Xlength the middle point stays put.
                uint half = Xlength / 2;
                uint start = 0;
                while (start < data.Length)
                {
                    for (int j = 0; j < half; j++)
                    {
                        auxfloat = data[start + j];
                        data[start + j] = data[start + Xlength - j - 1];
                        data[start + Xlength - j - 1] = auxfloat;
                    }
                    start += Xlength;
                }
                return;
            }
          

            uint half2 = Xlength / 2;
            uint start1 = 0;
            while (start1 < data.Length)
            {
                if (start1/ Xlength % 2 == 1)
                {
                    for (int j = 0; j < half2; j++)
                    {
                        auxfloat = data[start1 + j];
                        data[start1 + j] = data[start1 + Xlength - j - 1];
                        data[start1 + Xlength - j - 1] = auxfloat;
                    }
                }
                start1 += Xlength;
            }

        }
        

        /// <summary>
        /// Reads nb bits, most significant first, as a non-negative int. Example: byte 0b10110011
        /// and nb 3 give 0b101 = 5, leaving 0b10011 with bitPos 5; then nb 7 shifts those 5 bits
        /// left by 2, loads the next byte 0b11000000 and ORs in its top 2 bits, giving 0b1001111 =
        /// 79 with bitPos 6.
        /// </summary>
        private int bits2UInt(int nb, MemoryStream raf)
        {
            int mask = nb;
            int combo = 0;

            // A zero-bit read fetches no byte and returns 0, since the buffer then holds fewer
            // than 2^bitPos.
            if (bitPos == 0 && nb > 0)
            {
                bitBuf = (int)raf.ReadByte();
                bitPos = 8;
            }

            int rightBits2;

            // While more bits are needed than remain, the remaining bits go to their final place
            // (shifted left by the count still missing) and a new byte is loaded.
            while ((rightBits2 = mask - bitPos) > 0)
            {
                combo |= (bitBuf << rightBits2);
                mask -= bitPos;
                bitBuf = (int)raf.ReadByte();
                bitPos = 8;
            }

            // rightBits2 is now zero or negative; shifting right by its negation takes only the
            // top mask bits of the buffer.
            combo |= (bitBuf >> (-rightBits2));
            bitPos -= mask;
            // Clears the bits just consumed so the next call sees only unread bits.
            bitBuf &= ((1 << bitPos) - 1);
            return combo;
        }
    }

}
