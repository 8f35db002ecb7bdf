/*
 * Moves files from one directory into another, replacing files of the same name. MergeDirectories
 * walks the source tree recursively and recreates each subdirectory under the target; the public
 * methods choose between this recursive merge and a flat move of the top-level files only. Source
 * directories are emptied of files but not deleted.
 */
using System;
using System.IO;

namespace Garvelin.Components.Common
{
    public static class DirectoryHelper
    {
        private static void MergeDirectories(DirectoryInfo source, DirectoryInfo target, bool checkCanWrite)
        {
            if (!Directory.Exists(target.FullName))
            {
                Directory.CreateDirectory(target.FullName);
            }

            foreach (var fi in source.GetFiles())
            {
                var path = Path.Combine(target.ToString(), fi.Name);
                // An existing target file is deleted before the move, because MoveTo fails when
                // the destination exists.
                if (File.Exists(path))
                {
                    if (checkCanWrite)
                    {
                        // Opening and closing the target for writing checks access; if it fails,
                        // the file is skipped and stays in the source.
                        try
                        {
                            File.OpenWrite(path).Dispose();
                        }
                        catch (Exception e)
                        {
                            Console.WriteLine("DirectoryHelper.MergeDirectories() - cannot write to file: " + path, e);
                            continue;
                        }
                    }

                    File.Delete(path);
                }


                // XP restore uses three separeate copy operations - so to eliminate incomplete patches,
                // the final copy operation will be a move operation (ie. same filesystem)

                fi.MoveTo(path);

            }

            foreach (var diSourceSubDir in source.GetDirectories())
            {
                // CreateSubdirectory also returns a subdirectory that already exists, so merging
                // into an existing tree works.
                var nextTargetSubDir = target.CreateSubdirectory(diSourceSubDir.Name);
                MergeDirectories(diSourceSubDir, nextTargetSubDir, checkCanWrite);
            }
        }


        public static void MoveDirectoriesAndFilesInDirectory(string dirPath, string targetPath, bool checkCanWrite)
        {
            MergeDirectories(new DirectoryInfo(dirPath), new DirectoryInfo(targetPath), checkCanWrite);
        }

        /// <summary>
        /// Only files directly in dirPath move; subdirectories are left, and there is no write
        /// check before deleting.
        /// </summary>
        public static void MoveFilesInDirectory(string dirPath, string targetPath)
        {
            var files = Directory.GetFiles(dirPath);
            foreach (var fileName in files)
            {
                var path = Path.Combine(targetPath, Path.GetFileName(fileName));
                if (File.Exists(path))
                {
                    File.Delete(path);
                }

                File.Move(fileName, path);
            }
        }
    }
}
