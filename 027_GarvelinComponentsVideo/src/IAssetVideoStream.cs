/*
 * Read-only view pairing an asset with its video stream URL.
 */
using OBBETIX.Standard.RESTServices.DataTransferObjects;

namespace Garvelin.Components.Video
{
    public interface IAssetVideoStream
    {
        Asset Asset { get; }
        string StreamUrl { get; }
    }
}
