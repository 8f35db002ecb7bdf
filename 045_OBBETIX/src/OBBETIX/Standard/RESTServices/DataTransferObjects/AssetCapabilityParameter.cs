/*
 * Key-value setting attached to an asset; the video URL is found by a Key equal to
 * AssetCapabilityItem.VIDEO_CAP_PARAM_URL.
 */
using System;
using System.Runtime.Serialization;

namespace OBBETIX.Standard.RESTServices.DataTransferObjects
{
    [DataContract]
    public class AssetCapabilityParameter
    {
        [DataMember(Name="id")]
        public Guid Id { get; set; }

        [DataMember(Name="key")]
        public string Key  { get; set; }

        [DataMember(Name="value")]
        public string Value { get; set; }
    }
}
