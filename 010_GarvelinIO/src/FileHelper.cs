/*
 * Collects file and folder utilities: it cleans names against Windows and S3 character patterns
 * from RegexHelper, picks free names by probing the disk, reads and writes whole files, and
 * deletes files and empty folders. It also makes native calls for free disk space and Shlwapi
 * file-association strings. When the system temp folder is full, temp file creation can delete old
 * .tmp files there. The methods keep no shared state, and each call stands alone.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Garvelin.Components.Common;
using Garvelin.IO.Native;

namespace Garvelin.IO {

    public static class FileHelper
    {
        [DllImport("Shlwapi.dll", SetLastError = true, CharSet = CharSet.Auto)]
        private static extern uint AssocQueryString(AssocF flags, AssocStr str, string pszAssoc, string pszExtra, [Out] StringBuilder pszOut, [In, Out] ref uint pcchOut);

        [NotNull]
        public static string SafeFilename([NotNull] string filename)
        {
            // Every character that Path.GetInvalidFileNameChars reports is removed, not replaced.
            // A name made only of such characters therefore comes back empty.
            char[] invalidFilenameChars = Path.GetInvalidFileNameChars();
            var safeFilename = new StringBuilder(filename);
            for (int i = 0; i < invalidFilenameChars.Length; i++)
                safeFilename.Replace(invalidFilenameChars[i].ToString(), "");

            return safeFilename.ToString();
        }

        public static bool IsValidWindowsFilename(string filename)
        {
            // The ASCII round trip turns each non-ASCII character into '?', so the result for such
            // names depends on how the pattern treats '?'.
            var asciiChars = Encoding.ASCII.GetString(Encoding.ASCII.GetBytes(filename));
            return !RegexHelper.IllegalCharsWindows.IsMatch(asciiChars);
        }

        public static string RemoveIllegalCharsFromName(string filename)
        {
            return RegexHelper.IllegalCharsWindows.Replace(filename, "");
        }

        public static string RemoveIllegalCharsFromNameForS3(string filename)
        {
            // The Windows pattern runs first and the S3 pattern second, so the result avoids both
            // character sets.
            var name = RemoveIllegalCharsFromName(filename);
            return RegexHelper.IllegalCharsS3.Replace(name, "");
        }

        public static string GetUniqueName(string path)
        {
            string directory = Path.GetDirectoryName(path);
            string name = Path.GetFileNameWithoutExtension(path);
            string extension = Path.GetExtension(path);

            string uniquePath = path;
            // number is incremented before its first use, so the first candidate is number 2.
            // Example: if report.txt exists, report(2).txt is tried next. Only the file name is
            // returned, not the directory.
            int number = 1;
            while (File.Exists(uniquePath))
            {
                number++;
                uniquePath = Path.Combine(directory, string.Format("{0}({1}){2}", name, number, extension));
            }

            return Path.GetFileName(uniquePath);
        }

        public static bool FolderAlreadyExists(string parentFolder, string folderName)
        {
            // Only direct subfolders are compared, ignoring case, so Data and data count as the
            // same folder.
            return Directory.GetDirectories(parentFolder).Any(s =>
            {
                string name = Path.GetFileName(s);
                return String.Equals(folderName, name, StringComparison.OrdinalIgnoreCase);
            });
        }

        // Handle exception when saving to a Windows filesystem so that it does not contain any illegal characters
        public static string WindowsSafeFilename(string path, string filename)
        {
            string safeFilename = filename;
            // Names with no illegal characters are returned as they are, without any check against
            // existing files.
            if (RegexHelper.IllegalCharsWindows.IsMatch(filename))
            {
                filename = RegexHelper.IllegalCharsWindows.Replace(filename, "_");
                safeFilename = filename;
                int index = 1;
                while (File.Exists(Path.Combine(path, safeFilename)))
                {
                    // Illegal characters become underscores, and a taken name gets a counter.
                    // Example: a:b.txt becomes a_b.txt, then a_b-1.txt, then a_b-2.txt.
                    safeFilename = String.Format("{0}-{1}{2}", Path.GetFileNameWithoutExtension(filename), index++, Path.GetExtension(filename));
                }
            }
            return safeFilename;
        }

        public static string CombinePaths(string lhs, [NotNull] params string[] args)
        {
            string result = lhs;
            for (int i = 0; i < args.Length; i++)
                result = Path.Combine(result, args[i]);
            return result;
        }

        public static void WriteAllBytes(string path, byte[] bytes)
        {
            // FileMode.Create truncates an existing file before the new bytes are written.
            using (var stream = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.None))
                stream.Write(bytes, 0, bytes.Length);
        }

        [NotNull]
        public static byte[] ReadAllBytes(string path)
        {
            using (var stream = File.OpenRead(path))
            {
                byte[] bytes = new byte[stream.Length];
                // The file is read with a single Read call, and a short read is treated as an
                // error rather than retried.
                if (stream.Read(bytes, 0, bytes.Length) != bytes.Length)
                    throw new System.IO.IOException("Unexpected end of stream");
                return bytes;
            }
        }

        public static string ReadAllText([NotNull] string filePath)
        {
            // FileShare.Read lets others read the file while it is open but not write to it.
            // StreamReader picks the encoding from a byte order mark and otherwise uses UTF-8.
            using (FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
            using (StreamReader reader = new StreamReader(fs))
                return reader.ReadToEnd();
        }

        public static bool DeleteFile(string filePath)
        {
            var file = new FileInfo(filePath);
            if (!file.Exists)
                return false;
            // Clearing the attributes first lets read-only files be deleted too.
            file.Attributes = FileAttributes.Normal;
            file.Delete();
            return true;
        }

        public static bool DeleteDirectory(string directoryPath)
        {
            if (!Directory.Exists(directoryPath))
                return false;
            // The delete is not recursive, so Directory.Delete throws if the folder still has
            // contents.
            Directory.Delete(directoryPath);
            return true;
        }

        public static void WriteAllText(string path, string text)
        {
            // File.CreateText replaces any existing file and writes UTF-8 text.
            using (var writer = File.CreateText(path))
                writer.Write(text);
        }

        private unsafe static bool GetFreeDiskSpace([NotNull] string directoryName, out ulong freeBytesAvailable, out ulong totalNumberOfBytes, out ulong totalNumberOfFreeBytes)
        {
            // The out parameters are pinned so that their addresses can be passed to
            // NativeFile.GetDiskFreeSpaceEx, and its result is returned as is.
            fixed (ulong* freeBytesAvailablePointer = &freeBytesAvailable)
            fixed (ulong* totalNumberOfBytesPointer = &totalNumberOfBytes)
            fixed (ulong* totalNumberOfFreeBytesPointer = &totalNumberOfFreeBytes)
                return NativeFile.GetDiskFreeSpaceEx(directoryName, freeBytesAvailablePointer, totalNumberOfBytesPointer, totalNumberOfFreeBytesPointer);
        }

        public static ulong GetAvailableDiskSpace([NotNull] string directoryName)
        {
            ulong freeBytesAvailable, totalNumberOfBytes, totalNumberOfFreeBytes;
            if (!GetFreeDiskSpace(directoryName, out freeBytesAvailable, out totalNumberOfBytes, out totalNumberOfFreeBytes))
                throw new System.IO.IOException("Unable to get free disk space for directory " + directoryName);
            // Only the bytes available to the caller are returned. The total and total-free
            // figures are discarded.
            return freeBytesAvailable;
        }

        public static string FileExtentionInfo(AssocStr assocStr, string doctype)
        {
            uint cchOut = 0;
            AssocQueryString(AssocF.Verify, assocStr, doctype, null, null, ref cchOut);
            StringBuilder pszOut = new StringBuilder((int)cchOut);
            AssocQueryString(AssocF.Verify, assocStr, doctype, null, pszOut, ref cchOut);
            return pszOut.ToString();
        }

        /// <summary>
        /// The walk is depth first, and each subfolder's files come before the folder's own files.
        /// A subfolder that has any excluded attribute is skipped together with everything under
        /// it.
        /// </summary>
        public static FileInfo[] GetDirectoryFiles(DirectoryInfo directory, FileAttributes searchExcludeAttributes)
        {
            var files = new List<FileInfo>();
            var dirs = directory.GetDirectories();
            for (int i = 0; i < dirs.Length; i++)
                if ((dirs[i].Attributes & searchExcludeAttributes) == 0)
                    files.AddRange(GetDirectoryFiles(dirs[i], searchExcludeAttributes));
            var fileArray = directory.GetFiles();
            for (int i = 0; i < fileArray.Length; i++)
                if ((fileArray[i].Attributes & searchExcludeAttributes) == 0)
                    files.Add(fileArray[i]);
            return files.ToArray();
        }

        public static void AppendText(string path, string contents)
        {
            using (var stream = File.Open(path, FileMode.OpenOrCreate, FileAccess.Write))
            using (var writer = new StreamWriter(stream))
            {
                // The stream is moved to its end before anything is written, so the text is added
                // after the existing content.
                stream.Seek(0, SeekOrigin.End);
                writer.Write(contents);
            }
        }

        public static string GetTempFileName()
        {
            string file = null;
            do
            {
                try
                {
                    file = System.IO.Path.GetTempFileName();
                }
                catch (System.IO.IOException)
                {
                    // Path.GetTempFileName can throw IOException, for example when the temp folder
                    // is full. Up to 100 .tmp files there are deleted, files that fail to delete
                    // are skipped, and the call is retried. If none could be deleted, the
                    // exception is rethrown.
                    var filesToDelete = Directory.GetFiles(System.IO.Path.GetTempPath(), "*.tmp");
                    int filesDeleted = 0;
                    for (int i = 0; i < filesToDelete.Length && filesDeleted < 100; i++)
                    {
                        try
                        {
                            File.Delete(filesToDelete[i]);
                            filesDeleted++;
                        }
                        catch
                        {
                        }
                    }
                    if (filesDeleted == 0)
                        throw;
                }
            } while (file == null);

            return file;
        }

        public static string ShortPath(string path)
        {
            string prefix = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
            if (path.StartsWith(prefix))
                return path.Substring(prefix.Length);
            return path;
        }

        public static string GetSimpleFileSize(ulong size)
        {
            string[] sizes = new string[] { "Bytes", "Kb", "Mb", "Gb", "Tb" };

            int i = 0;
            // Integer division truncates at each step. Example: 1024 stays 1024 Bytes, 1536 gives
            // 1 Kb, and 5000000 becomes 4882 and then 4, so 4 Mb.
            while (size > 1024)
            {
                size = size / 1024;
                ++i;
            }

            return string.Format("{0} {1}", size, sizes[i]);
        }

        public static string GetAvailableFilePath(string filePath)
        {
            string path = Path.GetDirectoryName(filePath);
            string name = Path.GetFileNameWithoutExtension(filePath);
            string extension = Path.GetExtension(filePath);

            string newPath = filePath;
            int index = 1;
            // While the candidate is locked, name_1, name_2 and so on are tried, with a 500 ms
            // pause between checks. The loop only ends when a candidate is free or does not exist.
            while (IsFileInUse(newPath))
            {
                newPath = Path.Combine(path, string.Format("{0}_{1}{2}", name, index, extension));
                index++;
                System.Threading.Thread.Sleep(500);
            }
            return newPath;
        }

        private static bool IsFileInUse(string filePath)
        {
            try
            {
                if (!File.Exists(filePath))
                    return false;
                // Opening with FileShare.None fails if any other handle is open, and that
                // IOException counts as in use. Other exception types, such as
                // UnauthorizedAccessException, propagate to the caller.
                using (FileStream stream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.None))
                    stream.Close();
                return false;
            }
            catch (IOException)
            {
                return true;
            }
        }
    }
}
