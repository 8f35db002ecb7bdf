/*
 * Data contract for one asset as exchanged with the REST services: its identity, capabilities,
 * parameters, operations and last location, plus helpers that read the location and test operation
 * membership without throwing when those parts are null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Garvelin.Components.Common;

namespace OBBETIX.Standard.RESTServices.DataTransferObjects
{
    [DataContract]
    public class Asset : ITrackable
    {
        [DataMember(Name="id")]
        public Guid Id { get; set; }

        [DataMember(Name="name")]
        public string Name { get; set; }

        [DataMember(Name="displayName")]
        public string DisplayName { get; set; }

        [DataMember(Name="assetCapabilities")]
        public List<AssetCapabilityItem> AssetCapabilities { get; set; }

        [DataMember(Name="organisationId")]
        public Guid OrganisationId { get; set; }

        [DataMember(Name="assetGroups")]
        public AssetGroups AssetGroups { get; set; }

        [DataMember(Name="description")]
        public string Description { get; set; }

        [DataMember(Name="status")]
        public string Status { get; set; }

        [DataMember(Name="ownerId")]
        public Guid OwnerId { get; set; }

        [DataMember(Name="capabilityParameters")]
        public List<AssetCapabilityParameter> CapabilityParameters { get; set; }

        [DataMember(Name="operations")]
        public List<AssetOperation> Operations { get; set; }

        [DataMember(Name="isCompoundAsset")]
        public bool IsCompoundAsset { get; set; }

        [DataMember(Name="location")]
        public AssetLocation Location { get; set; }

        [DataMember(Name="changedBy")]
        public Guid ChangedBy { get; set; }

        /// <summary>
        /// Has no DataMember attribute, so the data contract leaves this callback out of
        /// serialization.
        /// </summary>
        public Action OnLocationChanged { get; set; }

        /// <summary>
        /// Returns 0 when Location is null, which cannot be told apart from a real latitude of 0;
        /// call HasLocation first when that matters. GetLongitude below follows the same rule.
        /// </summary>
        public float GetLatitude()
        {
            if (Location == null)
            {
                return 0f;
            }
            return Location.Latitude;
        }
        public float GetLongitude()
        {
            if (Location == null)
            {
                return 0f;
            }
            return Location.Longitude;
        }

        /// <summary>
        /// True only when a Location exists and both its latitude and longitude are finite; a
        /// missing Location or an infinite coordinate counts as no position.
        /// </summary>
        public bool HasLocation()
        {
            return Location != null && !float.IsInfinity(Location.Latitude) && !float.IsInfinity(Location.Longitude);
        }

        /// <summary>
        /// A null Operations list gives false rather than throwing; membership is decided by Id
        /// alone.
        /// </summary>
        public bool IsInOperation(Guid operationId)
        {
            return Operations?.Any(mission => mission.Id.Equals(operationId)) ?? false;
        }
    }
}
