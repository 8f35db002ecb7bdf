/*
 * Maps AssetInfoV2 records onto Asset objects by parsing their id strings into Guids, turning
 * operation ids into Guids through GuidHelper, and adding a video capability only when the record
 * reports one. ToAssets applies the same mapping to a sequence and builds the whole list at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Garvelin.Components.Common;

namespace Garvelin.Components.Video.Extensions
{
	public static class AssetInfoV2Extensions
	{
		public static Asset ToAsset(this AssetInfoV2 assetInfo)
		{
			// Guid.Parse throws on a malformed id, so one bad record fails the whole conversion.
			var assetId = Guid.Parse(assetInfo.Id);
			var orgId = Guid.Parse(assetInfo.OrganisationId);
			// A null Operations list stays null, and ids that GuidHelper cannot read come back as
			// Guid.Empty and are dropped.
			var ops = assetInfo.Operations?.Cast<string>()
				.Select(GuidHelper.BuildOperationGuid)
				.Where(operationId => !operationId.Equals(Guid.Empty))
				.Select(operationId => new AssetOperation { Id = operationId })
				.ToList();
			
			var assetCaps = new List<AssetCapabilityItem>();
			if (assetInfo.NativeCapabilities?.Video is not null)
			{
				var videoCapability = new AssetCapabilityItem
				{
					AssetId = assetId,
					AssetCapability = new AssetCapability
					{
						AssetId = assetId,
						OrganisationId = orgId,
						Name = AssetCapabilityItem.ASSET_CAP_VIDEO_KEY
					}
				};
				
				assetCaps.Add(videoCapability);
			}
			
			var asset = new Asset
			{
				Id = assetId,
				OrganisationId = orgId,
				Name = assetInfo.Name,
				DisplayName = assetInfo.DisplayName,
				Operations = ops,
				AssetCapabilities = assetCaps
			};
			return asset;
		}

		public static IEnumerable<Asset> ToAssets(this IEnumerable<AssetInfoV2> assetInfos)
		{
			return assetInfos.Select(ToAsset).ToList();
		}
	}
}
