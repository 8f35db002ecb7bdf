using Garvelin.ThunderCloud.DataAccess;
using System;

namespace Garvelin.ThunderCloud.Storage.Utilities
{
    /// <summary>
    /// Builds the storage keys for user, shared, historical and log files.
    /// </summary>
    public interface IFilePathBuilder
    {
        // Build a file key (one that allows for full file-level access). The filename set by the client
        // is respected unless the client has neglected to append an extension to it
        string BuildFileKey(int userId, int? groupId, UserFileCategory category, string filePath, string filename = null);
        
        // Build a file key (one that allows for full file-level access). The filename set by the client
        // is respected unless the client has neglected to append an extension to it
        string BuildSharedFileKey(int groupId, UserFileCategory category, string filename = null);

        // Build file key for shared user file
        string BuildHistoricalSharedFileKey(SharedUserFile sharedUserFile, DateTimeOffset timestamp, Guid operationUid);

        // Build file key (one that allows for full file-level access). The filename set by the client
        // is respected unless the client has neglected to append an extension to it
        string BuildUserFileKey(int userId, UserFileCategory category, string filePath, string filename = null);

        // Build file key for user file
        string BuildHistoricalUserFileKey(UserFile userFile, DateTimeOffset timestamp, Guid userUid);

        // Build file key (one that allows for full file-level access). The filename set by the client
        // is respected unless the client has neglected to append an extension to it
        string BuildLogFileKey(string filename=null);
    }
}
