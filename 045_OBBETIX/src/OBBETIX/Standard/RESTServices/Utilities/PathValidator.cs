/*
 * Checks client-supplied relative file paths and signals rejection by throwing ArgumentException,
 * or ArgumentNullException for a null or empty path. ValidateFileNameList splits a comma-separated
 * list and passes each name to ValidateFileName. ValidateFileName checks only names that contain a
 * slash or backslash, handing them to ValidateRelativeFolderPath. That method rejects wildcards,
 * rooted paths and paths with more than one dotted extension, then ValidatePath resolves "." and
 * ".." segments and checks ownership. A first segment of "shared" must be followed by the caller's
 * group id; any other first segment must parse to the caller's user id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.IO;

namespace OBBETIX.Standard.RESTServices.Utilities
{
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

		public static void ValidateFileNameList(string filenames, int userId, int? groupId = null)
		{
			var pathList = filenames.Split(',');

			foreach (var filename in pathList)
			{
				ValidateFileName(filename, userId, groupId);
			}
		}

		public static void ValidateFileName(string filename, int userId, int? groupId = null)
		{
			// Backslashes are normalized, so "5\a.txt" splits into two sections and is checked. A
			// bare name such as "a.txt" has one section and returns without any checks.
			filename = filename.Replace("\\", "/");
			var sections = filename.Split('/');

			if (sections.Length > 1)
			{
				ValidateRelativeFolderPath(filename, userId, groupId);
			}
		}

		public static void ValidateRelativeFolderPath(string path, int userId, int? groupId = null)
		{
			if (String.IsNullOrEmpty(path))
			{
				throw new ArgumentNullException(EmptyPathErrorMessage);
			}

			if (path.Contains("*"))
			{
				throw new ArgumentException(SelectAllFilesErrorMessage);
			}

			if (Path.IsPathRooted(path))
			{
				throw new ArgumentException(AbsolutePathErrorMessage);
			}

			if (PathContainsMultipleFileNames(path))
			{
				throw new ArgumentException(MultipleFilesErrorMessage);
			}

			path = path.Replace("\\", "/");
			ValidatePath(path, userId, groupId);
		}

		public static string ResolvePathStringWithTraversalCheck(string relativePath)
		{
			var pathList = ResolvePathWithTraversalCheck(relativePath);

			// A null list means the path climbed above the base, and that null is passed straight
			// through to the caller.
			return pathList != null ? Path.Combine(pathList.ToArray()) : null;
		}

		public static List<string> ResolvePathWithTraversalCheck(string relativePath)
		{
		    var pathList = ResolveRelativePath(relativePath);

			// Indicates that /.././ was issued which would try to get out of base path
			var resolvedFirstValue = pathList.FirstOrDefault();
			// After resolution, ".." can only remain at the front, so a leading ".." means the
			// path escapes the base. For example, "5/../../x" resolves to ["..","x"] and returns
			// null.
			if (resolvedFirstValue == "..")
			{
				return null;
			}

		    return pathList;
		}

		public static List<string> ResolveRelativePath(string relativePath)
		{
			List<string> pathList = relativePath.Split('/', '\\').ToList();

			// Empty and "." segments are removed without advancing the index. A ".." cancels the
			// real segment before it: both are removed and the index steps back one. A ".." at the
			// start or after another ".." is kept. For example, "a/./b/../c" becomes ["a","c"].
			int index = 0;
			while (index < pathList.Count)
			{
				string s = pathList[index];
				if (string.IsNullOrEmpty(s) || s == ".")
				{
					pathList.RemoveAt(index);
					continue;
				}
				else if (s != "..")
				{
					index++;
					continue;
				}
				else if (index <= 0)
				{
					index++;
					continue;
				}
				else if (pathList[index - 1] == "..")
				{
					index++;
					continue;
				}
				else
				{
					pathList.RemoveAt(index);
					pathList.RemoveAt(--index);
					continue;
				}
			}

			return pathList;
		}

		private static void ValidatePath(string path, int userId, int? groupId)
		{
			var resolvedPathList = ResolvePathWithTraversalCheck(path);

			if (resolvedPathList == null || resolvedPathList.Count == 0)
			{
				throw new ArgumentException(TraverseOutsideOfBaseDirErrorMessage);
			}

			var baseFolder = resolvedPathList[0];

			// ToLower makes the "shared" match case-insensitive.
			if (baseFolder.ToLower().Equals("shared"))
			{
				if (groupId == null || groupId == 0)
				{
					throw new ArgumentException(UserNotInAGroupErrorMessage);
				}

				var requestedGroupId = 0;

				if (resolvedPathList.Count > 1)
				{
					// TryParse leaves 0 when the second segment is missing or non-numeric, so
					// "shared" or "shared/abc/f.txt" fails the invalid-group check below.
					int.TryParse(resolvedPathList[1], out requestedGroupId);
				}

				if (requestedGroupId.Equals(int.MinValue) || requestedGroupId.Equals(0))
				{
					throw new ArgumentException(InvalidGroupIdErrorMessage);
				}

				// "shared/7/f.txt" passes only when groupId is 7.
				if (!requestedGroupId.Equals(groupId))
				{
					throw new ArgumentException(UserNotInSpecifiedGroupErrorMessage);
				}
			}
			else
			{
				var filenameUserId = 0;
				// "5/f.txt" passes only for userId 5; "bob/f.txt" parses to 0 and is rejected as
				// an invalid user id.
				int.TryParse(baseFolder, out filenameUserId);

				if (filenameUserId.Equals(int.MinValue) || filenameUserId.Equals(0))
				{
					throw new ArgumentException(InvalidUserIdErrorMessage);
				}

				if (!filenameUserId.Equals(userId))
				{
					throw new ArgumentException(UserNotAllowedToAccessAnotherUsersFilesErrorMessage);
				}
			}
		}

		private static bool PathContainsMultipleFileNames(string path)
		{
			// Each "." followed by word characters is one match, so "5/a.tar.gz" has two matches
			// and counts as multiple files.
			var regex = new Regex(@"(\.\w+(($)|))");
			if (regex.Matches(path).Count > 1)
			{
				return true;
			}

			return false;
		}
	}
}
