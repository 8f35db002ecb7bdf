/*
 * No-op historical handler: ShouldRecord is always false, and both create methods return a
 * completed task without logging or touching storage, unlike the local handler, which warns on
 * each call.
 */
using Garvelin.ThunderCloud.Storage.StorageResolver;
using System;
using System.Threading.Tasks;
using Garvelin.ThunderCloud.DataAccess;
namespace Garvelin.ThunderCloud.Storage.Historical
{
    public class StubHistoricalStorageHandler : IHistoricalStorageHandler
    {
        public bool ShouldRecord(string fileName) => false;

        public Task CreateHistoricalSharedUserFile(string filePath, SharedUserFile sharedUserFile, DateTimeOffset timestamp, Guid userUid)
        {
            return Task.CompletedTask;
        }

        public Task CreateHistoricalUserFile(string filePath, UserFile userFile, DateTimeOffset timestamp, Guid userUid)
        {
            return Task.CompletedTask;
        }
    }
}
