/*
 * Contract that picks the storage handlers for user files, downloadable content and file history.
 * It also gives the extension validator and says where user files and downloadable content live,
 * on premises or in the cloud.
 */
using Garvelin.ThunderCloud.Storage.Historical;
using Garvelin.ThunderCloud.Storage.StorageResolver.Config;
using Garvelin.ThunderCloud.Storage.StorageResolver.StorageHandlers;
using Garvelin.ThunderCloud.Storage.Utilities;

namespace Garvelin.ThunderCloud.Storage.StorageResolver
{
    public interface IStorageHandlerResolver
    {
        IStorageHandler ResolveUserFilesStorageHandler();
        IStorageHandler ResolveDownloadableContentStorageHandler();
        IHistoricalStorageHandler ResolveHistoricalStorageHandler();
        IFileExtensionValidator FileExtensionValidator { get; }
        StorageLocation UserFilesStorageLocation { get; }
        StorageLocation DownloadableContentStorageLocation { get; }
    }
}
