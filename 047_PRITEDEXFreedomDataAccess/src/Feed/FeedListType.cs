using System.Xml.Serialization;

namespace PRITEDEX.Freedom.DataAccess.Feed
{
    /// <summary>
    /// The feeds open to the logged-in user, as the feed service returns them.
    /// </summary>
    [XmlType(Namespace = "http://schemas.datacontract.org/2004/07/ALL.FreedomWeb2")]
    public class FeedListType
    {
    }
}
