/*
 * Wraps the asset's group list under the member name assetGroupList, as carried by
 * Asset.AssetGroups.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace OBBETIX.Standard.RESTServices.DataTransferObjects
{
    [DataContract]
    public class AssetGroups
    {
        [DataMember(Name = "assetGroupList")]
        public List<AssetGroup> AssetGroupList { get; set; }
    }
}
