/*
 * Reads the OriginalFilename string from a file's Win32 version resource through version.dll, and
 * returns an empty string, never null, when the file has no resource or any lookup fails.
 * GetOriginalFilename makes the calls in the order the API needs: a size query, then copying the
 * whole resource into a buffer, then VerQueryValue on that buffer, first for the translation table
 * and then for the string path built from it.
 */
using System;
using System.Runtime.InteropServices;

namespace PRITEDEX.Freedom.Service
{
	/// <summary>
	/// Provides all PInvoke methods. Internal since there may be
	/// competing definitions in other DLLs
	/// </summary>
	internal static class NativeMethods
	{
        [DllImport("version.dll")]
        private static extern bool GetFileVersionInfo(string sFileName,
                                int handle, int size, byte[] infoBuffer);
        [DllImport("version.dll")]
        private static extern int GetFileVersionInfoSize(string sFileName,
                                out int handle);
 
        [DllImport("version.dll")]
        private static extern bool VerQueryValue(byte[] pBlock,
                                string pSubBlock, out string pValue, out uint len);

        [DllImport("version.dll")]
        private static extern bool VerQueryValue(byte[] pBlock,
                                string pSubBlock, out IntPtr pValue, out uint len);
 
        [DllImport("version.dll")]
        private static unsafe extern bool VerQueryValue(byte[] pBlock,
                                string pSubBlock, out Int16* pValue, out uint len);
 
        public static unsafe string GetOriginalFilename(string path)
        {
            string str = null;
            int handle;
            // A size of zero means the file has no version resource or cannot be read; handle is
            // passed on unchanged to GetFileVersionInfo.
            int length = GetFileVersionInfoSize(path, out handle);
            if (length == 0 ) return "";
 
            byte[] buf = new byte[length];
            fixed (byte* pinned = buf)
            if (GetFileVersionInfo(path, handle, length, buf))
            {
                uint l;
                short* translation = null;
                // The translation table holds 16-bit language and code-page values and l counts
                // bytes, so a length above 2 means both values of the first pair are present.
                if (VerQueryValue(buf, @"\VarFileInfo\Translation", out translation, out l))
                    if (l > 2)
                    {
                        // Each value is formatted as four hex digits, e.g. 0x0409 and 0x04B0 give
                        // \StringFileInfo\040904B0\OriginalFilename.
                        string fname = @"\StringFileInfo\" +
                            translation[0].ToString("X4") + translation[1].ToString("X4") +
                            @"\OriginalFilename";
                        IntPtr value;
 
                        if (VerQueryValue(buf, fname, out value, out l))
                            str = Marshal.PtrToStringAnsi(value);
                    }
            }
            if (str == null) str = "";
 
            return str;
 
        }
	}
}
