using System.Xml.Serialization;

namespace PRITEDEX.Freedom.DataAccess.Feed
{
    /// <summary>
    /// The log-in of the feed service: the user's details, compressed and encrypted.
    /// </summary>
    [XmlType(Namespace = "http://schemas.datacontract.org/2004/07/ALL.FreedomWeb2")]
    public class LoginRequest
    {
        [XmlElement(IsNullable = true)]
        public string Compressed { get; set; }
    }
}
