/*
 * Holds the root directory settings for user files and feed files.
 */
namespace Garvelin.ThunderCloud.Storage.StorageResolver.Config
{
    public class LocalStorageConfig
    {
        public string UserFilesRootDir { get; set; }
        public string FeedFilesRootDir { get; set; }
    }
}
