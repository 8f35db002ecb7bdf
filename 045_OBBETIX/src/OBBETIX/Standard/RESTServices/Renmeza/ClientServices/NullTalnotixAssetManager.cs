using System;
using System.Collections.Generic;
using Garvelin.Components.Common;
using Renmeza.ServiceInterface;
namespace OBBETIX.Standard.RESTServices.Renmeza.ClientServices
{
	/// <summary>
	/// Implements ITalnotixAssetManager with no backing store: every query yields a new empty list and
	/// every change reports failure by returning false.
	/// </summary>
	public class NullTalnotixAssetManager : ITalnotixAssetManager
	{
		public List<AssetInfoV2> GetAssetList(string organisationId)
		{
			return new List<AssetInfoV2>();
		}

		public List<AssetInfoV2> GetAssetList(string organisationId, string capability)
		{
			return new List<AssetInfoV2>();
		}

		public List<AssetInfoV2> GetAssetList(string organisationId, string capability, string operationId)
		{
			return new List<AssetInfoV2>();
		}

		/// <summary>
		/// Returns false without touching the arguments, so callers must treat false as not
		/// applied.
		/// </summary>
		public bool AddOperationAssets(int userId, string operationId, IList<Guid> assetIds)
		{
			return false;
		}

		public bool RemoveOperationAssets(int userId, string operationId, IList<Guid> assetIds)
		{
			return false;
		}

		public bool UpdateAssetAlias(int userId, Guid assetId, string alias)
		{
			return false;
		}
	}
}
