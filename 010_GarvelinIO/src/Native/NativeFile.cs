using System.Runtime.InteropServices;
using System.Threading;

namespace Garvelin.IO.Native
{
    /// <summary>
    /// The kernel32 file calls NativeFileStream and FileHelper use (Windows only).
    /// </summary>
    internal static unsafe class NativeFile
    {
        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern System.IntPtr CreateFile(string fileName, uint desiredAccess, uint shareMode,
            uint securityAttributes, uint creationDisposition, uint flagsAndAttributes, uint templateFile);

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool ReadFile(System.IntPtr file, byte* buffer, int numberOfBytesToRead,
            int* numberOfBytesRead, int overlapped);

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool WriteFile(System.IntPtr file, byte* buffer, int numberOfBytesToWrite,
            int* numberOfBytesWritten, NativeOverlapped* overlapped);

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern uint SetFilePointer(System.IntPtr file, uint distanceToMove, uint* distanceToMoveHigh,
            uint moveMethod);

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool SetEndOfFile(System.IntPtr file);

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern uint GetFileSize(System.IntPtr file, uint* fileSizeHigh);

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool CloseHandle(System.IntPtr handle);

        [DllImport("kernel32.dll")]
        public static extern int GetLastError();

        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern bool GetDiskFreeSpaceEx(string directoryName, ulong* freeBytesAvailable,
            ulong* totalNumberOfBytes, ulong* totalNumberOfFreeBytes);
    }
}
