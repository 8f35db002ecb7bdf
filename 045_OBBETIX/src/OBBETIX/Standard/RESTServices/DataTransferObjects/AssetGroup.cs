/*
 * Data contract for a group an asset belongs to, identified by Id and carrying a name and
 * description.
 */
using System;
using System.Runtime.Serialization;

namespace OBBETIX.Standard.RESTServices.DataTransferObjects
{
    [DataContract]
    public class AssetGroup
    {
        [DataMember(Name="id")]
        public Guid Id { get; set; }

        [DataMember(Name="name")]
        public string Name { get; set; }

        [DataMember(Name="description")]
        public string Description { get; set; }
    }
}
