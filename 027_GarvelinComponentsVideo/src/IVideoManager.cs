using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using OBBETIX.Standard.RESTServices.DataTransferObjects;

namespace Garvelin.Components.Video
{
    /// <summary>
    /// Provides data management for Video related functionality used in garvelin.
    /// </summary>
    public interface IVideoManager
    {
        /// <summary>
        /// Provides the most recently loaded collection of asset recorded videos.
        /// </summary>
        IEnumerable<IAssetRecordedVideo> VideoRecordings { get; }

        /// <summary>
        /// Provides a means to reset the current (local) configuration for the most recently fetched recorded videos.
        /// Calling this method would usually indicate to call <see cref="GetRecentVideoRecordingsSet(string, int, CancellationToken)"/> thereafter.
        /// </summary>
        void ResetVideoRecordings();

        /// <summary>
        /// Provides a means to start a video stream for a given asset.
        /// </summary>
        /// <param name="asset">The related operation asset instance.</param>
        /// <param name="cancellationToken">Enables cancellation of pending database tasks.</param>
        /// <returns>The task object representing the asynchronous operation.</returns>
        Task<IAssetVideoStream> StartAssetVideoStream(Asset asset, CancellationToken cancellationToken);

        /// <summary>
        /// Provides a means to stop an already started asset video stream.
        /// </summary>
        /// <param name="stream">The related asset video stream data object.</param>
        /// <param name="cancellationToken">Enables cancellation of pending database tasks.</param>
        Task<bool> StopAssetVideoStream(IAssetVideoStream stream, CancellationToken cancellationToken);

        /// <summary>
        /// Provides a means to search for the most recently recorded video files, using common search terms and dataset size constraints.
        /// </summary>
        /// <param name="searchTerm">The search term to use for the filtering operation.</param>
        /// <param name="nextDataSetSize">The amount records to return by resulting query.</param>
        /// <param name="cancellationToken">Enables cancellation of pending database tasks.</param>
        /// <returns>The task object representing the asynchronous operation and contains the asynchronous operation's value.</returns>
        Task<IEnumerable<IAssetRecordedVideo>> GetRecentVideoRecordingsSet(string searchTerm, int nextDataSetSize, CancellationToken cancellationToken);

        /// <summary>
        /// Provides a means for a client to obtain the url streaming path for previuosly recorded video sessions.
        /// </summary>
        /// <param name="video">The related video instance object.</param>
        /// <param name="cancellationToken">Enables cancellation of pending database tasks.</param>
        /// <returns>The task object representing the asynchronous operation and contains the asynchronous operation's value.</returns>
        Task<string> GetVideoRecordingUrl(IAssetRecordedVideo video, CancellationToken cancellationToken);

        /// <summary>
        /// Provides a means for a client to send a request to eyesend.
        /// </summary>
        /// <param name="name">The name of the requester.</param>
        /// <param name="phoneNumber">The phone number to send the request to.</param>
        /// <param name="reason">The reason for the request.</param>
        /// <param name="cancellationToken">Enables cancellation of pending database tasks.</param>
        /// <returns>The task object representing the asynchronous operation.</returns>
        Task SendEyeSendRequest(string name, string phoneNumber, string reason, CancellationToken cancellationToken);
    }
}
