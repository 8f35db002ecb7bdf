/*
 * One name/value change, sent under the JSON keys parameterName and parameterValue rather than the
 * property names.
 */
using System.Runtime.Serialization;

namespace OBBETIX.Standard.RESTServices
{
  [DataContract]
  public class UpdatePropertyInputDTO
  {
    [DataMember(Name = "parameterName")]
    public string Name { get; set; }

    [DataMember(Name = "parameterValue")]
    public string Value { get; set; }

  }
}
