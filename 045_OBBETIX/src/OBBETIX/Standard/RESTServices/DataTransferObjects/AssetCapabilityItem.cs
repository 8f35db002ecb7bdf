/*
 * Links a capability to an asset, optionally through ReferenceAssetId to another asset that
 * supplies it, and holds the strings used to match capability names, statuses and parameter keys.
 */
using System;
using System.Runtime.Serialization;

namespace OBBETIX.Standard.RESTServices.DataTransferObjects
{
    [DataContract]
    public class AssetCapabilityItem
    {
        [DataMember(Name="assetCapability")]
        public AssetCapability AssetCapability { get; set; }

        [DataMember(Name="assetId")]
        public Guid AssetId { get; set; }

        [DataMember(Name="referenceAssetId")]
        public Guid ReferenceAssetId { get; set; }

        /// <summary>
        /// These are static fields, not const or readonly, so reassigning one changes every
        /// comparison that reads it.
        /// </summary>
        public static string ASSET_CAP_VIDEO_KEY = "Video Stream";

        public static string ASSET_CAP_TRACKER_KEY = "Tracker";

        public static string ASSET_STATUS_ONLINE = "ONLINE";

        public static string ASSET_STATUS_OFFLINE = "OFFLINE";

        public static string VIDEO_CAP_PARAM_URL = "URL";
    }
}
