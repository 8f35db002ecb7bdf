/*
 * Converts between structs and raw bytes using Marshal.StructureToPtr and Marshal.PtrToStructure
 * on pinned arrays or raw pointers. The size of each element is Marshal.SizeOf of the type. The
 * array overloads walk the buffer one element size at a time. The stream readers fetch exactly the
 * bytes needed through StreamHelper and then decode them from offset 0. Buffer lengths are not
 * checked apart from the array indexing used when pinning.
 */
using System;
using System.Runtime.InteropServices;
using Garvelin.Components.Common;
using Garvelin.IO.Validation;

namespace Garvelin.IO
{
    public static class ValueTypeHelper
    {
        public static int GetSize<T>() where T : struct
        {
            // This is the marshalled size, which sets both the byte layout and the buffer sizes
            // used throughout.
            return Marshal.SizeOf(typeof(T));
        }

        [NotNull]
        public static byte[] StructToBuffer<T>(this T val) where T : struct
        {
            // The buffer holds exactly one struct.
            var bytes = new byte[Marshal.SizeOf(typeof(T))];
            StructToBuffer(val, bytes, 0);
            return bytes;
        }

        [NotNull]
        unsafe public static void StructToBytes<T>(T val, byte* pBytes) where T : struct
        {
            IntPtr ptr = new IntPtr(pBytes);
            // Passing false means nothing already at the destination is freed before writing.
            Marshal.StructureToPtr(val, ptr, false);
    
        }

        [NotNull]
        unsafe public static void StructToBuffer<T>(T val, [NotNull] byte[] buffer, int startIndex) where T : struct
        {
            // Pinning at buffer[startIndex] throws if startIndex is outside the array; SizeOf
            // bytes are written from there.
            fixed (byte* p = &buffer[startIndex])
            {
                IntPtr ptr = new IntPtr(p);
                Marshal.StructureToPtr(val, ptr, false);
            }
        }

        [NotNull]
        unsafe public static T BytesToStruct<T>(byte* bytes) where T : struct
        {
            return (T)Marshal.PtrToStructure(new IntPtr(bytes), typeof(T));
        }

        public static T BufferToStruct<T>([NotNull] this byte[] buffer) where T : struct
        {
            return BufferToStruct<T>(buffer, 0);
        }

        [NotNull]
        unsafe public static T BufferToStruct<T>([NotNull] this byte[] buffer, int startIndex) where T : struct
        {
            fixed (byte* p = &buffer[startIndex])
            {
                return (T)Marshal.PtrToStructure(new IntPtr(p), typeof(T));
            }
        }

        public static T[] BufferToStructArray<T>([NotNull] this byte[] buffer, int startIndex, int length)
            where T : struct
        {
            return BufferToStructArray<T>(buffer, startIndex, length, GetSize<T>());
        }

        public static void BufferToStructArray<T>([NotNull] byte[] buffer, int startIndex, int length, 
            [NotNull] T[] items) where T : struct
        {
            BufferToStructArray(buffer, startIndex, length, GetSize<T>(), items);
        }

        public static unsafe void BufferToStructArray<T>([NotNull] byte[] buffer, int startIndex, int length,
            int structSizeBytes, [NotNull] T[] items) where T : struct
        {
            fixed (byte* p = buffer)
            {
                // Here startIndex counts structs, not bytes. Example: a size of 8, startIndex 2
                // and length 3 decode bytes 16..39 into items[0..2].
                byte* sp = p + startIndex * structSizeBytes;
                byte* ep = sp + structSizeBytes * length;
                // The items array is always filled from index 0, whatever startIndex is.
                for (int i = 0; sp < ep; sp += structSizeBytes)
                {
                    items[i++] = (T)Marshal.PtrToStructure(new IntPtr(sp), typeof(T));
                }
            }
        }
        
        public static unsafe T[] BufferToStructArray<T>([NotNull] byte[] buffer, int startIndex, int length,
            int structSizeBytes) where T : struct
        {
            // The result holds exactly length elements, decoded from startIndex times
            // structSizeBytes onward.
            var items = new T[length];
            fixed (byte* p = buffer)
            {
                byte* sp = p + startIndex * structSizeBytes;
                byte* ep = sp + structSizeBytes * length;
                for (int i = 0; sp < ep; sp += structSizeBytes)
                {
                    items[i++] = (T)Marshal.PtrToStructure(new IntPtr(sp), typeof(T));
                }
            }
            return items;
        }

        [NotNull]
        public static T[] BufferToStructArray<T>([NotNull] byte[] buffer, int startIndex) where T : struct
        {
            var structSize = GetSize<T>();
            // The count is the bytes left after startIndex structs, divided by the size, and a
            // partial trailing struct is ignored. Example: a 50-byte buffer, a size of 8 and
            // startIndex 1 give (50 - 8) / 8 = 5.
            return BufferToStructArray<T>(buffer, startIndex, (buffer.Length - startIndex*structSize)/structSize, structSize);
        }

        [NotNull]
        public static unsafe byte[] StructArrayToBuffer<T>([NotNull] T[] structures, int startIndex, int length)
            where T : struct
        {
            var structSize = GetSize<T>();

            // The buffer holds only length structs, starting with structures[startIndex] at byte
            // 0. With a length of 0, the buffer is empty and pinning buffer[0] throws
            // IndexOutOfRangeException.
            var buffer = new byte[structSize*length];
            var offset = 0;

            fixed (byte* p = &buffer[0])
            {
                for (int i = startIndex, end = startIndex + length; i < end; i++)
                {
                    Marshal.StructureToPtr(structures[i], new IntPtr(p + offset), false);
                    offset += structSize;
                }
            }

            return buffer;
        }

        [NotNull]
        public static byte[] StructArrayToBuffer<T>([NotNull] T[] structures) where T : struct
        {
            return StructArrayToBuffer(structures, 0, structures.Length);
        }
        
        public static T ReadStructFromStream<T>(this System.IO.Stream stream) where T : struct
        {
            var structSize = GetSize<T>();
            // Exactly one struct's worth of bytes is read and decoded from offset 0.
            return BufferToStruct<T>(StreamHelper.ReadBytes(stream, structSize), 0);
        }

        public static T[] ReadStructsFromStream<T>(this System.IO.Stream stream, int count) where T: struct
        {
            var structSize = GetSize<T>();
            // The count times the size in bytes is read, and count structs are decoded from offset
            // 0.
            return BufferToStructArray<T>(StreamHelper.ReadBytes(stream, structSize*count), 0, count);
        }

        public static unsafe void StructArrayToBuffer<T>(T[] items, int itemStartIndex, [NotNull] byte[] buffer, int bufferStartIndex) where T : struct
        {
            var structSize = GetSize<T>();

            // Unlike the other overloads, bufferStartIndex here is a byte offset, and items are
            // copied from itemStartIndex to the end of the array.
            var offset = bufferStartIndex;

            // The array is pinned at element 0, and each struct is written at the running byte
            // offset from there.
            fixed (byte* p = &buffer[0])
            {
                for (int i = itemStartIndex, end = items.Length; i < end; i++)
                {
                    Marshal.StructureToPtr(items[i], new IntPtr(p + offset), false);
                    offset += structSize;
                }
            }
        }
    }
}
