/*
 * Converts AssetInfoV2 records into Asset objects: string ids are parsed into Guids, operation
 * entries become AssetOperation items, and a video capability is added when the source reports
 * native video. ToAssets applies ToAsset to each element and builds the result list at once.
 */
using Garvelin.Components.Common;
using OBBETIX.Standard.RESTServices.DataTransferObjects;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace OBBETIX.Standard.RESTServices.Extensions
{
    public static class AssetInfoV2Extensions
    {
        public static Asset ToAsset(this AssetInfoV2 assetInfo)
        {
            // Guid.Parse throws if Id or OrganisationId is null or not a valid Guid, so one bad
            // record stops the whole conversion.
            var assetId = Guid.Parse(assetInfo.Id);
            var orgId = Guid.Parse(assetInfo.OrganisationId);

            // If Operations is null, the null-conditional skips the whole chain and operations
            // stays null. Otherwise every entry must be a string, and any id that GuidHelper turns
            // into Guid.Empty is dropped.
            var operations = assetInfo.Operations
                ?.Cast<string>()
                .Select(GuidHelper.BuildOperationGuid)
                .Where(operationId => !operationId.Equals(Guid.Empty))
                .Select(operationId => new AssetOperation
                {
                    Id = operationId
                })
                .ToList();

            // This list is never null and holds one video capability only when
            // NativeCapabilities.Video is set.
            var capabilities = new List<AssetCapabilityItem>();
			if (assetInfo.NativeCapabilities != null && assetInfo.NativeCapabilities.Video != null)
			{
                var assetCabItem = new AssetCapabilityItem
                {
                    AssetId = assetId,
                    AssetCapability = new AssetCapability
                    {
                        AssetId = assetId,
                        OrganisationId = orgId,
                        Name = AssetCapabilityItem.ASSET_CAP_VIDEO_KEY,
                    },
                };
				capabilities.Add(assetCabItem);
			}

            return new Asset
            {
                Id = assetId,
                OrganisationId = orgId,
                Name = assetInfo.Name,
                DisplayName = assetInfo.DisplayName,
                Operations = operations,
                AssetCapabilities = capabilities,
            };
        }

        /// <summary>
        /// ToList runs the conversion immediately, so parse failures surface here rather than when
        /// the result is later enumerated.
        /// </summary>
        public static IEnumerable<Asset> ToAssets(this IEnumerable<AssetInfoV2> assetInfos)
        {
            return assetInfos
                .Select(ToAsset)
                .ToList();
        }
    }
}
