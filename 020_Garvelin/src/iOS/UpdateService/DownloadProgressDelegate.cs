/*
 * Nests the handler signature for download progress inside a static class, taking the sender and
 * DownloadProgressEventArgs.
 */
namespace Garvelin.iOS.UpdateService
{
    using Garvelin.Components.ThunderCloud.Client;
    public static class DownloadProgressDelegate
    {
        public delegate void DownloadProgressEventHandler(object sender, DownloadProgressEventArgs args);    
    }
}
