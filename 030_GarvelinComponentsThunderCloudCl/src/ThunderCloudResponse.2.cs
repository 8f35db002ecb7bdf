using System.Collections.Generic;
using System.Xml.Serialization;

namespace Garvelin.Components.ThunderCloud.Client
{
    /// <summary>
    /// A response from the Thunder Cloud web ap
    /// This class maps to the document produced by the 'ClientSyncHandler' ashx page on the Thunder Cloud web server
    /// It represents the Thunder Cloud response
    /// </summary>
    [XmlRoot("root")]
    public class ThunderCloudResponse
    {
        /// <summary>
        /// Only these three lists are created here; Groups and SharedClasses stay null when the
        /// reply has no matching element, so check them before use.
        /// </summary>
        public ThunderCloudResponse()
        {
            // XmlSerializer adds items to an existing list rather than replacing it, so an empty
            // list here means an absent element reads as empty, not null.
            GroupInvites = new List<GroupInvite>();
            Breadcrumbs = new List<Breadcrumb>();
            TrackerBreadcrumbs = new List<Breadcrumb>();
        }

        /// <summary>
        /// Gets / sets error message (only set when an error has occurred)
        /// </summary>
        [XmlElement("error")]
        public string Error { get; set; }

        /// <summary>
        /// Gets / sets error code (only set when an error has occurred)
        /// </summary>
        [XmlElement("errorcode")]
        public int ErrorCode { get; set; }

        /// <summary>
        /// Gets / sets the status message (only set when an error has occurred, or to acknowledge a heartbeat)
        /// </summary>
        [XmlElement("status")]
        public string Status { get; set; }

        /// <summary>
        /// Gets / sets the apk upgrade object
        /// </summary>
        [XmlElement("upgrade")]
        public FastplanUpgrade Upgrade { get; set; }

        /// <summary>
        /// Gets / sets the breadcrumb collection
        /// </summary>
        [XmlArray("breadcrumbs")]
        [XmlArrayItem("trail")]
        public List<Breadcrumb> Breadcrumbs { get; set; }

        /// <summary>
        /// Gets / sets the tracker breadcrumb collection
        /// </summary>
        [XmlArray("trackerbreadcrumbs")]
        [XmlArrayItem("trail")]
        public List<Breadcrumb> TrackerBreadcrumbs { get; set; }

        /// <summary>
        /// Gets / sets the user group collection
        /// </summary>
        [XmlArray("groups")]
        [XmlArrayItem("group")]
        public List<Group> Groups { get; set; }

        /// <summary>
        /// Gets / sets orbat
        /// </summary>
        [XmlElement("orbat")]
        public Orbat Orbat { get; set; }

        /// <summary>
        /// Gets / sets the latest group situational data 
        /// </summary>
        [XmlElement("situation")]
        public SituationalAwareness Situation { get; set; }

        /// <summary>
        /// Gets / sets the supergroup
        /// </summary>
        [XmlElement("supergroup")]
        public Supergroup Supergroup { get; set; }

        /// <summary>
        /// Gets / sets whether the requesting user is a superuser
        /// </summary>
        [XmlAttribute("superuser")]
        public bool Superuser { get; set; }

        /// <summary>
        /// Gets / sets the specific group id that the response refers to
        /// </summary>
        [XmlAttribute("groupid")]
        public int GroupId { get; set; }

        /// <summary>
        /// Gets / sets the specific group name that the response refers to
        /// </summary>
        [XmlAttribute("groupname")]
        public string GroupName { get; set; }

        /// <summary>
        /// Gets / sets the group's points of interest
        /// </summary>
        [XmlElement("PointsOfInterestStore")]
        public PointOfInterestStore PoiStore { get; set; }

        /// <summary>
        /// Gets / sets the group invites
        /// </summary>
        [XmlArray("invites")]
        [XmlArrayItem("invite")]
        public List<GroupInvite> GroupInvites { get; set; }

        /// <summary>
        /// Gets / sets the group invite info for a requested invite id
        /// </summary>
        [XmlElement("inviteinfo")]
        public GroupInviteInfo InviteInfo { get; set; }

        /// <summary>
        /// Gets / sets the shared classes
        /// </summary>
        [XmlArray("sharedClasses")]
        [XmlArrayItem("sharedClass")]
        public List<SharedClass> SharedClasses { get; set; }
    }
}
