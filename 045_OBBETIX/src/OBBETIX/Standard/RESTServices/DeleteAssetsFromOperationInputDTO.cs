/*
 * Carries the asset ids to remove from an operation and who removed them.
 */
using System.Runtime.Serialization;

namespace OBBETIX.Standard.RESTServices
{
  [DataContract]
  public class DeleteAssetsFromOperationInputDTO
  {
    [DataMember(Name = "assetIds")]
    public string[] AssetIds { get; set; }

    [DataMember(Name = "deletedBy")]
    public string DeletedBy { get; set; }
  }
}
