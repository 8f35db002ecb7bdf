using Garvelin.ThunderCloud.DataAccess;
using System;
using System.Threading.Tasks;
namespace Garvelin.ThunderCloud.Storage.Historical
{
    public interface IHistoricalStorageHandler
    {
        /// <summary>
        /// Callers check this before asking for a historical copy of the file.
        /// </summary>
        bool ShouldRecord(string fileName);

        /// <summary>
        /// Create the historical file corresponding to the given shared user file.
        /// </summary>
        /// <param name="filePath">The path to the source file.</param>
        Task CreateHistoricalSharedUserFile(string filePath, SharedUserFile sharedUserFile, 
            DateTimeOffset timestamp, Guid operationUid);

        /// <summary>
        /// Create the historical file corresponding to the given user file.
        /// </summary>
        /// <param name="filePath">The path to the saved file.</param>
        /// <param name="userUid">Guid of user responsible for this operation</param>
        Task CreateHistoricalUserFile(string filePath, UserFile userFile, 
            DateTimeOffset timestamp, Guid userUid);
    }
}
