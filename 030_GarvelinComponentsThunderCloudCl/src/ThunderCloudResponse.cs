/*
 * XML model of a server reply under a "root" element: error, error code and status as child
 * elements, superuser, groupid and groupname as attributes on the root, and optional payloads such
 * as groups, breadcrumbs, invites and shared classes.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Garvelin.Components.Common;

namespace Garvelin.Components.ThunderCloud.Client
{
    [XmlRoot("root")]
    public class ThunderCloudResponse
    {
        #region Properties

        /// <summary>
        /// ToThunderCloudResponse fills only this and ErrorCode.
        /// </summary>
        [XmlElement("error")]
        public string Error { get; set; }

        [XmlElement("errorcode")]
        public int ErrorCode { get; set; }

        [XmlElement("status")]
        public string Status { get; set; }

        [XmlElement("upgrade")]
        public FastplanUpgrade Upgrade { get; set; }

        /// <summary>
        /// Breadcrumbs and TrackerBreadcrumbs both use "trail" items and differ only in their
        /// wrapping element name.
        /// </summary>
        [XmlArray("breadcrumbs")]
        [XmlArrayItem("trail")]
        public List<Breadcrumb> Breadcrumbs { get; set; }

        [XmlArray("trackerbreadcrumbs")]
        [XmlArrayItem("trail")]
        public List<Breadcrumb> TrackerBreadcrumbs { get; set; }

        [XmlArray("groups")]
        [XmlArrayItem("group")]
        public List<Group> Groups { get; set; }

        [XmlElement("orbat")]
        public Orbat Orbat { get; set; }

        [XmlElement("situation")]
        public SituationalAwareness Situation { get; set; }

        [XmlElement("supergroup")]
        public Supergroup Supergroup { get; set; }

        [XmlAttribute("superuser")]
        public bool Superuser { get; set; }

        [XmlAttribute("groupid")]
        public int GroupId { get; set; }

        [XmlAttribute("groupname")]
        public string GroupName { get; set; }

        [XmlElement("PointsOfInterestStore")]
        public PointOfInterestStore PoiStore { get; set; }

        [XmlArray("invites")]
        [XmlArrayItem("invite")]
        public List<GroupInvite> GroupInvites { get; set; }

        [XmlElement("inviteinfo")]
        public GroupInviteInfo InviteInfo { get; set; }

        [XmlArray("sharedClasses")]
        [XmlArrayItem("sharedClass")]
        public List<SharedClass> SharedClasses { get; set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Only the invite list and both breadcrumb lists start empty; Groups and SharedClasses
        /// stay null unless set or read from XML.
        /// </summary>
        public ThunderCloudResponse()
        {
            GroupInvites = new List<GroupInvite>();
            Breadcrumbs = new List<Breadcrumb>();
            TrackerBreadcrumbs = new List<Breadcrumb>();
        }

        #endregion
    }
}
