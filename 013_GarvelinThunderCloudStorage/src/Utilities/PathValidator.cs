using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace Garvelin.ThunderCloud.Storage.Utilities;

/// <summary>
/// Checks that client-supplied paths stay within the caller's own user folder or group folder.
/// Failures are thrown as exceptions.
/// </summary>
public static class PathValidator
{
    public static readonly string EmptyPathErrorMessage = "Action Not Allowed - A path needs to be supplied.";
    
    public static readonly string SelectAllFilesErrorMessage = "Action Not Allowed - This action is not allowed.";
    public static readonly string AbsolutePathErrorMessage = "Action Not Allowed - Absolute paths are not allowed.";
    public static readonly string MultipleFilesErrorMessage = "Action Not Allowed - Paths that contain multiple files are not allowed";
    
    public static readonly string TraverseOutsideOfBaseDirErrorMessage = "Action Not Allowed - Cannot traverse outside the base directory.";
    public static readonly string UserNotInAGroupErrorMessage = "Action Not Allowed - User is not in a group.";
    public static readonly string InvalidGroupIdErrorMessage = "Action Not Allowed - An invalid group id has been supplied.";
    public static readonly string UserNotInSpecifiedGroupErrorMessage = "Action Not Allowed - User is not in the specified group.";
    public static readonly string InvalidUserIdErrorMessage = "Action Not Allowed - This action is not allowed.";
    public static readonly string UserNotAllowedToAccessAnotherUsersFilesErrorMessage = "Action Not Allowed - User not allowed to access another users files.";

    /// <summary>
    /// Each comma-separated name is checked separately; the first failure throws.
    /// </summary>
    public static void ValidateFileNameList(string filenames, int userId, int? groupId = null)
    {
        var filenamesSplit = filenames.Split(',');

        foreach (var filename in filenamesSplit)
        {
            ValidateFileName(filename, userId, groupId);
        }
    }

    public static void ValidateFileName(string filename, int userId, int? groupId = null)
    {
        // Accept backslashes anywhere in path - convert to forward slash
        filename = filename.Replace('\\', '/');

        var filenameSplit = filename.Split('/');

        // A name with no separator is a bare file name and is accepted without any checks.
        if (filenameSplit.Length > 1)
        {
            ValidateRelativeFolderPath(filename, userId, groupId);
        }
    }
    
    public static void ValidateRelativeFolderPath(string path, int userId, int? groupId = null)
    {
        if (string.IsNullOrEmpty(path))
        {
            // The message is passed as the parameter name, since this constructor only takes
            // paramName.
            throw new ArgumentNullException(EmptyPathErrorMessage);
        }

        if (path.Contains('*'))
        {
            throw new ArgumentException(SelectAllFilesErrorMessage);
        }

        if (Path.IsPathRooted(path))
        {
            throw new ArgumentException(AbsolutePathErrorMessage);
        }

        // This runs before backslashes are converted, but the regex is not affected by separators.
        if (PathContainsMultipleFileNames(path))
        {
            throw new ArgumentException(MultipleFilesErrorMessage);
        }
        
        // Accept backslashes anywhere in path - convert to forward slash
        path = path.Replace('\\', '/');

        ValidatePath(path, userId, groupId);
    }

    /// <summary>
    /// Checks if the relative path contains a '..' to traverse to the parent directory
    /// </summary>
    /// <param name="relativePath">The path to check for parent directory traversal</param>
    /// <returns>True if the path contains a '..' to access a parent directory. False otherwise.</returns>
    public static bool HasParentDirectoryTraversal(string relativePath)
    {
        // Only a whole ".." segment counts, so "..a" does not.
        return relativePath.Split('/', '\\').ToList().Contains("..");
    }

    public static string? ResolvePathStringWithTraversalCheck(string relativePath)
    {
        List<string>? resolvedPaths = ResolvePathWithTraversalCheck(relativePath);

        return resolvedPaths != null ? Path.Combine(resolvedPaths.ToArray()) : null;
    }

    /// <summary>
    /// Resolves a relative path while checking for parent directory traversal ('..')
    /// </summary>
    /// <param name="relativePath">The path to check for parent directory traversal</param>
    /// <returns>The resolved path. Or null if the path has attempted to traverse outside the base directory.</returns>
    public static List<string>? ResolvePathWithTraversalCheck(string relativePath)
    {
        var result = ResolveRelativePath(relativePath);
        // Only a '..' that leaves the base directory can remain at the start of the resolved path
        if (result.FirstOrDefault() == "..")
        {
            return null;
        }

        return result;
    }
 
    /// <summary>
    /// Resolves the '../' in a relative path
    /// </summary>
    /// <param name="relativePath">The relative path to resolve</param>
    /// <returns>The resolved path</returns>
    public static List<string> ResolveRelativePath(string relativePath)
    {
        // For example "1/a/../b" resolves to ["1","b"], and "a/../../x" resolves to ["..","x"].
        List<string> result = relativePath.Split('/', '\\').ToList();

        var i = 0;
        while (i < result.Count)
        {
            var path = result[i];
            
            // Remove empty paths - eg. "/bar" split by "/" would give us ["", "bar"].
            // Remove the empty string if they exist
            // Also remove all the '.' that represent a path to the current folder
            if (string.IsNullOrEmpty(path) || path == ".")
            {
                result.RemoveAt(i);
                continue;
            }

            if (path != "..")
            {
                i++;
                continue;
            }
            // Keep the leading '..' that is trying to access a parent folder so it can be rejected.
            if (i <= 0)
            {
                i++;
                continue;
            }

            // Keep the '..' if they are adjacent to eachother.
            if (result[i - 1] == "..")
            {
                i++;
                continue;
            }

            // Remove any paths that this '..' is trying to move up. 
            // Remove the '..' as well.
            result.RemoveAt(i);
            // Removes the segment before the '..' as well, and moves the index back so the next
            // item is examined.
            result.RemoveAt(--i);
        }

        return result;
    }

    private static void ValidatePath(string path, int userId, int? groupId)
    {
        // An empty result, such as "." or "a/..", is rejected together with paths that leave the
        // base directory.
        var resolvedPathParts = ResolvePathWithTraversalCheck(path);
        // Validate the returned path parts to ensure they belong to the current user/group

        // Traversed outside of our base directory
        if (resolvedPathParts == null || resolvedPathParts.Count == 0)
        {
            throw new ArgumentException(TraverseOutsideOfBaseDirErrorMessage);
        }

        // Check if we are trying to access a shared directory
        // The directory structure for shared files is set up like "Shared/<group id>"
        if (resolvedPathParts[0].ToLower().Equals("shared"))
        {
            // User groups cannot be empty, don't allow them to access shared folder when user is not in a group.
            if (!groupId.HasValue || groupId == 0)
            {
                throw new ArgumentException(UserNotInAGroupErrorMessage);
            }

            // Get the group id that we are trying to access, if the parts aren't long enough - return 0
            int.TryParse(resolvedPathParts.ElementAtOrDefault(1), out int groupPathId);
            
            // Group ids can't be zero (default value on failure for TryParse).
            if (groupPathId.Equals(int.MinValue) || groupPathId.Equals(0))
            {
                // User is trying to use an invalid group id
                throw new ArgumentException(InvalidGroupIdErrorMessage);
            }

            // Make sure that the group id they have supplied is the same as their own group id
            if (!groupPathId.Equals(groupId))
            {
                throw new ArgumentException(UserNotInSpecifiedGroupErrorMessage);
            }
        }
        else
        {
            // Get the user id from the zero index resolvedPath
            int.TryParse(resolvedPathParts[0], out int userPath);
            // User ids can't be zero (default value on failure for TryParse). User can't access another user's files
            if (userPath.Equals(int.MinValue) || userPath.Equals(0))
            {
                // User is trying to use an invalid user id
                throw new ArgumentException(InvalidUserIdErrorMessage);
            }

            // Make sure that the user id they have supplied is the same as their own user id
            if (!userPath.Equals(userId))
            {
                throw new ArgumentException(UserNotAllowedToAccessAnotherUsersFilesErrorMessage);
            }
        }
    }

    /// <summary>
    ///     Checks the supplied path to ensure it doesn't contain multiple file names.
    /// </summary>
    /// <param name="path">The path to check.</param>
    /// <returns>True if the path contains multiple file names, false otherwise.</returns>
    private static bool PathContainsMultipleFileNames(string path)
    {
        // Each dot followed by word characters counts as one match, so "a.tar.gz" and "v1.2/x.txt"
        // are both treated as containing multiple files.
        Regex r = new Regex(@"(\.\w+(($)|))");

        // Matches should match the file name, plus its extention. Eg. .txt
        if (r.Matches(path).Count > 1)
        {
            return true;
        }

        return false;
    }
}
