/*
 * Carries a change request for one asset: its Guid id, who changed it, and a list of parameter
 * name/value pairs.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using System;

namespace OBBETIX.Standard.RESTServices
{
  [DataContract]
  public class UpdateAssetInputDTO
  {
    [DataMember(Name = "assetId")]
    public Guid AssetId { get; set; }

    [DataMember(Name = "changedBy")]
    public string ChangedBy { get; set; }

    [DataMember(Name = "changeArray")]
    public List<UpdatePropertyInputDTO> ChangeArray { get; set; }
  }
}
