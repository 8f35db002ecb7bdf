using System;
using System.IO;
using System.Runtime.InteropServices;

namespace PRITEDEX.Freedom.DataAccess.BasicBinaryFile
{
    /// <summary>Provides access to binary files containing sequential fixed length records.</summary>
    /// <typeparam name="T">The structure of the records in the file.</typeparam>
    public class BasicBinaryReader<T> : IDisposable where T : struct
    {
        private readonly FileStream _fileStream;
        private readonly int _tSize;

        /// <summary>Initialise the reader to read a binary files containing fixed length records of type T.</summary>
        /// <param name="path">The path to the binary file to load.</param>
        public BasicBinaryReader(string path)
        {
            // Record size comes from the marshalled layout of T, so the file format follows T's
            // StructLayout.
            this._tSize = Marshal.SizeOf(typeof(T));
            // A missing file leaves the stream null; Dispose allows for that, but GetData needs an
            // open stream.
            if (File.Exists(path))
                this._fileStream = new FileStream(path, FileMode.Open);
        }
        
        /// <summary>Dispose of the managed and native resources that may have been used. </summary>
        public void Dispose()
        {
            if (this._fileStream != null)
                this._fileStream.Dispose();
        }

        /// <summary>Gets an array of records starting at {index} with a length of {count}</summary>
        /// <param name="index">The index at which the record collection is to start reading from,</param>
        /// <param name="count">The length of the collection to retrieve.</param>
        public T[] GetData(int index, int count)
        {
            // Seeks to the record at {index} before reading.
            this._fileStream.Seek((long)index * this._tSize, SeekOrigin.Begin);
            byte[] data = new byte[this._tSize * count];
            // The byte count returned is not checked, so any records past the end of the file stay
            // zero-filled.
            Console.WriteLine(this._fileStream.Read(data, 0, count * this._tSize));
            T[] rtn = new T[count];
            unsafe
            {
                fixed (byte* pData = data)
                {
                    for (int i = 0; i < count; i++)
                    {
                        // Record i starts at byte i * size; with a 12-byte T, record 3 starts at
                        // byte 36.
                        rtn[i] = (T)Marshal.PtrToStructure(new IntPtr(pData + i * (this._tSize)), typeof(T));
                    }
                }
            }
            return rtn;
        }
    }

    /// <summary>Provides functionality to write collections of fixed length records to a binary file</summary>
    /// <typeparam name="T">The structure of the fixed length records</typeparam>
    public class BasicBinaryWriter<T> : IDisposable where T : struct
    {
        private readonly FileStream _fileStream;
        private readonly int _sizeofT;
        private readonly byte[] _writeBuffer;

        /// <summary>Initialises the reader to write a binary files containing fixed length records of type T.</summary>
        /// <param name="path">The path to the binary file to write.</param>
        public BasicBinaryWriter(string path)
        {
            this._sizeofT = Marshal.SizeOf(typeof(T));
            // FileMode.Create empties any existing file, so each writer starts a new file.
            this._fileStream = new FileStream(path, FileMode.Create);
            // One record-sized buffer is reused for every write.
            this._writeBuffer = new byte[_sizeofT];
        }
        
        /// <summary>Dispose of the managed and native resources that may have been used. </summary>
        public void Dispose()
        {
            this._fileStream.Dispose();
        }

        /// <summary>Writes {item} to the end of the currently open file.</summary>
        /// <param name="item">The item to appended.</param>
        public unsafe void Write(T item)
        {
            // The pin keeps the buffer still while the struct is marshalled into it; false means
            // the buffer's old contents are not freed first.
            fixed (byte* dest = _writeBuffer)
                Marshal.StructureToPtr(item, new IntPtr(dest), false);
            _fileStream.Write(_writeBuffer, 0, _sizeofT);
        }
    }
}
