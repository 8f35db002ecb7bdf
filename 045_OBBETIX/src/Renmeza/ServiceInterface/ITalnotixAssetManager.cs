/*
 * Asset service contract. It returns AssetInfoV2 lists for an organisation, with overloads that
 * also take a capability and an operation id. It adds assets to or removes them from an operation
 * for a user id and updates an asset's alias, and each of these returns a bool.
 */
using Renmeza.ClientServices.TransportJson;
using System;
using System.Collections.Generic;

namespace Renmeza.ServiceInterface
{
	public interface ITalnotixAssetManager
	{
		List<AssetInfoV2> GetAssetList( string organisationId );

		List<AssetInfoV2> GetAssetList( string organisationId, string capability );

		List<AssetInfoV2> GetAssetList( string organisationId, string capability, string operationId );

		bool AddOperationAssets( int userId, string operationId, IList<Guid> assetIds );

		bool RemoveOperationAssets( int userId, string operationId, IList<Guid> assetIds );

		bool UpdateAssetAlias( int userId, Guid assetId, string alias );
	}
}
