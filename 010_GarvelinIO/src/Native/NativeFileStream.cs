/*
 * Exposes a Win32 file handle, opened through NativeFile.CreateFile, as a seekable Stream. Read,
 * Write, Seek, Length and SetLength each call the matching native function on the handle directly.
 * There is no managed buffer, and Flush does nothing. Position is read by seeking zero bytes from
 * the current position. The handle is closed once, by Dispose, which the finalizer also calls.
 */
using System;
using System.IO;
using Garvelin.Components.Common;

namespace Garvelin.IO.Native
{
    public class NativeFileStream : Stream
    {
        private readonly FileAccess _access;
        private readonly IntPtr _handle;
        private bool _disposed;

        [NotNull]
        public static NativeFileStream OpenRead(string path)
        {
            return new NativeFileStream(path, FileAccess.Read, FileShare.Read, CreationDisposition.OpenAlways,
                FileAttributes.Normal);
        }

        [NotNull]
        public static NativeFileStream OpenReadWrite(string path)
        {
            // Shared read and write access lets other handles read and write the same file while
            // this one is open.
            return new NativeFileStream(path, FileAccess.Read | FileAccess.Write, FileShare.Read | FileShare.Write,
                CreationDisposition.OpenAlways, FileAttributes.Normal);
        }

        public unsafe NativeFileStream(string path, FileAccess access, FileShare share,
                                       CreationDisposition creationDisposition,
                                       FileAttributes fileAttributes)
        {
            _access = access;
            _handle = NativeFile.CreateFile(
                path,
                (uint) access,
                (uint) share,
                0,
                (uint) creationDisposition,
                (uint) fileAttributes,
                0);
            // CreateFile signals failure with INVALID_HANDLE_VALUE, which is the pointer value -1,
            // not null.
            if (_handle.ToPointer() == (void*) -1)
            {
                throw new IOException("NativeFileStream construction failed: " + NativeFile.GetLastError() +
                                      "at " + path + " Access: " +
                                      access + "Share: " + share);
            }
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                // The finalizer also reaches this method with disposing true, through Dispose(),
                // so the flag keeps the handle from being closed twice.
                if (disposing && !_disposed)
                {
                    _disposed = true;
                    NativeFile.CloseHandle(_handle);
                }
            }
            catch (Exception e)
            {
                // A failure while closing is only printed, so base.Dispose and finalizer
                // suppression still run.
                Console.WriteLine(e);
            }
            base.Dispose(disposing);
            // Once the handle is closed, the finalizer has nothing left to do.
            GC.SuppressFinalize(this);
        }

        public override bool CanRead
        {
            // Readability and writability come from the access flags given at construction.
            get { return (_access & FileAccess.Read) != 0; }
        }

        public override bool CanSeek
        {
            get { return true; }
        }

        public override bool CanWrite
        {
            get { return (_access & FileAccess.Write) != 0; }
        }

        public override void Flush()
        {
        }

        public override unsafe long Length
        {
            get
            {
                uint high;
                // GetFileSize returns the low 32 bits and writes the high 32 bits through the
                // pointer. Example: high 1 and low 16 combine to 4294967312.
                var low = NativeFile.GetFileSize(_handle, &high);
                return ((long) high << 32) | low;
            }
        }

        public override long Position
        {
            // Moving zero bytes from the current position returns the absolute position without
            // changing it.
            get { return Seek(0, SeekOrigin.Current); }
            set { Seek(value, SeekOrigin.Begin); }
        }

        public override unsafe int Read(byte[] buffer, int offset, int count)
        {
            // Pinning keeps the array from moving while the native call writes into it at offset.
            fixed (byte* pBuffer = buffer)
            {
                int n;
                // A failed ReadFile throws, so callers can tell it apart from end of file, which
                // returns 0.
                if (NativeFile.ReadFile(_handle, pBuffer + offset, count, &n, 0))
                    return n;
                throw new IOException("Could not read from file. Win32 error code: " + NativeFile.GetLastError());
            }
        }

        public override unsafe long Seek(long offset, SeekOrigin origin)
        {
            // The 64-bit offset is split into halves for SetFilePointer, which returns the new low
            // half and updates high. Example: 5000000000 becomes high 1 and low 705032704.
            // SeekOrigin's values 0, 1 and 2 line up with the Win32 begin, current and end
            // origins.
            var low = (uint) offset;
            var high = (uint) (offset >> 32);
            low = NativeFile.SetFilePointer(_handle, low, &high, (uint) origin);
            return ((long) high << 32) | low;
        }

        public override void SetLength(long value)
        {
            // The end of file is set at the file pointer, so the pointer is moved to value first.
            var position = Position;
            Seek(value, SeekOrigin.Begin);
            var ok = NativeFile.SetEndOfFile(_handle);
            // The old position is restored only if it is still inside the file; otherwise the
            // pointer stays at the new end.
            if (position < value)
                Seek(position, SeekOrigin.Begin);
            // The error is checked after the position is restored, so the pointer is put back even
            // when setting the end fails.
            if (!ok)
                throw new IOException("Could not set end of file. Win32 error code: " + NativeFile.GetLastError());
        }

        public override unsafe void Write(byte[] buffer, int offset, int count)
        {
            int n;
            fixed (byte* p = buffer)
            {
                // The number of bytes written is placed in n.
                if (!NativeFile.WriteFile(_handle, p + offset, count, &n, null))
                    throw new IOException("Could not write to file. Win32 error code: " + NativeFile.GetLastError());
            }
        }

        /// <summary>
        /// The finalizer goes through the same guarded Dispose path as an explicit call.
        /// </summary>
        ~NativeFileStream()
        {
            Dispose();
        }
    }
}
