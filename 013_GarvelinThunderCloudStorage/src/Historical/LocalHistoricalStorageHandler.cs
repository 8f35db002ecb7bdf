/*
 * Historical handler that records nothing: ShouldRecord answers false, and both create methods
 * only log a warning through the injected NLog logger and return an already completed task.
 */
using NLog;
using System;
using System.Threading.Tasks;
using Garvelin.ThunderCloud.DataAccess;
namespace Garvelin.ThunderCloud.Storage.Historical
{
    public class LocalHistoricalStorageHandler : IHistoricalStorageHandler
    {
        private readonly ILogger _logger;

        public LocalHistoricalStorageHandler(ILogger logger)
        {
            _logger = logger;
        }

        /// <summary>
        /// The warning is logged on every call, so each check a caller makes shows up in the log.
        /// </summary>
        public bool ShouldRecord(string fileName)
        {
            _logger.Warn("LocalHistoricalStorageHandler.ShouldRecord(): this method is not implemented.");

            return false;
        }

        public Task CreateHistoricalSharedUserFile(string filePath, SharedUserFile sharedUserFile, DateTimeOffset timestamp, Guid userUid)
        {
            _logger.Warn("LocalHistoricalStorageHandler.CreateHistoricalSharedUserFile(): this method is not implemented.");

            return Task.CompletedTask;
        }

        public Task CreateHistoricalUserFile(string filePath, UserFile userFile, DateTimeOffset timestamp, Guid userUid)
        {
            _logger.Warn("LocalHistoricalStorageHandler.CreateHistoricalUserFile(): this method is not implemented.");

            return Task.CompletedTask;
        }
    }
}
