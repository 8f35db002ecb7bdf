using System.Threading.Tasks;

namespace Garvelin.KML
{
    /// <summary>
    /// Fetches the KML or KMZ behind a network link or feed and loads it into the KML manager under
    /// the file that links to it.
    /// </summary>
    public interface IKmlDownloader
    {
        /// <summary>
        /// Starts building the list of hosts that are sent the user's token; returns at once.
        /// </summary>
        void Prepare();

        Task DownloadKmlFileAsync(string url, KmlFile kmlFile);
    }
}
