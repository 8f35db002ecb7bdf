/*
 * Carries a request naming an operation, the asset ids to attach to it, and who made the change.
 */
using System.Runtime.Serialization;

namespace OBBETIX.Standard.RESTServices
{
  [DataContract]
  public class AddAssetsToOperationInputDTO
  {
    [DataMember(Name = "operationId")]
    public string OperationId { get; set; }

    [DataMember(Name = "assetIds")]
    public string[] AssetIds { get; set; }

    [DataMember(Name = "changedBy")]
    public string ChangedBy { get; set; }
  }
}
