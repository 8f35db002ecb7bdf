using System.Collections.Generic;
using System.Xml.Serialization;

namespace Garvelin.Components.ThunderCloud.Client
{
    /// <summary>
    /// Reply of the user details handler: one user element per requested id.
    /// </summary>
    [XmlRoot("root")]
    public class PeerUserInfoList
    {
        [XmlArray("users")]
        [XmlArrayItem("user")]
        public List<PeerUserInfo> Users { get; set; }
    }
}
