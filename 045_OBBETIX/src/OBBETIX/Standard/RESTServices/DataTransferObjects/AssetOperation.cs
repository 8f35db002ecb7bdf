/*
 * Identifies an operation an asset takes part in; Asset.IsInOperation matches on Id.
 */
using System;
using System.Runtime.Serialization;

namespace OBBETIX.Standard.RESTServices.DataTransferObjects
{
    public class AssetOperation
    {
        [DataMember(Name="id")]
        public Guid Id { get; set; }
    }
}
