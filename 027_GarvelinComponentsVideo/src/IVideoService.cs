using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Garvelin.Components.Video
{
    /// <summary>
    /// Defines an interface for managing abxvideoserving service data.
    /// </summary>
    public interface IVideoService
    {
        /// <summary>
        /// Starts a video stream for the given asset.
        /// </summary>
        /// <param name="organisationId">The related organisation unique identifier.</param>
        /// <param name="operationId">The related operation unique identifier.</param>
        /// <param name="assetId">The related operation asset unique identifier.</param>
        /// <param name="cancellationToken">Enables cancellation of pending database tasks.</param>
        /// <returns>The task object representing the asynchronous operation and contains the asynchronous operation's value (and operation result).</returns>
        Task<string> StartAssetVideoStream(Guid organisationId, Guid operationId, Guid assetId, CancellationToken cancellationToken);

        /// <summary>
        /// Stops a video stream for the given asset (if one exists).
        /// </summary>
        /// <param name="assetId">The related operation asset unique identifier.</param>
        /// <param name="cancellationToken">Enables cancellation of pending database tasks.</param>
        /// <returns>The task object representing the asynchronous operation and contains the asynchronous operation's value (and operation result).</returns>
        Task<bool> StopAssetVideoStream(Guid assetId, CancellationToken cancellationToken);

        /// <summary>
        /// Presents the caller with a collection of video recording instances sorted by the provided criteria.
        /// </summary>
        /// <param name="organisationId">The related organisation unique identifier.</param>
        /// <param name="operationId">The related operation unique identifier.</param>
        /// <param name="pageNumber">The query page number of the dataset. "0" indicates return 'all'.</param>
        /// <param name="pageSize">The size of the filtered data set.</param>
        /// <param name="sortBy">The sorting criteria to sort the result with.</param>
        /// <param name="sortDesc">The order of the sorted result.</param>
        /// <param name="searchTerm">Optional search term to use for result filtering.</param>
        /// <param name="cancellationToken">Enables cancellation of pending database tasks.</param>
        /// <returns>The task object representing the asynchronous operation and contains the asynchronous operation's value (and operation result).</returns>
        Task<PageableContentDTO<List<AssetRecordedVideoDTO>>> GetVideoRecordings(Guid organisationId, Guid operationId, int pageNumber, int pageSize,
            string sortBy, bool sortDesc, string searchTerm, CancellationToken cancellationToken);

        /// <summary>
        /// Provides a url that can be used for viewing recorded video sessions.
        /// </summary>
        /// <param name="recordingKey">The related recording key.</param>
        /// <param name="cancellationToken">Enables cancellation of pending database tasks.</param>
        /// <returns>The task object representing the asynchronous operation and contains the asynchronous operation's value (and operation result).</returns>
        Task<string> GetVideoRecordingPresignedUrl(string recordingKey, CancellationToken cancellationToken);

        /// <summary>
        /// Provides a response for an EyeSend Power App request.
        /// </summary>
        /// <param name="dto">The related request structure.</param>
        /// <param name="cancellationToken">Enables cancellation of pending database tasks.</param>
        /// <returns>The task object representing the asynchronous operation and contains the asynchronous operation's value (and operation result).</returns>
        Task<string> UploadEyeSendRequest(EyeSendRequestDTO dto, CancellationToken cancellationToken);
    }
}
