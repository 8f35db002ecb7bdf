/*
 * Builds GRIB2 messages byte by byte for a global one-degree grid, writes them to temporary files,
 * decodes them with Grib2Reader, and compares point values against the formulas that produced the
 * data. Message packs a field with complex packing, spatial differencing and one group per row;
 * options switch on a binary scale, fewer rows, missing value management or zero-bit group
 * lengths. BitWriter packs the data section most significant bit first, while Section and Bytes
 * lay out big-endian headers. Each test decodes its own file and deletes it afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Garvelin.Weather.Grib2;
using Xunit;

namespace Garvelin.MissionControl.Tests.Weather
{
    public class Grib2DecodingTests
    {
        // a GFS 1-degree grid: 360 columns east from 0, 181 rows south from 90
        const int Ni = 360, Nj = 181;

        /// <summary>
        /// Fields in tenths of m/s: UTenths never drops below 60, which gives the 6.0 minimum
        /// checked later, and VTenths ranges from -35 to 14.
        /// </summary>
        internal static int UTenths(int row, int col) => 60 + row % 30 * 3 + col % 24 * 2;
        internal static int VTenths(int row, int col) => -35 + (row * 7 + col) % 50;

        [Fact]
        public void UAndVMessagesPackedWithSpatialDifferencingGiveTheWindAtAPoint()
        {
            var path = Path.Combine(Path.GetTempPath(), "gfs-" + Guid.NewGuid().ToString("N") + ".grib2");
            try
            {
                using (var file = File.Create(path))
                {
                    // U with second-order differences (as GFS packs), V with first-order
                    var u = Message(2, 2, UTenths, 2);
                    var v = Message(2, 3, VTenths, 1);
                    file.Write(u, 0, u.Length);
                    file.Write(v, 0, v.Length);
                }

                var entries = Grib2Reader.Decode(path);

                // Two messages in one file give two entries, told apart by parameter number.
                Assert.Equal(2, entries.Count);
                var uEntry = entries.Single(e => e.ProductDefinitionTemplate4_0.ParameterCategory == CodeTable4_1.Momentum && e.ProductDefinitionTemplate4_0.ParameterNumber == 2);
                var vEntry = entries.Single(e => e.ProductDefinitionTemplate4_0.ParameterNumber == 3);
                Assert.Equal(new DateTime(2024, 5, 16, 0, 0, 0), uEntry.ReferenceTime);

                // 51N 1W: row 39, column 359
                Assert.Equal(UTenths(39, 359) / 10f, uEntry.GetValueF(51, -1), 3);
                // 90N 0E is the first grid point, and 90S 160W is row 180, column 200.
                Assert.Equal(VTenths(39, 359) / 10f, vEntry.GetValueF(51, -1), 3);
                Assert.Equal(UTenths(0, 0) / 10f, uEntry.GetValueF(90, 0), 3);
                Assert.Equal(VTenths(180, 200) / 10f, vEntry.GetValueF(-90, -160), 3);
                Assert.Equal(6.0f, uEntry.MinF, 3);

                File.WriteAllText(path, "not a forecast");
                // Text that does not begin a GRIB message must raise FormatException rather than
                // yield entries.
                Assert.Throws<FormatException>(() => Grib2Reader.Decode(path));
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void ANegativeBinaryScaleFactorHalvesThePackedValues()
        {
            var u = DecodeSingle(Message(2, 2, UTenths, 2, binaryScale: -1));

            // Example: UTenths(39, 359) = 60 + 9 * 3 + 23 * 2 = 133; Message stores (133 + 40) <<
            // 1 = 346, and decoding gives -40 + 346 * 2^-1 = 133 tenths, or 13.3.
            Assert.Equal(UTenths(39, 359) / 10f, u.GetValueF(51, -1), 3);
        }

        [Fact]
        public void AGridOfTwoRowsDecodesToItsOwnNumberOfPoints()
        {
            var u = DecodeSingle(Message(2, 2, UTenths, 2, rows: 2));

            // Two rows give 720 points; latitude 89 is row 1, the last row, whose latitude Message
            // encodes as 91 - 2 = 89.
            Assert.Equal(2 * Ni, u.DataF.Length);
            Assert.Equal(UTenths(1, 10) / 10f, u.GetValueF(89, 10), 3);
        }

        [Fact]
        public void AConstantRowWithMissingValueManagementKeepsItsValue()
        {
            // Rows above 90 all hold 50, so their first-order differences are zero and their
            // groups are constant with width 0; 10S 10E is row 100, column 10, giving 10 % 7 = 3
            // tenths.
            var u = DecodeSingle(Message(2, 2, (row, col) => row < 90 ? 50 : col % 7, 1, missingValue: 9999));

            Assert.Equal(5f, u.GetValueF(51, -1), 3);
            Assert.Equal(0.3f, u.GetValueF(-10, 10), 3);
        }

        [Fact]
        public void GroupLengthsPackedInNoBitsLeaveThePackedValuesInPlace()
        {
            // With lengthBits 0 the group length block holds no bits, and every group takes the
            // reference length Ni.
            var u = DecodeSingle(Message(2, 2, UTenths, 2, lengthBits: 0));

            Assert.Equal(UTenths(39, 359) / 10f, u.GetValueF(51, -1), 3);
        }

        /// <summary>The one entry Grib2Reader decodes from a file holding the message.</summary>
        private static Grib2Entry DecodeSingle(byte[] message)
        {
            var path = Path.Combine(Path.GetTempPath(), "gfs-" + Guid.NewGuid().ToString("N") + ".grib2");
            try
            {
                File.WriteAllBytes(path, message);
                return Grib2Reader.Decode(path).Single();
            }
            finally
            {
                File.Delete(path);
            }
        }

        /// <summary>
        /// One GRIB2 message on the grid, or on its first rows: template 3.0, product 4.0, data
        /// representation 5.3 (complex packing, spatial differencing of the given order, a group
        /// per row, group lengths in lengthBits bits), no bitmap, on the isobaric level of these
        /// pascals. Values are tenths offset by the reference value R = -4.0 m/s (D = 1, E = 0, or
        /// E = binaryScale, zero or less, with the packed values scaled up to match). With a
        /// missing value, missing value management is 1 with that substitute, and no point missing.
        /// </summary>
        internal static byte[] Message(byte category, byte number, Func<int, int, int> tenths, int order, int pascals = 85000, int binaryScale = 0, int rows = Nj, float? missingValue = null, int lengthBits = 1)
        {
            // Adding 40 makes every packed value non-negative against the reference -40, and
            // shifting left by -binaryScale doubles the values that the negative exponent then
            // halves back.
            var f = new int[Ni * rows];
            for (int row = 0; row < rows; row++)
                for (int col = 0; col < Ni; col++)
                    f[row * Ni + col] = (tenths(row, col) + 40) << -binaryScale;

            var g = new int[f.Length];
            // The first order values keep g = 0 and are carried separately as extra descriptors;
            // subtracting the smallest difference minsd makes every later g non-negative.
            for (int n = order; n < f.Length; n++)
                g[n] = order == 2 ? f[n] - 2 * f[n - 1] + f[n - 2] : f[n] - f[n - 1];
            int minsd = g.Skip(order).Min();
            for (int n = order; n < f.Length; n++)
                g[n] -= minsd;

            int spare = missingValue == null ? 0 : 1; // keeps free the all-ones values and references, which mark missing points
            var x1 = new int[rows];
            var widths = new int[rows];
            for (int i = 0; i < rows; i++)
            {
                var group = g.Skip(i * Ni).Take(Ni).ToArray();
                x1[i] = group.Min();
                // Bits gives the width of a row's range; a row whose values are all equal gets
                // width 0 and no spare, so a constant group stays at zero bits.
                widths[i] = Bits(group.Max() - x1[i] + (group.Max() > x1[i] ? spare : 0));
            }
            // Widths are stored as offsets from the smallest one, and references and width offsets
            // get at least one bit each.
            int refWidth = widths.Min();
            int x1Bits = Math.Max(1, Bits(x1.Max() + spare));
            int widthBits = Math.Max(1, Bits(widths.Max() - refWidth));

            var data = new BitWriter();
            // Extra descriptors are 16 bits in sign and magnitude: minsd = -3 is written as
            // 0x8003.
            foreach (var d in order == 2 ? new[] { f[0], f[1], minsd } : new[] { f[0], minsd })
                data.Write((d < 0 ? 0x8000 : 0) | Math.Abs(d), 16);
            foreach (var x in x1) data.Write(x, x1Bits);
            // Each block (references, widths, lengths, packed values) starts on a byte boundary,
            // so Align follows each one.
            data.Align();
            foreach (var w in widths) data.Write(w - refWidth, widthBits);
            data.Align();
            for (int i = 0; i < rows; i++) data.Write(0, lengthBits); // every group Ni long
            data.Align();
            for (int i = 0; i < rows; i++)
                for (int j = 0; j < Ni; j++)
                    data.Write(g[i * Ni + j] - x1[i], widths[i]);
            data.Align();

            var s = new List<byte>();
            Section(s, 1, Bytes(7, 2), Bytes(0, 2), new byte[] { 2, 1, 1 }, Bytes(2024, 2), new byte[] { 5, 16, 0, 0, 0, 0, 1 });
            // Grid section: Ni by rows points, first latitude 90 in millionths of a degree, last
            // latitude 91 - rows degrees, with the top bit set when that is negative, so 181 rows
            // end at -90 and 2 rows end at 89.
            Section(s, 3, new byte[] { 0 }, Bytes(Ni * rows, 4), new byte[] { 0, 0 }, Bytes(0, 2),
                new byte[] { 6, 0 }, Bytes(0, 4), new byte[] { 0 }, Bytes(0, 4), new byte[] { 0 }, Bytes(0, 4),
                Bytes(Ni, 4), Bytes(rows, 4), Bytes(0, 4), Bytes(0, 4), Bytes(90000000, 4), Bytes(0, 4), new byte[] { 48 },
                Bytes(rows > 91 ? 0x80000000L | (rows - 91) * 1000000L : (91 - rows) * 1000000L, 4), Bytes(359000000, 4), Bytes(1000000, 4), Bytes(1000000, 4), new byte[] { 0 });
            // Product section: the given category and number on level type 100 at the given
            // pressure in pascals.
            Section(s, 4, Bytes(0, 2), Bytes(0, 2), new byte[] { category, number, 2, 0, 96 }, Bytes(0, 2), new byte[] { 0, 1 },
                Bytes(3, 4), new byte[] { 100, 0 }, Bytes(pascals, 4), new byte[] { 255, 0 }, Bytes(0, 4));
            // Representation section: reference -40 as a big-endian float, E in sign and
            // magnitude, D = 1, then the reference and width sizes computed above; missing value
            // management is 1 only when a substitute value is passed.
            Section(s, 5, Bytes(Ni * rows, 4), Bytes(3, 2), Float(-40f), Bytes(binaryScale < 0 ? 0x8000 | -binaryScale : 0, 2), Bytes(1, 2),
                new byte[] { (byte)x1Bits, 0, 1, (byte)(missingValue == null ? 0 : 1) }, Float(missingValue ?? 0), Float(0), Bytes(rows, 4),
                new byte[] { (byte)refWidth, (byte)widthBits }, Bytes(Ni, 4), new byte[] { 1 }, Bytes(Ni, 4), new byte[] { (byte)lengthBits, (byte)order, 2 });
            Section(s, 6, new byte[] { 255 });
            Section(s, 7, data.ToArray());
            s.AddRange(new byte[] { 55, 55, 55, 55 });

            var message = new List<byte> { 71, 82, 73, 66, 0, 0, 0, 2 };
            // The last eight bytes of the indicator hold the whole message length, its own 16
            // bytes plus all sections.
            message.AddRange(Bytes(16 + s.Count, 8));
            message.AddRange(s);
            return message.ToArray();
        }

        /// <summary>
        /// Number of bits needed for a non-negative value: Bits(0) = 0, Bits(5) = 3.
        /// </summary>
        static int Bits(int value)
        {
            int bits = 0;
            for (; value > 0; value >>= 1) bits++;
            return bits;
        }

        static void Section(List<byte> message, byte id, params byte[][] parts)
        {
            // The length includes the section's 4 length bytes and its 1 id byte as well as the
            // parts.
            message.AddRange(Bytes(5 + parts.Sum(p => p.Length), 4));
            message.Add(id);
            foreach (var p in parts) message.AddRange(p);
        }

        /// <summary>
        /// Writes the low count bytes of value, most significant first: Bytes(2024, 2) gives 7,
        /// 232.
        /// </summary>
        static byte[] Bytes(long value, int count)
        {
            var bytes = new byte[count];
            for (int i = count - 1; i >= 0; i--, value >>= 8)
                bytes[i] = (byte)value;
            return bytes;
        }

        /// <summary>
        /// BitConverter returns the host's byte order, so reversing it gives big-endian order on a
        /// little-endian host.
        /// </summary>
        static byte[] Float(float value) => Enumerable.Reverse(BitConverter.GetBytes(value)).ToArray();

        /// <summary>
        /// _used counts the bits filled in the last byte, and 8 means the next bit needs a new
        /// byte. Write emits the value's low bits from the highest down, so writing 5 in 3 bits
        /// gives 101. Align leaves the rest of the byte zero.
        /// </summary>
        class BitWriter
        {
            readonly List<byte> _bytes = new List<byte>();
            int _used = 8;

            public void Write(int value, int bits)
            {
                for (int b = bits - 1; b >= 0; b--)
                {
                    if (_used == 8) { _bytes.Add(0); _used = 0; }
                    if (((value >> b) & 1) != 0) _bytes[_bytes.Count - 1] |= (byte)(0x80 >> _used);
                    _used++;
                }
            }

            public void Align() => _used = 8;

            public byte[] ToArray() => _bytes.ToArray();
        }
    }
}
