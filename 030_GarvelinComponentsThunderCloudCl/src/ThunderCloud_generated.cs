using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Talnotix.Core;

#pragma warning disable 0169

#region Garvelin.Components.ThunderCloud.Client.Breadcrumb
namespace Garvelin.Components.ThunderCloud.Client {
    public class Breadcrumb {

		#region child XmlElements

        /// <summary>
        /// Items are read from a points wrapper element, each item as a point child. When the
        /// wrapper is absent, XmlSerializer leaves Points null.
        /// </summary>
        [XmlArray("points")]
        [XmlArrayItem("point")]
		public List<BreadcrumbPoint> Points { get; set; }

        #endregion

		#region child XmlAttributes

        [XmlAttribute("userid")]
		public Int32 UserId{ get; set; }

        [XmlAttribute("username")]
		public String UserName{ get; set; }

        #endregion
    }
}
#endregion


#region Garvelin.Components.ThunderCloud.Client.BreadcrumbPoint
namespace Garvelin.Components.ThunderCloud.Client {
    public class BreadcrumbPoint {

		#region child XmlElements

        #endregion

		#region child XmlAttributes

        /// <summary>
        /// Coordinates and heading are parsed as single-precision floats in invariant format, so
        /// attribute text such as 51.5 must use a dot as the decimal separator.
        /// </summary>
        [XmlAttribute("lat")]
		public Single Lat{ get; set; }

        [XmlAttribute("lon")]
		public Single Lon{ get; set; }

        [XmlAttribute("alt")]
		public Single Alt{ get; set; }

        [XmlAttribute("head")]
		public Single Head{ get; set; }

        /// <summary>
        /// The XML boolean forms true, false, 1 and 0 are accepted.
        /// </summary>
        [XmlAttribute("isstart")]
		public Boolean IsStart{ get; set; }

        #endregion
    }
}
#endregion


#region Garvelin.Components.ThunderCloud.Client.CreateUserResponse
namespace Garvelin.Components.ThunderCloud.Client {
	/// <summary>
	/// The root element is named root rather than after the class. Any error text is read from the
	/// error child element, and the user id from the userid attribute.
	/// </summary>
	[XmlRoot ("root")]
    public class CreateUserResponse {

		#region child XmlElements

        [XmlElement("error")]
		public String Error{ get; set; }

        #endregion

		#region child XmlAttributes

        [XmlAttribute("userid")]
		public Int32 UserId{ get; set; }

		#endregion

		#region FromXml

		/// <summary>
		/// Deserialisation is delegated entirely to the supplied service; what the false flag
		/// controls is up to that service.
		/// </summary>
		public static CreateUserResponse FromXml(IXmlSerialisationService service, String xml)
		{
			return service.DeserialiseFromString<CreateUserResponse>(xml, false);
		}

		#endregion
		#region ToString
		/// <summary>
		/// Example: UserId 42 with Error null formats as "[CreateUserResponse: UserId=42, Error=]".
		/// </summary>
		public override string ToString()
		{
			return string.Format("[CreateUserResponse: UserId={0}, Error={1}]", UserId, Error);
			}
			
		#endregion

    }
}
#endregion


#region Garvelin.Components.ThunderCloud.Client.FastplanUpgrade
namespace Garvelin.Components.ThunderCloud.Client {
    public class FastplanUpgrade {

		#region child XmlElements

        #endregion

		#region child XmlAttributes

        [XmlAttribute("required")]
		public Boolean Required{ get; set; }

        [XmlAttribute("version")]
		public String Version{ get; set; }

        #endregion
    }
}
#endregion


#region Garvelin.Components.ThunderCloud.Client.GroupInvite
namespace Garvelin.Components.ThunderCloud.Client {
	/// <summary>
	/// Matches a standalone invite element. The set attribute fills SetId, and timestamp must be in
	/// the xs:dateTime form that XmlSerializer expects for DateTime.
	/// </summary>
	[XmlRoot ("invite")]
    public class GroupInvite {

		#region child XmlElements

        #endregion

		#region child XmlAttributes

        [XmlAttribute("id")]
		public Int32 Id{ get; set; }

        [XmlAttribute("senderid")]
		public Int32 SenderId{ get; set; }

        [XmlAttribute("sender")]
		public String Sender{ get; set; }

        [XmlAttribute("set")]
		public Int32 SetId{ get; set; }

        [XmlAttribute("setname")]
		public String SetName{ get; set; }

        [XmlAttribute("timestamp")]
		public DateTime Timestamp{ get; set; }

        #endregion
    }
}
#endregion


#region Garvelin.Components.ThunderCloud.Client.GroupInviteInfo
namespace Garvelin.Components.ThunderCloud.Client {
    public class GroupInviteInfo {

		#region child XmlElements

        /// <summary>
        /// Recipient, sender and set come from child elements rather than attributes; a missing
        /// element leaves its property null.
        /// </summary>
        [XmlElement("recipient")]
		public GroupMember Recipient{ get; set; }

        [XmlElement("sender")]
		public GroupMember Sender{ get; set; }

        [XmlElement("set")]
		public GroupSet Set{ get; set; }

        #endregion

		#region child XmlAttributes

        [XmlAttribute("id")]
		public Int32 Id{ get; set; }

        #endregion
    }
}
#endregion


#region Garvelin.Components.ThunderCloud.Client.GroupMembership
namespace Garvelin.Components.ThunderCloud.Client {
	/// <summary>
	/// Shares the root element name with CreateUserResponse, so the caller, not the XML, decides
	/// which class the text is read into.
	/// </summary>
	[XmlRoot ("root")]
    public class GroupMembership {

		#region child XmlElements

        [XmlElement("error")]
		public String Error{ get; set; }

        [XmlElement("status")]
		public String Status{ get; set; }

        [XmlArray("groups")]
        [XmlArrayItem("group")]
		public List<Group> Groups { get; set; }

        #endregion
    }
}
#endregion


#region Garvelin.Components.ThunderCloud.Client.Orbat
namespace Garvelin.Components.ThunderCloud.Client {
    public class Orbat {

		#region child XmlElements

        [XmlArray("groups")]
        [XmlArrayItem("group")]
		public List<OrbatGroup> Groups { get; set; }

        [XmlArray("players")]
        [XmlArrayItem("player")]
		public List<OrbatPlayer> Players { get; set; }

        #endregion
    }
}
#endregion


#region Garvelin.Components.ThunderCloud.Client.OrbatGroup
namespace Garvelin.Components.ThunderCloud.Client {
    public class OrbatGroup {

		#region child XmlElements

        #endregion

		#region child XmlAttributes

        /// <summary>
        /// Ids and parent ids are UInt16, so attribute values outside 0 to 65535 make
        /// deserialisation fail. forcetype is a Byte, limited to 0 to 255.
        /// </summary>
        [XmlAttribute("id")]
		public UInt16 Id{ get; set; }

        [XmlAttribute("groupname")]
		public String GroupName{ get; set; }

        [XmlAttribute("forcetype")]
		public Byte ForceType{ get; set; }

        [XmlAttribute("colour")]
		public Int32 Colour{ get; set; }

        [XmlAttribute("parentid")]
		public UInt16 ParentId{ get; set; }

        #endregion
    }
}
#endregion


#region Garvelin.Components.ThunderCloud.Client.OrbatPlayer
namespace Garvelin.Components.ThunderCloud.Client {
    public class OrbatPlayer {

		#region child XmlElements

        #endregion

		#region child XmlAttributes

        [XmlAttribute("id")]
		public UInt16 Id{ get; set; }

        [XmlAttribute("forcename")]
		public String ForceName{ get; set; }

        [XmlAttribute("forcetype")]
		public Byte ForceType{ get; set; }

        [XmlAttribute("colour")]
		public Int32 Colour{ get; set; }

        [XmlAttribute("parentid")]
		public UInt16 ParentId{ get; set; }

        /// <summary>
        /// The platformname attribute is parsed as a UInt16 number, not as text.
        /// </summary>
        [XmlAttribute("platformname")]
		public UInt16 PlatformName{ get; set; }

        [XmlAttribute("platformtype")]
		public Byte PlatformType{ get; set; }

        [XmlAttribute("callsign")]
		public String Callsign{ get; set; }

        [XmlAttribute("instrumentation")]
		public Byte Instrumentation{ get; set; }

        #endregion
    }
}
#endregion


#region Garvelin.Components.ThunderCloud.Client.PeerUserInfo
namespace Garvelin.Components.ThunderCloud.Client {
	/// <summary>
	/// The root element is user. The name attribute fills Username and firstnames fills FirstName.
	/// </summary>
	[XmlRoot ("user")]
    public class PeerUserInfo {

		#region child XmlElements

        #endregion

		#region child XmlAttributes

        [XmlAttribute("error")]
		public String Error{ get; set; }

        [XmlAttribute("id")]
		public Int32 Id{ get; set; }

        [XmlAttribute("name")]
		public String Username{ get; set; }

        [XmlAttribute("alias")]
		public String Alias{ get; set; }

        [XmlAttribute("firstnames")]
		public String FirstName{ get; set; }

        [XmlAttribute("familyname")]
		public String FamilyName{ get; set; }

        [XmlAttribute("icon")]
		public String Icon{ get; set; }

        [XmlAttribute("userpiactive")]
		public Boolean UserPiActive{ get; set; }

        #endregion
    }
}
#endregion


#region Garvelin.Components.ThunderCloud.Client.PointOfInterestStore
namespace Garvelin.Components.ThunderCloud.Client {
    public class PointOfInterestStore {

		#region child XmlElements

        /// <summary>
        /// The wrapper and item element names are capitalised; XML names are case-sensitive, so
        /// they must match exactly.
        /// </summary>
        [XmlArray("PointsOfInterest")]
        [XmlArrayItem("PointOfInterest")]
		public List<PointOfInterestItem> PointsOfInterest { get; set; }

        #endregion
    }
}
#endregion


#region Garvelin.Components.ThunderCloud.Client.RemoteConfigDTO
namespace Garvelin.Components.ThunderCloud.Client {
    public class RemoteConfigDTO {

		#region child XmlElements

        /// <summary>
        /// A child element, not an attribute, supplies the token URL.
        /// </summary>
        [XmlElement("authTokenUrl")]
		public String AuthTokenUrl{ get; set; }

        #endregion

		#region child XmlAttributes

        #endregion
    }
}
#endregion


#region Garvelin.Components.ThunderCloud.Client.SharedClass
namespace Garvelin.Components.ThunderCloud.Client {
    public class SharedClass {

		#region child XmlElements

        [XmlArray("users")]
        [XmlArrayItem("user")]
		public List<SharedUser> SharedUsers { get; set; }

        #endregion

		#region child XmlAttributes

        /// <summary>
        /// Id is parsed as a Guid. Every attribute name in this class starts with a capital letter,
        /// unlike the attribute names in the other classes.
        /// </summary>
        [XmlAttribute("Id")]
		public Guid Id{ get; set; }

        [XmlAttribute("FromSupergroupId")]
		public Int32 FromSupergroupId{ get; set; }

        [XmlAttribute("FromSupergroupName")]
		public String FromSupergroupName{ get; set; }

        [XmlAttribute("FromSupergroupClassId")]
		public Int32 FromSupergroupClassId{ get; set; }

        [XmlAttribute("FromSupergroupClassName")]
		public String FromSupergroupClassName{ get; set; }

        [XmlAttribute("ToSupergroupId")]
		public Int32 ToSupergroupId{ get; set; }

        [XmlAttribute("ToSupergroupName")]
		public String ToSupergroupName{ get; set; }

        [XmlAttribute("Description")]
		public String Description{ get; set; }

        #endregion
    }
}
#endregion
