/*
 * Pairs an asset with the stream URL returned for it. Both values are fixed at construction and
 * cannot change afterwards.
 */
using OBBETIX.Standard.RESTServices.DataTransferObjects;

namespace Garvelin.Components.Video
{
    internal class AssetVideoStream : IAssetVideoStream
    {
        public AssetVideoStream(Asset asset, string streamUrl)
        {
            Asset = asset;
            StreamUrl = streamUrl;
        }

        public Asset Asset { get; }
        public string StreamUrl { get; }
    }
}
