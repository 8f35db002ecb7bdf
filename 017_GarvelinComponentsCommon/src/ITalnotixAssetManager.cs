using System;
using System.Collections.Generic;

namespace Garvelin.Components.Common
{
    /// <summary>
    /// See Asset Catalog Service API documentation
    /// </summary>
    public interface ITalnotixAssetManager
    {
        /// <summary>
        /// Get the Asset List for the given organisation Id.
        /// </summary>
        /// <param name="organisationId">Organisation Id</param>
        /// <returns>AssetInfo object list</returns>
        List<AssetInfoV2> GetAssetList(string organisationId);

        /// <summary>
        /// Get the Asset List for the given organisation Id and capability.
        /// </summary>
        /// <param name="organisationId">Organisation Id</param>
        /// <param name="capability">Capability</param>
        /// <returns>AssetInfo object list</returns>
        List<AssetInfoV2> GetAssetList(string organisationId, string capability);

        /// <summary>
        /// Get the Asset List for the given organisation Id, capability Id and operation Id.
        /// </summary>
        /// <param name="organisationId">Organisation Id</param>
        /// <param name="capability">Capability</param>
        /// <param name="operationId">Operation id</param>
        /// <returns>AssetInfo object list</returns>
        List<AssetInfoV2> GetAssetList(string organisationId, string capability, string operationId);

        /// <summary>
        /// Add Assets to Operation
        /// </summary>
        /// <param name="assetIds">asset UIDs</param>
        bool AddOperationAssets(int userId, string operationId, IList<Guid> assetIds);

        /// <summary>
        /// Delete Assets from Operation
        /// </summary>
        /// <param name="assetIds">asset UIDs</param>
        bool RemoveOperationAssets(int userId, string operationId, IList<Guid> assetIds);
    
        /// <summary>
        /// Updates asset alias.
        /// </summary>
        /// <param name="userId">The user identifier.</param>
        /// <param name="assetId">The asset identifier.</param>
        /// <param name="alias">The alias.</param>
        bool UpdateAssetAlias(int userId, Guid assetId, string alias);
    }
}
