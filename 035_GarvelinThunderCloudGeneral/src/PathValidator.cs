using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace Garvelin.ThunderCloud.General
{
    /// <summary>
    /// Static checks that throw ArgumentException, or ArgumentNullException for an empty path, and
    /// return nothing on success. A checked path must start with the caller's user id folder or
    /// with "shared/&lt;groupId&gt;".
    /// </summary>
    public static class PathValidator
    {
        /// <summary>
        /// Error message returned when trying to validate an empty path.
        /// </summary>
        public static readonly string EmptyPathErrorMessage = @"Action Not Allowed - A path needs to be supplied.";
        /// <summary>
        /// Error message returned when trying select all files.
        /// </summary>
        public static readonly string SelectAllFilesErrorMessage = @"Action Not Allowed - This action is not allowed.";
        /// <summary>
        /// Error message returned when trying to specify an absolute path.
        /// </summary>
        public static readonly string AbsolutePathErrorMessage = @"Action Not Allowed - Absolute paths are not allowed.";
        /// <summary>
        /// Error message returned when trying to specify a path that contains multiple files.
        /// </summary>
        public static readonly string MultipleFilesErrorMessage = @"Action Not Allowed - Paths that contain multiple files are not allowed";
        /// <summary>
        /// Error message returned when trying to specify a path that includes .. to move outside of the base directory. E.g. /../tmp
        /// </summary>
        public static readonly string TraverseOutsideOfBaseDirErrorMessage = @"Action Not Allowed - Cannot traverse outside the base directory.";
        /// <summary>
        /// Error message returned when the user is not a member of any groups.
        /// </summary>
        public static readonly string UserNotInAGroupErrorMessage = @"Action Not Allowed - User is not in a group.";
        /// <summary>
        /// Error message returned when the groupId supplied cannot be converted from the string to an integer.
        /// </summary>
        public static readonly string InvalidGroupIdErrorMessage = @"Action Not Allowed - An invalid group id has been supplied.";
        /// <summary>
        /// Error message returned when the user is not in the specified group.
        /// </summary>
        public static readonly string UserNotInSpecifiedGroupErrorMessage = @"Action Not Allowed - User is not in the specified group.";
        /// <summary>
        /// Error message returned when the userId supplied cannot be converted from the string to an integer.
        /// </summary>
        public static readonly string InvalidUserIdErrorMessage = @"Action Not Allowed - This action is not allowed.";
        /// <summary>
        /// Error message returned when a user tries to access another users files.
        /// </summary>
        public static readonly string UserNotAllowedToAccessAnotherUsersFilesErrorMessage = @"Action Not Allowed - User not allowed to access another users files.";
        
        /// <summary>
        /// Validates list of filenames that are seperated by , This has to be a list of filenames and cannot include paths
        /// </summary>
        /// <param name="filenames">comma delimited list of files to be validated</param>
        /// <param name="userId">Users userId</param>
        /// <param name="groupId">Users groupId</param>
        public static void ValidateFileNameList(string filenames, int userId, int? groupId = null)
        {
            // No trimming is done, so spaces around the commas stay part of each name.
            string[] fileparts = filenames.Split(',');
            foreach(string filename in fileparts)
            {
                ValidateFileName(filename, userId, groupId);
            }
        }

        /// <summary>
        /// Validates filename if a full path is supplied it is validated too
        /// </summary>
        /// <param name="filename">relative filename to be validated</param>
        /// <param name="userId">Users userId</param>
        /// <param name="groupId">Users groupId</param>
        public static void ValidateFileName(string filename, int userId, int? groupId = null)
        {
            // Backslashes are turned into slashes before the split, so "5\a.txt" also counts as
            // having a folder part.
            filename = filename.Replace(@"\", @"/");

            // validate if a path has been supplied too
            string[] fileparts = filename.Split('/');
            // A bare name such as "a.txt" has one part and returns here with no further check.
            if (fileparts.Length > 1)
            {
                ValidateRelativeFolderPath(filename, userId, groupId);
            }
        }

        /// <summary>
        /// Validates a relative folder path by ensuring that the path
        /// does not include any parts that could be malicious e.g. ..\\etc\save.txt and attempt to traverse
        /// outside the base directory or attempt to specify an absolute path.
        /// It also ensures the user only has access to their own files excluding folders also.
        /// </summary>
        /// <param name="path">Path to be validated</param>
        /// <param name="userId">Users userId</param>
        /// <param name="groupId">Users groupId</param>
        public static void ValidateRelativeFolderPath(string path, int userId, int? groupId = null)
        {
            if (string.IsNullOrEmpty(path))
            {
                throw new ArgumentNullException(EmptyPathErrorMessage);
            }

            // This only catches the literal "*.*" sequence anywhere in the path.
            if (path.Contains(@"*.*"))
            {
                throw new ArgumentException(SelectAllFilesErrorMessage);
            }

            // This runs before backslashes are normalised, so "\x", "/x" and drive-letter forms
            // are all seen as rooted.
            if (Path.IsPathRooted(path))
            {
                throw new ArgumentException(AbsolutePathErrorMessage);
            }

            // Any dot followed by word characters counts, including in folder names. For example,
            // "5/v1.2/a.txt" gives ".2" and ".txt", so it is rejected.
            if (PathContainsMultipleFileNames(path))
            {
                throw new ArgumentException(MultipleFilesErrorMessage);
            }

            path = path.Replace(@"\", @"/");

            ValidatePath(path, userId, groupId);
        }

        /// <summary>
        /// Validates the supplied path to ensure that it doesn't traverse outside the current working directory - i.e. /../tmp\
        /// If so it throws a ArgumentException.
        /// </summary>
        /// <param name="path">Path to be checked</param>
        /// <param name="userId">Users userId</param>
        /// <param name="groupId">Users groupId</param>
        private static void ValidatePath(string path, int userId, int? groupId)
        {
            var pathParts = path.Split('/').ToList();
            var newPath = new List<string>();

            // Without "..", segments are kept as they are, and empty ones are not removed. The
            // first segment is then checked as the owner folder.
            if (!pathParts.Any(x => x.Equals("..")))
            {
                newPath = pathParts;
            }
            else
            {
                // if a .. is detected we need to check where we will be hopping to and ensure that we won't be outside
                // of the base starting dir
                foreach (var dirPart in pathParts)
                {
                    // Empty segments from "//" or a leading slash are dropped, and so is ".".
                    if (!(string.IsNullOrEmpty(dirPart) || dirPart.Equals("..") || dirPart.Equals(".")))
                    {
                        newPath.Add(dirPart);
                    }
                    else if (dirPart.Equals(".."))
                    {
                        // A ".." removes the last kept segment. For example, "5/x/../a.txt"
                        // becomes [5, a.txt], and "../5/a.txt" throws because there is nothing to
                        // remove.
                        if (newPath.Count != 0)
                        {
                            newPath.RemoveAt(newPath.Count - 1);
                        }
                        else
                        {
                            throw new ArgumentException(TraverseOutsideOfBaseDirErrorMessage);
                        }
                    }
                }
            }

            // check if the path specified in a shared path ?
            if (newPath[0].ToLower().Equals("shared"))
            {
                // check if this user is in a group
                if (!groupId.HasValue)
                {
                    throw new ArgumentException(UserNotInAGroupErrorMessage);
                }

                // now check the groupId is a valid number
                int groupIdInt = Int32.MinValue;
                // The segment after "shared" must be the group id, as in "shared/12/a.txt" with
                // groupId 12. TryParse writes 0 on failure, overwriting Int32.MinValue.
                Int32.TryParse(newPath[1], out groupIdInt);
                // A text segment such as "abc" becomes 0, so it is rejected the same way as a
                // literal "0".
                if (groupIdInt.Equals(Int32.MinValue) || groupIdInt.Equals(0))
                {
                    throw new ArgumentException(InvalidGroupIdErrorMessage);
                }

                // now ensure the user is in the correct group
                if (!groupIdInt.Equals(groupId))
                {
                    throw new ArgumentException(UserNotInSpecifiedGroupErrorMessage);
                }
            }
            else
            {
                // check the path specified is under the users folder
                int userIdInt = Int32.MinValue;
                // A first segment that is not "shared", in any letter case, must be the numeric
                // user id. For example, "5/a.txt" passes only for userId 5.
                Int32.TryParse(newPath[0], out userIdInt);
                if (userIdInt.Equals(Int32.MinValue) || userIdInt.Equals(0))
                {
                    throw new ArgumentException(InvalidUserIdErrorMessage);
                }

                // now ensure the folder belongs to the user
                if (!userIdInt.Equals(userId))
                {
                    throw new ArgumentException(UserNotAllowedToAccessAnotherUsersFilesErrorMessage);
                }
            }
        }
        
        /// <summary>
        /// Checks the path to ensure that it does not contain multiple file extensions. 
        /// </summary>
        /// <param name="path">Path to be checked</param>
        /// <returns>Whether the path contains multiple extensions.</returns>
        private static bool PathContainsMultipleFileNames(string path)
        {
            // The final group can match empty, so this works as a plain "\.\w+"; each such run is
            // one match.
            var reg = new Regex(@"(\.\w+(($)|))");
            if (reg.Matches(path).Count > 1)
            {
                return true;
            }
            return false;
        }
    }
}
