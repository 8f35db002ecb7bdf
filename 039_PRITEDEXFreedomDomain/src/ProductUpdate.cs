/*
 * Callback signatures for product update install progress, download progress, completion, failure
 * and readiness to install, plus whether an update is fixed or removable.
 */
namespace PRITEDEX.Freedom.Domain
{

    public delegate void ProductUpdateInstallProgress(int progress, string message);

    /// <summary>
    /// Receives the bytes so far and the total, so 512 of 2048 means a quarter is done.
    /// </summary>
    public delegate void ProductUpdateDownloadProgressChangedHandler(ProductDownload download, long downloadedBytes, long totalBytes);

    public delegate void ProductUpdateDownloadDataCompletedHandler(ProductDownload download);

    public delegate void ProductUpdateDownloadDataFailedHandler(ProductDownload download);

    public delegate void ProductUpdateReadyToInstall();

    public enum ProductUpdateStatus
    {
        Fixed = 1,
        Removable = 2
    } ;

}
