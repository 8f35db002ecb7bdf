/*
 * Data contract for a named capability of an asset within an organisation; OperationAssetsModel
 * identifies a capability by comparing Name with the constants in AssetCapabilityItem.
 */
using System;
using System.Runtime.Serialization;

namespace OBBETIX.Standard.RESTServices.DataTransferObjects
{
    [DataContract]
    public class AssetCapability
    {
        [DataMember(Name="id")]
        public Guid Id { get; set; }

        [DataMember(Name="assetId")]
        public Guid AssetId { get; set; }

        [DataMember(Name="organisationId")]
        public Guid OrganisationId { get; set; }

        [DataMember(Name="name")]
        public string Name { get; set; }

        [DataMember(Name="description")]
        public string Description { get; set; }
    }
}
