/*
 * Describes an asset as exchanged in JSON: identity, naming, status, owning organisation, linked
 * operations and reference assets, and the capabilities it has itself or inherits. Only
 * AssetInfoV2 carries DataContract and DataMember attributes, so only its properties are mapped to
 * explicit camelCase keys such as displayName and customerAssetId. The capability classes have no
 * such attributes, so no key names are mapped for Location, Video or Url. Operations stays an
 * untyped object array, which keeps its element shape open. IsCompoundAsset is a bool, so it reads
 * as false whenever the key is absent. AssetLocationCap has no members and only marks that a
 * location capability exists.
 */
namespace Renmeza.ClientServices.TransportJson
{
  [System.Runtime.Serialization.DataContract]
  public class AssetInfoV2
  {
    [System.Runtime.Serialization.DataMember(Name = "id")]
    public string Id { get; set; }

    [System.Runtime.Serialization.DataMember(Name = "type")]
    public string TypeStr { get; set; }

    [System.Runtime.Serialization.DataMember(Name = "name")]
    public string Name { get; set; }

    [System.Runtime.Serialization.DataMember(Name = "displayName")]
    public string DisplayName { get; set; }

    [System.Runtime.Serialization.DataMember(Name = "description")]
    public string Description { get; set; }

    [System.Runtime.Serialization.DataMember(Name = "status")]
    public string Status { get; set; }

    [System.Runtime.Serialization.DataMember(Name = "organisationId")]
    public string OrganisationId { get; set; }

    [System.Runtime.Serialization.DataMember(Name = "organisationName")]
    public string OrganisationName { get; set; }

    [System.Runtime.Serialization.DataMember(Name = "ownerId")]
    public string OwnerId { get; set; }

    [System.Runtime.Serialization.DataMember(Name = "changedBy")]
    public string ChangedBy { get; set; }

    [System.Runtime.Serialization.DataMember(Name = "customerAssetId")]
    public string CustomerAssetId { get; set; }

    [System.Runtime.Serialization.DataMember(Name = "operations")]
    public object[] Operations { get; set; }

    [System.Runtime.Serialization.DataMember(Name = "isCompoundAsset")]
    public bool IsCompoundAsset { get; set; }

    [System.Runtime.Serialization.DataMember(Name = "nativeCapabilities")]
    public AssetNativeCapabilities NativeCapabilities { get; set; }

    [System.Runtime.Serialization.DataMember(Name = "referenceAssets")]
    public string[] ReferenceAssets { get; set; }

    [System.Runtime.Serialization.DataMember(Name = "inheritedCapabilities")]
    public AssetInheritedCapabilities InheritedCapabilities { get; set; }

    /// <summary>
    /// Joins three fields with " : "; null parts become empty, so Id "a1", DisplayName "Pump" and
    /// no Description give "a1 : Pump : ".
    /// </summary>
    public override string ToString()
    {
      return Id + " : " + DisplayName + " : " + Description;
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
    public string[] Video { get; set; }
  }
}
