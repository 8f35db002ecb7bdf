/*
 * Builds storage keys for user, shared, historical and log files by joining segments with
 * Path.Combine. Apart from the log key, each result then has every '/' turned into '\', so these
 * keys use backslashes on any platform.
 */
using System;
using System.IO;
using Garvelin.ThunderCloud.DataAccess;

namespace Garvelin.ThunderCloud.Storage.Utilities;

public class FilePathBuilder : IFilePathBuilder
{
    public string BuildFileKey(int userId, int? groupId, UserFileCategory category, string filePath, string? filename = null)
    {
        // Non-shared categories are keyed by user. Shared ones are keyed by group, and for those
        // userId and filePath are not used.
        if (!category.Shared)
        {
            return BuildUserFileKey(userId, category, filePath, filename);
        }

        if (!groupId.HasValue)
        {
            throw new ArgumentNullException(nameof(groupId), "Group ID must be provided for shared files.");
        }

        return BuildSharedFileKey(groupId.Value, category, filename);
    }

    public string BuildSharedFileKey(int groupId, UserFileCategory category, string? filename = null)
    {
        return Path.Combine("Shared", groupId.ToString(), category.ServerLocation.Trim('/'), filename ?? "")
            .Replace('/', '\\');
    }

    public string BuildHistoricalSharedFileKey(SharedUserFile sharedUserFile, DateTimeOffset timestamp, Guid operationUid)
    {
        string extension = Path.GetExtension(sharedUserFile.Name);
        // The historical name is the time in Unix milliseconds, a dash, the file's RefUid and the
        // original extension, e.g. "1000-{RefUid}.pdf" for 1000 ms, placed under the operation's
        // GUID folder.
        string newFilename = $"{timestamp.ToUnixTimeMilliseconds()}-{sharedUserFile.RefUid}{extension}";

        return Path.Combine(operationUid.ToString(), newFilename).Replace('/', '\\');
    }

    /// <summary>
    /// Example: user 42, location "/docs/", filePath "/a/b/" and filename "x.txt" give
    /// "42\docs\a\b\x.txt". A null filename is an empty segment that Path.Combine skips, leaving
    /// the folder key "42\docs\a\b".
    /// </summary>
    public string BuildUserFileKey(int userId, UserFileCategory category, string filePath, string? filename = null)
    {
        // ServerLocation is trimmed like filePath, so a leading '/' cannot make Path.Combine drop the
        // user id prefix.
        return Path.Combine(userId.ToString(), category.ServerLocation.Trim('/'), filePath.Trim('/'), filename ?? "")
            .Replace('/', '\\');
    }

    public string BuildHistoricalUserFileKey(UserFile userFile, DateTimeOffset timestamp, Guid userUid)
    {
        string extension = Path.GetExtension(userFile.Name);
        string newFilename = $"{timestamp.ToUnixTimeMilliseconds()}-{userFile.RefUid}{extension}";
        return Path.Combine(userUid.ToString(), newFilename).Replace('/', '\\');
    }

    public string BuildLogFileKey(string? filename = null)
    {
        return Path.Combine("Logfiles", filename ?? "");
    }
}
