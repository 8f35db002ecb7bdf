/*
 * Decodes a GRIB2 grid packed with complex packing and spatial differencing into an array of
 * floats. The constructor wraps the section's bytes in a stream. ComplexUnpackingWithSpatial then
 * reads, in order, the signed spatial-differencing descriptors, the group references, the group
 * widths, the group lengths and finally the packed values, group by group. Every read goes through
 * bits2UInt, which keeps its partial byte in the bitPos and bitBuf fields, and each block restarts
 * at a byte boundary. The decoded differences are then summed back into values, scaled with the
 * reference value and the binary and decimal scale factors, and the rows are reordered for the
 * grid's scanning mode.
 */
using System;
using System.IO;

namespace Garvelin.Weather.Grib2
{
    public class ComplexPackingWithSpatialDifferencing
    {
        readonly Grib2Section _section;
        readonly DataRepresentationSection5 _drs;
        readonly DataRepresentationTemplate5_3 _template;
        readonly GridDefinitionSection3 _gridDefinitionSection3;
        /// <summary>
        /// Read cursor over section.Bytes. Bit reads start at its first byte and only move forward,
        /// so the order of the reads in ComplexUnpackingWithSpatial matters.
        /// </summary>
        private readonly MemoryStream raf;
        private readonly GridDefinitionTable3_0 _table;
        /// <summary>
        /// Number of bits not yet consumed that bitBuf still holds; zero means the next read loads
        /// a fresh byte. Setting both fields to zero drops the rest of the current byte, so the
        /// next read starts at the next byte boundary.
        /// </summary>
        private int bitPos;
        int bitBuf;
        int scanMode;
        /// <summary>
        /// Points per grid row (Ni), used by scanningModeCheck to cut the array into rows.
        /// </summary>
        uint Xlength;
        readonly StreamWriter _sw;
        public ComplexPackingWithSpatialDifferencing(Grib2Section section, GridDefinitionSection3 
            gridDefinitionSection3, DataRepresentationSection5 drs5, DataRepresentationTemplate5_3 template5_3)
        {
            _section = section;
            _drs = drs5;
            _template = template5_3;
            this._gridDefinitionSection3 = gridDefinitionSection3;
            // The cast requires the grid definition to carry a GridDefinitionTable3_0 template;
            // any other template type throws InvalidCastException here.
            _table = (GridDefinitionTable3_0)_gridDefinitionSection3.Template;
            raf = new MemoryStream(section.Bytes);
            // StreamWriter.Null discards everything, so each trace WriteLine in the decoder has no
            // output.
            _sw = StreamWriter.Null;
        }

        /// <summary>
        /// Returns one scaled value per data point of section 5, in scan order, or null when any of
        /// these do not fit: the group count, a group width, the group lengths, the order of
        /// spatial differencing or the differencing start values. Under missing value management 1,
        /// missing points keep the primary substitute unscaled.
        /// </summary>
        public float[] ComplexUnpackingWithSpatial()
        {
            _sw.WriteLine("----");
            var missingValueManagement = _template.MissingValueManagement;
            _sw.WriteLine("DS mvm=" + missingValueManagement);
            var primaryMissingValueSubstitute = _template.PrimaryMissingValueSubstitute;
            _sw.WriteLine("DS pmv=" + primaryMissingValueSubstitute);
            var numberOfGroupsNG = _template.NumberOfGroupsOfDataValues;
            _sw.WriteLine("DS NG=" + numberOfGroupsNG);
            // Output size is the number of data points of section 5. Group lengths that add up
            // past it make the method return null instead of writing out of range.
            var dataPointCount = (int) _drs.NumberOfDataPoints;
            // At least one group is needed because the last group is always addressed as NG - 1.
            if (numberOfGroupsNG < 1 || numberOfGroupsNG > dataPointCount)
            {
                _sw.WriteLine("DS bad number of groups NG=" + numberOfGroupsNG);
                return null;
            }

            var ival1 = 0;
            var ival2 = 0;

            var s1 = 0;
            var s2 = 0;
            var min = 0;

            var orderOfSpatialDifference = _template.OrderOfSpatialDifference;
            var extra = _template.NumberOfBytesRequiredInDataSectionToSpecifyExtraDescriptorsForSpatialDifferencing;
            _sw.WriteLine("DS os="+orderOfSpatialDifference+" ds ="+extra);
            bitPos = 0;
            bitBuf = 0;
           // Each descriptor is one sign bit followed by extra*8-1 magnitude bits; for example, 2
           // descriptor bytes give a 1-bit sign and a 15-bit magnitude.
           extra = extra*8-1;
            // Order 1 stores the first original value and the minimum of the first differences.
            // Order 2 stores the first two original values and the minimum of the second
            // differences.
            if (orderOfSpatialDifference == 1)
            {
                int signf = bits2UInt(1, raf);
                ival1 = bits2UInt(extra, raf);
                if (signf == 1)
                {
                    ival1 = -ival1;
                }
                int signl = bits2UInt(1, raf);
                ival2 = bits2UInt(extra, raf);
                if (signl == 1)
                {
                    ival2 = -ival2;
                }
            }
            else if (orderOfSpatialDifference == 2)
            {
                int signf1 = bits2UInt(1, raf);
                s1 = bits2UInt(extra, raf);
                if (signf1 == 1)
                {
                    s1 = -s1;
                }
                int signf2 = bits2UInt(1, raf);
                s2 = bits2UInt(extra, raf);
                if (signf2 == 1)
                {
                    s2 = -s2;
                }
                int signMin = bits2UInt(1, raf);
                min = bits2UInt(extra, raf);
                if (signMin == 1)
                {
                    min = -min;
                }
                _sw.WriteLine("DS ds ="+extra+" h1=" + s1 + " h2 =" + s2 + " hMin=" + min);
            }
            else
            {
                _sw.WriteLine("DS error os="+orderOfSpatialDifference+" ds ="+extra);
                return null;
            }

            // Group reference values of BitDepth bits each; the reset before the loop starts them
            // at the byte after the descriptors.
            int[] X1 = new int[(int) numberOfGroupsNG];
            var nb = _template.BitDepth;
            _sw.WriteLine("DS nb="+nb);
            bitPos = 0;
            bitBuf = 0;
            for (var i = 0; i < numberOfGroupsNG; i++)
            {
                X1[i] = bits2UInt(nb, raf);
                _sw.WriteLine("DS X1[ i ]=" + X1[i]);
            }

            // Group widths in bits: the reference width plus an increment per group, stored in
            // NumberOfBitsUsedForGroupWidths bits.
            int[] NB = new int[(int) numberOfGroupsNG];
            nb = _template.NumberOfBitsUsedForGroupWidths;
            _sw.WriteLine("DS nb="+nb);
            bitPos = 0;
            bitBuf = 0;
            for (var i = 0; i < numberOfGroupsNG; i++)
            {
                NB[i] = _template.ReferenceForGroupWidths + bits2UInt(nb, raf);
                _sw.WriteLine("DS NB[ i ]=" + NB[i]);
            }

            // Group lengths are scaled as reference plus stored value times increment, so
            // reference 10, increment 2 and a stored 3 give 16 points. countlg only feeds the
            // trace.
            int[] L = new int[(int) numberOfGroupsNG];
            var countlg = 0;
            var groupLengthsReference = (int) _template.ReferenceForGroupsLengths;
            _sw.WriteLine("DS ref=" +groupLengthsReference);
            var lenIncrement = _template.LengthIncrementForGroupLengths;
            _sw.WriteLine("DS len_inc=" +lenIncrement);
            nb = _template.NumberOfBitsUsedForScaledGroupLengths;
            _sw.WriteLine("DS nb=" + nb);
            bitPos = 0;
            bitBuf = 0;
            for (var i = 0; i < numberOfGroupsNG; i++)
            {
                L[i] = groupLengthsReference + bits2UInt(nb, raf) * lenIncrement;
                _sw.WriteLine("DS L[ i ]=" + L[i]);
                countlg += L[i];
            }

            _sw.WriteLine("DS countL="+countlg);

            var data = new float[dataPointCount];
            _sw.WriteLine("DS countL="+countlg +" dataPoints=");
            // bitsmv1[n] is the all-ones value of an n-bit field (bitsmv1[3] is 7), which marks a
            // missing value in a group of width n.
            var bitsmv1 = new int[31];
            for (var i = 0; i < 31; i++)
            {
                bitsmv1[i] = (int) Math.Pow(2, i) - 1;
                _sw.WriteLine("DS bitsmv1[ "+i+" ] =" + bitsmv1[i]);
            }

            // With missing value management 1 each width is used as an index into bitsmv1, so a
            // width outside 0..30 is rejected before any value is read.
            if (missingValueManagement == 1)
            {
                for (var i = 0; i < numberOfGroupsNG; i++)
                {
                    if (NB[i] < 0 || NB[i] >= bitsmv1.Length)
                    {
                        _sw.WriteLine("DS bad group width NB[ " + i + " ]=" + NB[i]);
                        return null;
                    }
                }
            }

            var count = 0;
            Xlength = _table.Ni;

            // Packed values start at the next byte boundary after the group lengths.
            bitPos = 0;
            bitBuf = 0;
            // Every group but the last takes its length from L; the last takes
            // TrueLengthOfLastGroup in the loop below.
            for (var i = 0; i < numberOfGroupsNG - 1; i++)
            {
                _sw.WriteLine("DS pmv=" + primaryMissingValueSubstitute);
                _sw.WriteLine("DS count=" + count);
                _sw.WriteLine("DS L[ "+i+" ]=" + L[i]);
                _sw.WriteLine("DS NB[ "+i+" ]=" + NB[i]);
                _sw.WriteLine("DS X1[ " +i+" ]=" + X1[i]);
                _sw.WriteLine("DS cumlative L[i] =" + (count + L[i]));

                for (var j = 0; j < L[i]; j++)
                {
                    if (count >= data.Length)
                    {
                        _sw.WriteLine("DS bad group lengths count=" + count);
                        return null;
                    }
                    // A zero-width group stores no bits: every point equals the group reference,
                    // or the substitute when missing value management is 1 and the reference is
                    // all ones.
                    if (NB[i] == 0)
                    {
                        if (missingValueManagement == 0)
                        {
                            data[count++] = X1[i];
                        } else if (missingValueManagement == 1)
                        {
                            data[count++] = X1[i] == bitsmv1[_template.BitDepth] ? primaryMissingValueSubstitute : X1[i];
                        }

                    }
                    else
                    {
                        // groupValue is added to the group reference. Under management 1, an
                        // all-ones value of the group's width marks the point missing; for
                        // example, width 4 with value 15.
                        var groupValue = bits2UInt(NB[i], raf);
                        if (missingValueManagement == 0)
                        {
                            data[count++] = X1[i] + groupValue;
                        } else if (missingValueManagement == 1) // Missing value management. Primary, secondary substitution
                        {
                            if (groupValue == bitsmv1[NB[i]])
                            {
                                data[count++] = primaryMissingValueSubstitute; // we use primary for now
                            }
                            else
                            {
                                data[count++] = X1[i] + groupValue;
                            }
                        }
                    }
                }
            }
            // The last group follows the same rules as the loop above, only with the true length
            // from the template in place of L.
            var temp = _template.TrueLengthOfLastGroup;
            _sw.WriteLine("DS last=" + temp);
            for (var j = 0; j < temp; j++)
            {
                if (count >= data.Length)
                {
                    _sw.WriteLine("DS bad last group length count=" + count);
                    return null;
                }
                if (NB[numberOfGroupsNG - 1] == 0)
                {
                    if (missingValueManagement == 0)
                    {
                        data[count++] = X1[(int) numberOfGroupsNG - 1];
                    } else if (missingValueManagement == 1)
                    {
                        data[count++] = X1[(int) numberOfGroupsNG - 1] == bitsmv1[_template.BitDepth] ? primaryMissingValueSubstitute : X1[(int) numberOfGroupsNG - 1];
                    }
                }
                else
                {
                    var groupValue = bits2UInt(NB[(int) numberOfGroupsNG - 1], raf);
                    if (missingValueManagement == 0)
                    {
                        data[count++] = X1[(int) numberOfGroupsNG - 1] + groupValue;
                    } else if (missingValueManagement == 1)
                    {
                        if (groupValue == bitsmv1[NB[(int) numberOfGroupsNG - 1]])
                        {
                            data[count++] = primaryMissingValueSubstitute; // again,primary missing value for now.
                        }
                        else
                        {
                            data[count++] = X1[(int) numberOfGroupsNG - 1] + groupValue;
                        }
                    }
                }
            }

            _sw.WriteLine("DS mvm ="+missingValueManagement);
            // The stored values are still differences; the steps below turn them back into field
            // values in place.
            if (orderOfSpatialDifference == 1)
            {
                var sum = 0f;
                if (missingValueManagement == 0)
                {
                    // The minimum is added from index 1 on, then index 0 is overwritten with the
                    // first value. Each later point becomes the previous point plus its first
                    // difference.
                    for (var i = 1; i < data.Length; i++)
                    {
                        data[i] += ival2;
                    }

                    // Example: first value 10, minimum -2 and decoded [_,3,1,2] become [10,1,-1,0]
                    // before the running sum and [10,11,10,10] after it.
                    data[0] = ival1;

                    for (var i = 1; i < data.Length; i++)
                    {
                        data[i] = data[i - 1] + data[i];
                    }
                }
                else
                {
                    // Under management 1 the substitute marks missing points, and they are
                    // skipped. The first other point takes the first value and later ones get the
                    // minimum added. The running sum then links each point to the previous
                    // non-missing one.
                    float prev = primaryMissingValueSubstitute;
                    var init = 0;
                    for (var i = 0; i < data.Length; i++)
                    {
                        if (data[i] != primaryMissingValueSubstitute)
                        {
                            if (init == 0)
                            {
                                data[i] = ival1;
                                prev = data[i];
                                init = i+1;
                            }
                            else
                            {
                                data[i] += ival2;
                            }
                        }
                    }

                    _sw.WriteLine("DS data[ 0 ] =" + data[0]);

                    // If prev still holds the substitute, no point took the first value (for
                    // instance when every point is missing), and the method returns null.
                    if (prev == primaryMissingValueSubstitute)
                    {
                        _sw.WriteLine("DS bad spatial differencing data");
                        return null;
                    }

                    // init is one past the first non-missing point, so that point keeps the first
                    // value.
                    for (var i = init; i < data.Length; i++)
                    {
                        if (data[i] != primaryMissingValueSubstitute)
                        {
                            _sw.WriteLine("DS i=" + i + " sum =" + sum);
                            data[i] = prev + data[i];
                            prev = data[i];
                            _sw.WriteLine("DS data[ " + i + " ] =" + data[i]);
                        }
                    }
                }
            }
            else if (orderOfSpatialDifference == 2)
            {
                // hmin is the first difference s2 - s1, which seeds the running sum of second
                // differences.
                float hmin = s2 - s1;
                float sum = 0;

                if (missingValueManagement == 0)
                {
                    for (var i = 2; i < data.Length; i++)
                    {
                        data[i] += min; // now contains g2; that we'll replace below.
                    }

                    data[0] = s1;
                    data[1] = s2;
                    sum = hmin;

                    // Each point adds the running first difference to the previous value. Example:
                    // s1 = 5, s2 = 7, min = 0 and a decoded second difference of 1 at index 2 give
                    // sum 3 and data[2] = 10.
                    for (var i = 2; i < data.Length; i++)
                    {
                        sum += data[i];
                        data[i] = data[i - 1] + sum;
                    }
                }
                else // Missing value management. Primary, secondary substitution
                {
                    // The first two non-missing points take s1 and s1 + hmin. After the second of
                    // them, init is set one past its index, so the summing loop starts after it.
                    var init = 0;
                    float prev = primaryMissingValueSubstitute;
                    for (var i = 0; i < data.Length; i++)
                    {
                        if (data[i] != primaryMissingValueSubstitute)
                        {
                            if (init == 0)
                            {
                                data[i] = s1;
                                sum = 0;
                                prev = data[i];
                                init++;
                            } else if (init == 1)
                            {
                                data[i] = s1 + hmin;
                                sum = hmin;
                                prev = data[i];
                                init = i + 1;
                            }
                            else
                            {
                                data[i] += min;
                            }
                        }
                    }

                    if (prev == primaryMissingValueSubstitute)
                    {
                        _sw.WriteLine("DS bad spatial differencing data");
                        return null;
                    }

                    for (var i = init; i < data.Length; i++)
                    {
                        if (data[i] != primaryMissingValueSubstitute)
                        {
                            _sw.WriteLine("DS i=" + i + " sum =" + sum);
                            sum += data[i];
                            _sw.WriteLine("DS before data[ " + i + " ] =" + data[i]);
                            data[i] = prev + sum;
                            prev = data[i];
                            _sw.WriteLine("DS after data[ " + i + " ] =" + data[i]);
                        }
                    }
                }
            }

            // D and E are sign-magnitude: the top bit of the 16 marks a negative factor.
            var D = Grib2Reader.FromSignMagnitude(_template.DecimalScaleFactorD, 15);
            _sw.WriteLine("DS D=" +D);
            // The final value is (R + X * 2^E) / 10^D; for example, R = 100, X = 5, E = 1 and D =
            // 1 give 11.
            var DD = (float) Math.Pow(10d, D);
            _sw.WriteLine("DS DD="+DD);
            var R = _template.ReferenceValueR;
            _sw.WriteLine("DS R="+R);
            var E = Grib2Reader.FromSignMagnitude(_template.BinaryScaleFactorE, 15);
            _sw.WriteLine("DS E="+E);
            var EE = (float) Math.Pow(2d, E);
            _sw.WriteLine("DS EE="+EE);
            if (missingValueManagement == 0)
            {
                for (var i = 0; i < data.Length; i++)
                {
                    data[i] = (R + data[i] * EE) / DD;
                }
            }
            else
            {
                // Points equal to the substitute are left as stored, so the substitute itself is
                // never scaled.
                for (var i = 0; i < data.Length; i++)
                {
                    if (data[i] != primaryMissingValueSubstitute)
                    {
                        data[i] = (R + data[i] * EE) / DD; // reject missing values
                    }
                }
            }

            scanMode = _table.ScanningMode;
            scanningModeCheck(data);

            return data;
        }

        /// <summary>
        /// Reverses the points within rows in place. Modes 0 and 64, or a zero row length, leave
        /// the data as is. Modes 128 and 192 reverse every row, and any other mode reverses only
        /// the odd rows (the second, the fourth and so on). A trailing partial row shorter than
        /// Xlength is not touched.
        /// </summary>
        private void scanningModeCheck(float[] data)
        {
            if (scanMode == 0 || scanMode == 64 || Xlength == 0)
            {
                return;
            }
            float temp ;
            int mid;
            int mid1;
            if ((scanMode == 128) || (scanMode == 192))
            {
                mid = (int)Xlength / 2;
                for (uint j = 0; j + Xlength <= data.Length; j = j + Xlength)
                {
                    for (int i = 0; i < mid; i++)
                    {
                        temp = data[j + i];
                        data[j + i] = data[(j + Xlength) - i - 1];
                        data[(j + Xlength) - i - 1] = temp;
                    }
                }
            }
            else
            {
                mid1 = (int)Xlength / 2;
                for (uint j = 0; j + Xlength <= data.Length; j = j + Xlength)
                {
                    if (((int)(j / Xlength) % 2) == 1)
                    {
                        for (int i = 0; i < mid1; i++)
                        {
                            temp = data[j + i];
                            data[j + i] = data[(j + Xlength) - i - 1];
                            data[(j + Xlength) - i - 1] = temp;
                        }
                    }
                }
            }
            
        }

        /// <summary>
        /// Reads the next nb bits, most significant first, as a non-negative int, continuing from
        /// the partial byte left by the previous call. Example: reading 12 bits from byte-aligned
        /// 0xAB 0xCD yields 0xABC and leaves bitPos 4 with bitBuf 0xD. nb = 0 reads nothing and
        /// returns 0.
        /// </summary>
        private int bits2UInt(int nb, MemoryStream raf)
        {
            var nBits = nb;
            
            var returnValue = 0;
            if (bitPos == 0 && nb > 0)
            {
                bitBuf = raf.ReadByte();
                bitPos = 8;
            }

            int right;

            while (true)
            {
                // right is the number of bits still needed beyond those left in bitBuf; while it
                // is positive, all of bitBuf is shifted into place and the next byte is loaded.
                right = nBits - bitPos;
                if (right <= 0)
                {
                    break;
                }
                returnValue = returnValue | (bitBuf << right);
                nBits = nBits - bitPos;
                bitBuf = raf.ReadByte();
                bitPos = 8;
            }

            // Takes the top nBits of the bitPos bits left, then masks bitBuf down to the bits not
            // yet consumed.
            returnValue = returnValue | (bitBuf >> -right);
            bitPos = bitPos - nBits;
            bitBuf = bitBuf & (255 >> (8 - bitPos));
            return (returnValue);
        }
    }
}
