/*
 * Describes an asset in serialized form: AssetInfoV2 maps each property to a camelCase member name
 * through DataContract attributes. It nests capability objects that are plain classes without
 * those attributes. Native capabilities hold a location object and a video object, while inherited
 * capabilities hold video entries as strings.
 */
using System;
using System.Runtime.Serialization;

namespace Garvelin.Components.Common
{
    [DataContract]
    public class AssetInfoV2
    {
        [DataMember(Name = "id")]
        public string Id { get; set; }        

        [DataMember(Name = "type")]
        public string TypeStr { get; set; }

        [DataMember(Name = "name")]
        public string Name { get; set; }

        [DataMember(Name = "displayName")]
        public string DisplayName { get; set; }

        [DataMember(Name = "description")]
        public string Description { get; set; }

        [DataMember(Name = "status")]
        public string Status { get; set; }

        [DataMember(Name = "organisationId")]
        public string OrganisationId { get; set; }

        [DataMember(Name = "organisationName")]
        public string OrganisationName { get; set; }

        [DataMember(Name = "ownerId")]
        public string OwnerId { get; set; }

        [DataMember(Name = "changedBy")]
        public string ChangedBy { get; set; }
        
        [DataMember(Name = "customerAssetId")]
        public string CustomerAssetId { get; set; }
        
        /// <summary>
        /// Elements are typed as Object, so their shape is left to whatever deserializes them.
        /// </summary>
        [DataMember(Name = "operations")]
        public Object[] Operations { get; set; }

        [DataMember(Name = "isCompoundAsset")] 
        public bool IsCompoundAsset { get; set; }

        [DataMember(Name = "nativeCapabilities")]
        public AssetNativeCapabilities NativeCapabilities
        { get; set; }

        [DataMember(Name = "referenceAssets")]
        public string[] ReferenceAssets
        { get; set; }

        [DataMember(Name = "inheritedCapabilities")]
        public AssetInheritedCapabilities InheritedCapabilities
        { get; set; }

        
        /// <summary>
        /// Null parts concatenate as empty text: Id a1, DisplayName null and Description d give "a1
        /// :  : d".
        /// </summary>
        public override string ToString()
        {
            return Id+" : "+DisplayName+" : "+Description;
        }
    }

    
    
    public class AssetNativeCapabilities
    {
        public AssetLocationCap Location { get; set; }
        public AssetVideoCap Video { get; set; }
    }

    public class AssetLocationCap
    {
    }

    public class AssetVideoCap
    {
        public string Url { get; set; }
    }

    public class AssetInheritedCapabilities
    {
        /// <summary>
        /// Unlike the native Video capability, this holds plain strings rather than an
        /// AssetVideoCap.
        /// </summary>
        public string[] Video { get; set; }
    }
}
