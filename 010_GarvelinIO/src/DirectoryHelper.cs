/*
 * Moves files from one directory to another, replacing same-named target files.
 * MoveDirectoriesAndFilesInDirectory walks the whole source tree through MergeDirectories,
 * recreating subfolders in the target and optionally probing each existing target file for write
 * access first; MoveFilesInDirectory moves only the top-level files.
 */
using System;
using System.IO;
using Garvelin.Common;

namespace Garvelin.IO
{
    public class DirectoryHelper
    {
        /// <summary>
        /// Files are copied and then deleted from the source, so only files leave the source and
        /// its folders remain. A file whose write probe fails is logged and then either rethrown or
        /// skipped, which leaves it in the source.
        /// </summary>
        private static void MergeDirectories(DirectoryInfo source, DirectoryInfo target, bool checkCanWrite, bool throwOnWriteFailure)
        {
            string targetDir = target.FullName;

            // Check if the target directory exists, if not, create it.
            if (Directory.Exists(targetDir) == false)
                Directory.CreateDirectory(targetDir);

            foreach (var sourceFile in source.GetFiles())
            {
                string targetFileName = Path.Combine(targetDir, sourceFile.Name);

                if (File.Exists(targetFileName))
                {
                    if (checkCanWrite)
                    {
                        try
                        {
                            // Opening the file for write and closing it at once tests whether it
                            // can be replaced before anything is deleted.
                            using (File.OpenWrite(targetFileName))
                            {
                            }
                        }
                        catch (Exception exc)
                        {
                            Logging.Instance.LogError("DirectoryHelper.MergeDirectories() - cannot write to file: " + targetFileName, exc);
                            if (throwOnWriteFailure)
                                throw;
                            continue;
                        }
                    }

                    File.Delete(targetFileName);
                }
                sourceFile.CopyTo(targetFileName);
                sourceFile.Delete();
            }

            foreach (DirectoryInfo sourceSubDir in source.GetDirectories())
            {
                // CreateSubdirectory returns the existing folder if it is already there, so
                // merging into a populated tree still works.
                DirectoryInfo targetSubDir = target.CreateSubdirectory(sourceSubDir.Name);
                MergeDirectories(sourceSubDir, targetSubDir, checkCanWrite, throwOnWriteFailure);
            }
        }

        /// <summary>
        /// Moves all dirs and files to another location recursively.
        /// </summary>
        public static void MoveDirectoriesAndFilesInDirectory(string dirPath, string targetPath, bool checkCanWrite, bool throwOnWriteFailure = false)
        {
            var sourceDir = new DirectoryInfo(dirPath);
            var targetDir = new DirectoryInfo(targetPath);

            DirectoryHelper.MergeDirectories(sourceDir, targetDir, checkCanWrite, throwOnWriteFailure);
        }

        public static void MoveFilesInDirectory(string dirPath, string targetPath)
        {
            foreach (var file in Directory.GetFiles(dirPath))
            {
                var filename = Path.GetFileName(file);
                var destinationFileName = Path.Combine(targetPath, filename);
                // File.Move throws when the destination exists, so a same-named target file is
                // deleted first; the target folder must already exist.
                if (File.Exists(destinationFileName))
                {
                    File.Delete(destinationFileName);
                }
                File.Move(file, destinationFileName);
            }
        }
    }
}
