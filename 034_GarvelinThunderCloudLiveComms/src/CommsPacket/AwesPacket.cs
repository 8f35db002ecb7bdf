/*
 * Wraps a raw byte frame and offers big-endian helpers for reading and writing its fields. The
 * last two bytes of the frame hold a checksum, and byte 1 holds the message type. SetChecksum
 * fills the checksum from CalculateChecksum, and Checksum reads it back. CopyToBuffer advances a
 * shared offset so that fields can be written one after another.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Garvelin.ThunderCloud.LiveComms.CommsPacket
{
    public class AwesPacket
    {
        public byte[] Data;
        public UInt16 Checksum
        {
            get
            {
                return AwesPacket.ToUshort(Data, Data.Length - 2);
            }
        }
        public byte MessageType { get { return Data[1]; } }
        public AwesPacket(int size)
        {
            Data = new byte[size];
        }
        /// <summary>
        /// Copies the input, so later changes to the caller's array do not reach Data.
        /// </summary>
        public AwesPacket(byte[] data)
        {
            Data = new byte[data.Length];
            data.CopyTo(Data, 0);
        }

        /// <summary>
        /// Sums bytes 1 through Length-3, skipping byte 0 and the two checksum bytes; for example,
        /// a 6-byte frame sums Data[1], Data[2] and Data[3]. Frames of 3 bytes or fewer give 0, and
        /// in the default unchecked context the ushort sum wraps at 65536.
        /// </summary>
        public UInt16 CalculateChecksum()
        {
            UInt16 checksum = 0;
            //calculate checksum
            if (Data != null && Data.Length > 3)
            {
                for (int i = 1; i < Data.Length - 2; i++)
                {
                    checksum += Data[i];
                }
            }
            return checksum;
        }

        public void SetChecksum()
        {
            UInt16 checksum = CalculateChecksum();
            CopyTo(Data, this.Data.Length - 2, checksum);
        }

        #region utility Functions

        /// <summary>
        /// Big-endian: bytes 0x12 then 0x34 give 0x1234.
        /// </summary>
        public static UInt16 ToUshort(byte[] buffer, int offset)
        {
            Byte ub0, ub1;
            ub0 = buffer[offset++];
            ub1 = buffer[offset];
            return (UInt16)((ub0 << 8) + (ub1));
        }

        /// <summary>
        /// Big-endian; a first byte of 0x80 or more gives a negative int.
        /// </summary>
        public static int ToInt(byte[] buffer, int offset)
        {
            Byte ub0, ub1, ub2, ub3;
            ub0 = buffer[offset++];
            ub1 = buffer[offset++];
            ub2 = buffer[offset++];
            ub3 = buffer[offset];
            return (ub0 << 24) + (ub1 << 16) + (ub2 << 8) + (ub3);
        }

        public static void CopyTo(byte[] buffer, int offset, UInt16 value)
        {
            buffer[offset++] = (Byte)(value >> 8);
            buffer[offset] = (Byte)(value & 0xFF);
        }

        public static void CopyTo(byte[] buffer, int offset, int value)
        {
            buffer[offset++] = (Byte)(value >> 24);
            buffer[offset++] = (Byte)(value >> 16);
            buffer[offset++] = (Byte)(value >> 8);
            buffer[offset] = (Byte)(value & 0xFF);
        }

        /// <summary>
        /// Chooses the encoding by the boxed runtime type, so an int argument is written as 4 bytes
        /// even if its value fits in a byte. Advances offset by the size written and returns that
        /// size. Any other type throws before offset moves.
        /// </summary>
        public static int CopyToBuffer(byte[] buffer, ref int offset, object obj)
        {
            int size = 0;
            if (obj is Byte)
            {
                Byte val = (Byte)obj;
                buffer[offset] = val;
                size = 1;
            }
            else if (obj is UInt16)
            {
                UInt16 val = (UInt16)obj;
                CopyTo(buffer, offset, val);
                size = 2;
            }
            else if (obj is Int32)
            {
                Int32 val = (Int32)obj;
                CopyTo(buffer, offset, val);
                size = 4;
            }
            else if (obj is Byte[])
            {
                Byte[] val = (Byte[])obj;
                Buffer.BlockCopy(val, 0, buffer, offset, val.Length);
                size = val.Length;
            }
            else
            {
                throw new ApplicationException("Unsupported data type " + obj.GetType());
            }
            offset += size;
            return size;
        }

        /// <summary>
        /// Pads or truncates to size characters before UTF-8 encoding, so the result is exactly
        /// size bytes only when every kept character is ASCII.
        /// </summary>
        public static Byte[] GetByteArray(string s, int size)
        {
            return System.Text.Encoding.UTF8.GetBytes(s.PadRight(size).Substring(0, size));
        }

        public static string GetString(byte[] buffer, int offset, int length)
        {

            char[] value = new char[length / 2];
            System.Buffer.BlockCopy(buffer, offset, value, 0, length);
            return new string(value);
        }

        /// <summary>
        /// Copies up to size bytes and pads the rest with 0x20 spaces; for example, {1,2} with size
        /// 4 gives {1,2,0x20,0x20}. Longer input is cut at size.
        /// </summary>
        public static byte[] GetSafeArray(byte[] data, int size)
        {
            byte[] ret = new byte[size];
            for (int i = 0; i < size; i++)
            {
                if (i < data.Length)
                {
                    ret[i] = data[i];
                }
                else
                {
                    ret[i] = 0x20;
                }
            }
            return ret;
        }
        #endregion
    }
}
