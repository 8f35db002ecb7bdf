/*
 * Encodes a NotamDefinition as bytes and decodes it back. WriteEntity writes a fixed-layout
 * NotamMeta header holding the scalar fields, then the strings NOF, NotamId, FIR, Code, Location
 * and Description. ReadEntity reads the header at offset 0 and the strings from NotamMeta.Size on,
 * in the same order, so the two orders must stay in step. NotamMeta does the field mapping both
 * ways, with sentinels for missing values, and the public Id field keeps the NotamId of the last
 * record read.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using PRITEDEX.Freedom.Domain;
using PRITEDEX.Freedom.Drawing;
using Garvelin.Components.Common;
using Garvelin.IO;
using Garvelin.Vector.Domain;

namespace PRITEDEX.Freedom.DataAccess.Notams
{
    public class NotamDriver : VectorEntityReader<NotamDefinition>
    {
        /// <summary>
        /// Set by each ReadEntity that gets as far as decoding the strings; it is empty before the
        /// first read, and a read that fails earlier leaves it unchanged.
        /// </summary>
        public String Id = string.Empty;

        protected override byte[] WriteEntity(NotamDefinition entity)
        {
            var buffer = new List<byte>();
            var notamMeta = new NotamMeta(entity);
            buffer.AddRange(ValueTypeHelper.StructToBuffer(notamMeta));
            base.WriteLongString(buffer, entity.NOF);
            base.WriteLongString(buffer, entity.NotamId);
            base.WriteLongString(buffer, entity.FIR);
            base.WriteLongString(buffer, entity.Code);
            base.WriteLongString(buffer, entity.Location);
            base.WriteLongString(buffer, entity.Description);

            return buffer.ToArray();
        }

        protected override NotamDefinition ReadEntity(byte[] inputStream)
        {
            try
            {
                // Any exception while decoding is caught and returns default(NotamDefinition),
                // with null strings and Id 0, so callers get a default struct rather than an
                // exception.
                NotamMeta notamMeta = ValueTypeHelper.BufferToStruct<NotamMeta>(inputStream, 0);
                int pos = NotamMeta.Size;
                string nof = base.ReadLongString(ref pos, inputStream);
                string id = base.ReadLongString(ref pos, inputStream);
                string fir = base.ReadLongString(ref pos, inputStream);
                string code = base.ReadLongString(ref pos, inputStream);
                string location = base.ReadLongString(ref pos, inputStream);
                string description = base.ReadLongString(ref pos, inputStream);
                // The six strings should end exactly at the buffer's end; on any mismatch
                // Debugger.Break is called, and the decoded record is still returned.
                if ((pos) != inputStream.Length)
                {
                    Debugger.Break();
                }
                Id = id;
                return notamMeta.ToNotamDefinition(nof, id, fir, code, location, description);
            }
            catch (Exception)
            {
                return default(NotamDefinition);
            }
        }

        public override EnumWrapper GetStyleMappings()
        {
            return new EnumWrapper(typeof(NotamDefinition.NotamQcodeStyle), false);
        }

        #region OCG1.1 compatibility

        /// <summary>
        /// Public passthroughs to the protected WriteEntity and ReadEntity, with the same byte
        /// format, the same default-on-failure and the same update of Id.
        /// </summary>
        public byte[] WriteOutEntity(NotamDefinition entity)
        {
            return WriteEntity(entity);
        }

        public NotamDefinition ReadInEntity(byte[] inputStream)
        {
            return ReadEntity(inputStream);
        }

        #endregion OCG1.1 compatibility

        #region Nested type: NotamMeta

        /// <summary>
        /// Explicit offsets and Size fix the header at 104 bytes, so stored records depend on this
        /// layout: moving or resizing a field misreads existing data. Year at 12 and read at 56
        /// each take a four-byte slot. The gaps between offsets give an eight-byte ResourceIndex at
        /// 76 and a sixteen-byte RectangleF at 84, which leaves centreIcon ending at 104.
        /// </summary>
        [StructLayout(LayoutKind.Explicit, Size = 104)]
        private struct NotamMeta
        {
            /// <summary>
            /// ReadEntity starts the strings at this many bytes, so it must equal the header length
            /// that StructToBuffer writes.
            /// </summary>
            public static readonly int Size = ValueTypeHelper.GetSize<NotamMeta>();
            [FieldOffset(0)]
            private readonly int id;
            [FieldOffset(4)]
            private readonly NOTAMSeries series;
            [FieldOffset(8)]
            private readonly int number;
            [FieldOffset(12)]
            private readonly byte year;
            [FieldOffset(16)]
            private readonly NOTAMType type;
            [FieldOffset(20)]
            private readonly NOTAMTraffic traffic;
            [FieldOffset(24)]
            private readonly NOTAMPurpose purpose;
            [FieldOffset(28)]
            private readonly NOTAMScope scope;
            [FieldOffset(32)]
            private readonly double from;
            [FieldOffset(40)]
            private readonly double to;
            [FieldOffset(48)]
            private readonly Distance top;
            [FieldOffset(52)]
            private readonly Distance bottom;
            [FieldOffset(56)]
            private readonly bool read;
            [FieldOffset(60)]
            private readonly NOTAMSeries cancelSeries;
            [FieldOffset(64)]
            private readonly int cancelNumber;
            [FieldOffset(68)]
            private readonly byte cancelYear;
            [FieldOffset(72)]
            private readonly int radius;
            [FieldOffset(76)]
            private readonly ResourceIndex pointsIndex;
            [FieldOffset(84)]
            private readonly RectangleF shapeExtent;
            [FieldOffset(100)]
            private readonly int centreIcon;

            public NotamMeta(NotamDefinition entity)
            {
                id = entity.Id;
                series = entity.Series;
                number = entity.Number;
                year = entity.Year;
                type = entity.Type;
                traffic = entity.Traffic;
                purpose = entity.Purpose;
                scope = entity.Scope;
                // Dates travel as OLE Automation date doubles; the DateTime Kind is not kept.
                from = entity.From.ToOADate();
                to = entity.To.ToOADate();
                top = entity.Top;
                bottom = entity.Bottom;
                read = entity.Read;
                cancelSeries = entity.CancelSeries;
                // Null becomes -1 for the number and 255 for the year, and ToNotamDefinition maps
                // those back to null, so a real cancel number of -1 or a cancel year of 255 also
                // reads back as null.
                cancelNumber = entity.CancelNumber.HasValue ? entity.CancelNumber.Value : -1 ;
                cancelYear = entity.CancelYear.HasValue ? entity.CancelYear.Value : (byte)255;
                radius = entity.Radius;
                pointsIndex = entity.PointsIndex;
                shapeExtent = entity.ShapeExtent;
                // The icon is stored one up, so the zero that records without one hold reads back as
                // no icon.
                centreIcon = entity.CentreIcon.HasValue ? (int)entity.CentreIcon.Value + 1 : 0;
            }

            /// <summary>
            /// ReadEntity supplies the strings; every other field comes from the header, reversing
            /// each conversion the constructor made.
            /// </summary>
            public NotamDefinition ToNotamDefinition(string nof, string notamId, string fir, string code, string location, string description)
            {
                var def = new NotamDefinition();
                def.NOF = nof;
                def.NotamId = notamId;
                def.FIR = fir;
                def.Code = code;
                def.Location = location;
                def.Description = description;
                def.Bottom = bottom;
                def.CancelNumber = cancelNumber == -1 ? null : (int?)cancelNumber;
                def.CancelSeries = cancelSeries;
                def.CancelYear = cancelYear == 255 ? null : (byte?)cancelYear;
                def.From = DateTime.FromOADate(from);
                def.Id = id;
                def.Number = number;
                def.Purpose = purpose;
                def.Radius = radius;
                def.Read = read;
                def.Scope = scope;
                def.Series = series;
                def.To = DateTime.FromOADate(to);
                def.Top = top;
                def.Traffic = traffic;
                def.Type = type;
                def.Year = year;
                def.PointsIndex = pointsIndex;
                def.ShapeExtent = shapeExtent;
                // A stored 3 becomes icon value 2; a stored 0 means no icon.
                def.CentreIcon = centreIcon == 0 ? null : (NotamCentreIcon?)(centreIcon - 1);

                return def;
            }
        }

        #endregion Nested type: NotamMeta
    }
}
