/*
 * Data contracts for the secrets reply, mapped from a JSON array of key/value objects.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Garvelin.Components.Secrets
{
    [DataContract]
    public class SecretsServiceResponseItem
    {
        [DataMember(Name = "key")]
        public string Key { get; set; }
        
        [DataMember(Name = "value")]
        public string Value { get; set; }
    }

    /// <summary>
    /// Derives from List so the top-level JSON array deserializes directly into it.
    /// </summary>
    [DataContract]
    public class SecretsServiceResponse : List<SecretsServiceResponseItem>
    {
    }
}
