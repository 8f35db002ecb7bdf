/*
 * Wraps the kernel32 file calls so that file code runs off Windows too. Each method checks
 * s_isWindows first. Off Windows, CreateFile opens a FileStream and returns a GCHandle to it as
 * the handle, and the other calls turn that handle back into the stream. In CreateFile and the
 * calls that return bool, an exception becomes a -1 or false result, and its HResult is kept per
 * thread for GetLastError, as Win32 reports errors. A handle from CreateFile is released through
 * CloseHandle, which disposes the stream and frees the GCHandle.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;

namespace Garvelin.IO.Native
{
    /// <summary>
    /// The kernel32 file calls NativeFileStream and FileHelper use. On Windows they go to kernel32;
    /// elsewhere (Mono on Linux) the file calls are served by a FileStream behind each handle, with
    /// the same arguments and results. Free disk space is Windows only.
    /// </summary>
    internal static unsafe class NativeFile
    {
        /// <summary>
        /// Checked once per process; Win32NT covers the Windows NT-based systems.
        /// </summary>
        private static readonly bool s_isWindows = Environment.OSVersion.Platform == PlatformID.Win32NT;

        /// <summary>
        /// Held per thread, like the Win32 last error, so one thread's failure does not overwrite
        /// another thread's code.
        /// </summary>
        [ThreadStatic]
        private static int s_lastError;

        public static IntPtr CreateFile(string fileName, uint desiredAccess, uint shareMode,
            uint securityAttributes, uint creationDisposition, uint flagsAndAttributes, uint templateFile)
        {
            if (s_isWindows)
                return Kernel32.CreateFile(fileName, desiredAccess, shareMode, securityAttributes, creationDisposition, flagsAndAttributes, templateFile);
            try
            {
                // Only the low two bits of desiredAccess become a FileAccess (1 read, 2 write, 3
                // both). Only the low three bits of shareMode become a FileShare (read 1, write 2,
                // delete 4).
                var stream = new FileStream(fileName, ToFileMode((CreationDisposition)creationDisposition),
                    (FileAccess)(desiredAccess & 3), (FileShare)(shareMode & 7));
                // The GCHandle keeps the stream alive and gives callers a pointer-sized value to
                // pass around as a handle.
                return GCHandle.ToIntPtr(GCHandle.Alloc(stream));
            }
            catch (Exception e)
            {
                s_lastError = e.HResult;
                // -1 is the Win32 INVALID_HANDLE_VALUE that callers test for.
                return new IntPtr(-1);
            }
        }

        public static bool ReadFile(IntPtr file, byte* buffer, int numberOfBytesToRead,
            int* numberOfBytesRead, int overlapped)
        {
            if (s_isWindows)
                return Kernel32.ReadFile(file, buffer, numberOfBytesToRead, numberOfBytesRead, overlapped);
            return Call(() =>
            {
                // Read may return fewer bytes than asked, for example at end of file, so only the
                // bytes read are copied and reported.
                var bytes = new byte[numberOfBytesToRead];
                var read = StreamOf(file).Read(bytes, 0, numberOfBytesToRead);
                Marshal.Copy(bytes, 0, (IntPtr)buffer, read);
                *numberOfBytesRead = read;
            });
        }

        public static bool WriteFile(IntPtr file, byte* buffer, int numberOfBytesToWrite,
            int* numberOfBytesWritten, NativeOverlapped* overlapped)
        {
            if (s_isWindows)
                return Kernel32.WriteFile(file, buffer, numberOfBytesToWrite, numberOfBytesWritten, overlapped);
            return Call(() =>
            {
                // FileStream.Write writes the whole buffer or throws, so the full count is
                // reported on success.
                var bytes = new byte[numberOfBytesToWrite];
                Marshal.Copy((IntPtr)buffer, bytes, 0, numberOfBytesToWrite);
                StreamOf(file).Write(bytes, 0, numberOfBytesToWrite);
                *numberOfBytesWritten = numberOfBytesToWrite;
            });
        }

        /// <summary>
        /// The distance is the signed 64-bit value of its two halves; the new position comes back
        /// the same way.
        /// </summary>
        public static uint SetFilePointer(IntPtr file, uint distanceToMove, uint* distanceToMoveHigh,
            uint moveMethod)
        {
            if (s_isWindows)
                return Kernel32.SetFilePointer(file, distanceToMove, distanceToMoveHigh, moveMethod);
            // The two halves join into a signed 64-bit offset: high 1 and low 16 give 4294967312,
            // and high 0xFFFFFFFF with low 0xFFFFFFF0 gives -16. The move method maps straight
            // onto SeekOrigin, since FILE_BEGIN, FILE_CURRENT and FILE_END are 0, 1 and 2.
            var position = StreamOf(file).Seek(((long)*distanceToMoveHigh << 32) | distanceToMove, (SeekOrigin)moveMethod);
            *distanceToMoveHigh = (uint)(position >> 32);
            return (uint)position;
        }

        public static bool SetEndOfFile(IntPtr file)
        {
            if (s_isWindows)
                return Kernel32.SetEndOfFile(file);
            // Cuts or extends the file to the current position, as SetEndOfFile does.
            return Call(() => StreamOf(file).SetLength(StreamOf(file).Position));
        }

        public static uint GetFileSize(IntPtr file, uint* fileSizeHigh)
        {
            if (s_isWindows)
                return Kernel32.GetFileSize(file, fileSizeHigh);
            // A 5 GiB file (5368709120 bytes) comes back as high 1 and low 1073741824.
            var length = StreamOf(file).Length;
            *fileSizeHigh = (uint)(length >> 32);
            return (uint)length;
        }

        public static bool CloseHandle(IntPtr handle)
        {
            if (s_isWindows)
                return Kernel32.CloseHandle(handle);
            return Call(() =>
            {
                // The stream is disposed before the GCHandle is freed. After this, the handle
                // value is no longer valid and must not be passed again.
                var gcHandle = GCHandle.FromIntPtr(handle);
                ((FileStream)gcHandle.Target).Dispose();
                gcHandle.Free();
            });
        }

        public static int GetLastError()
        {
            return s_isWindows ? Kernel32.GetLastError() : s_lastError;
        }

        public static bool GetDiskFreeSpaceEx(string directoryName, ulong* freeBytesAvailable,
            ulong* totalNumberOfBytes, ulong* totalNumberOfFreeBytes)
        {
            return Kernel32.GetDiskFreeSpaceEx(directoryName, freeBytesAvailable, totalNumberOfBytes, totalNumberOfFreeBytes);
        }

        private static FileStream StreamOf(IntPtr handle)
        {
            return (FileStream)GCHandle.FromIntPtr(handle).Target;
        }

        /// <summary>
        /// Turns an exception into a false result and saves its HResult for GetLastError.
        /// </summary>
        private static bool Call(Action call)
        {
            try
            {
                call();
                return true;
            }
            catch (Exception e)
            {
                s_lastError = e.HResult;
                return false;
            }
        }

        /// <summary>
        /// OpenAlways, and any value not listed, becomes OpenOrCreate.
        /// </summary>
        private static FileMode ToFileMode(CreationDisposition creationDisposition)
        {
            switch (creationDisposition)
            {
                case CreationDisposition.CreateNew: return FileMode.CreateNew;
                case CreationDisposition.CreateAlways: return FileMode.Create;
                case CreationDisposition.OpenExisting: return FileMode.Open;
                case CreationDisposition.TruncateExisting: return FileMode.Truncate;
                default: return FileMode.OpenOrCreate;
            }
        }

        /// <summary>
        /// Called only when s_isWindows is true. The pointer signatures let callers pass fixed or
        /// stack buffers straight through.
        /// </summary>
        private static class Kernel32
        {
            [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
            public static extern IntPtr CreateFile(string fileName, uint desiredAccess, uint shareMode,
                uint securityAttributes, uint creationDisposition, uint flagsAndAttributes, uint templateFile);

            [DllImport("kernel32.dll", SetLastError = true)]
            public static extern bool ReadFile(IntPtr file, byte* buffer, int numberOfBytesToRead,
                int* numberOfBytesRead, int overlapped);

            [DllImport("kernel32.dll", SetLastError = true)]
            public static extern bool WriteFile(IntPtr file, byte* buffer, int numberOfBytesToWrite,
                int* numberOfBytesWritten, NativeOverlapped* overlapped);

            [DllImport("kernel32.dll", SetLastError = true)]
            public static extern uint SetFilePointer(IntPtr file, uint distanceToMove, uint* distanceToMoveHigh,
                uint moveMethod);

            [DllImport("kernel32.dll", SetLastError = true)]
            public static extern bool SetEndOfFile(IntPtr file);

            [DllImport("kernel32.dll", SetLastError = true)]
            public static extern uint GetFileSize(IntPtr file, uint* fileSizeHigh);

            [DllImport("kernel32.dll", SetLastError = true)]
            public static extern bool CloseHandle(IntPtr handle);

            [DllImport("kernel32.dll")]
            public static extern int GetLastError();

            [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
            public static extern bool GetDiskFreeSpaceEx(string directoryName, ulong* freeBytesAvailable,
                ulong* totalNumberOfBytes, ulong* totalNumberOfFreeBytes);
        }
    }
}
