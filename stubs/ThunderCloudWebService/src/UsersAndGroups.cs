// Stand-in for the ThunderCloud web service, which is not in the commit (stubs/ThunderCloudWebService):
// the details of users, trackers and groups.
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Garvelin.ThunderCloud.DataAccess;
using Client = Garvelin.Components.ThunderCloud.Client;

namespace ThunderCloudWebService
{
    /// <summary>
    /// Users, groups and their members from Garvelin2.db, as the peer tracker asks for them (user
    /// details, tracker details, the signed-in user's groups and the members of the groups asked for),
    /// and the names of a group invite's users and mission for the whiteboard.
    /// </summary>
    public sealed class UsersAndGroups
    {
        /// <summary>
        /// The names of the group types (Groups.TypeId) the client reads; it looks for "Location".
        /// </summary>
        private static readonly Dictionary<int, string> GroupTypes = new Dictionary<int, string> { { 2, "Location" }, { 3, "Drawing" }, { 4, "Annotation" } };

        public UsersAndGroups(WebServer server)
        {
            ApiRequest.Map(server, "/UserDetails.ashx", UserDetails);
            ApiRequest.Map(server, "/TrackerDetails.ashx", TrackerDetails);
            ApiRequest.Map(server, "/GetGroup.ashx", r => ReplyGroups(r, g => string.IsNullOrEmpty(r.Form["grouptype"]) || g.TypeId.ToString() == r.Form["grouptype"]));
            ApiRequest.Map(server, "/GetGroupUsers.ashx", r => ReplyGroups(r, g => r.Form["grouplist"].Split(',').Contains(g.Id.ToString())));
            ApiRequest.Map(server, "/GroupInviteHandler.ashx", GroupInvite);
        }

        private static void UserDetails(ApiRequest r)
        {
            var users = r.Form["userlist"].Split(',').Select(id =>
            {
                var user = int.TryParse(id, out var userId) ? r.Db.Users.Find(userId) : null;
                return user == null
                    ? new XElement("user", new XAttribute("id", id), new XAttribute("error", "User not found"))
                    : new XElement("user", new XAttribute("id", user.Id), new XAttribute("name", user.UserName));
            });
            r.Reply(new XElement("root", new XElement("users", users)));
        }

        /// <summary>
        /// Garvelin2.db keeps no trackers: each one asked for is answered unknown.
        /// </summary>
        private static void TrackerDetails(ApiRequest r)
        {
            var trackers = r.Form["trackerlist"].Split(',').Select(imei => new Client.TrackerInfo { Imei = imei, Error = "Tracker not found" }).ToList();
            r.Reply(ApiRequest.Element(new Client.TrackerInfoList { Trackers = trackers }, "root"));
        }

        /// <summary>
        /// The signed-in user's groups that pass the filter, with their members.
        /// </summary>
        private static void ReplyGroups(ApiRequest r, System.Func<Group, bool> filter)
        {
            var groups = r.Db.GroupUsers.Where(gu => gu.UserId == r.User.Id).Select(gu => gu.Group).ToList().Where(filter).Select(g => new Client.Group
            {
                Id = g.Id,
                Type = GroupTypes[g.TypeId],
                GroupMembers = r.Db.GroupUsers.Where(gu => gu.GroupId == g.Id).Join(r.Db.Users, gu => gu.UserId, u => u.Id, (gu, u) => u).ToList()
                    .Select(Member).ToList(),
            });
            r.ReplyZipped(new XElement("root", new XElement("groups", groups.Select(g => ApiRequest.Element(g, "group")))));
        }

        /// <summary>
        /// Command 3, the invite's recipient, sender and mission; the database keeps no invites, so the
        /// other commands are answered with an error.
        /// </summary>
        private static void GroupInvite(ApiRequest r)
        {
            var recipient = int.TryParse(r.Form["recipientid"], out var recipientId) ? r.Db.Users.Find(recipientId) : null;
            var sender = int.TryParse(r.Form["senderid"], out var senderId) ? r.Db.Users.Find(senderId) : null;
            var set = int.TryParse(r.Form["setid"], out var setId) ? r.Db.SupergroupSets.Find(setId) : null;
            if (r.Form["command"] != "3" || recipient == null || sender == null || set == null)
            {
                r.ReplyError(r.Form["command"] == "3" ? "Invite not found" : "Unknown command");
                return;
            }
            r.ReplyZipped(new XElement("root", new XElement("inviteinfo",
                ApiRequest.Element(Member(recipient), "recipient"),
                ApiRequest.Element(Member(sender), "sender"),
                ApiRequest.Element(new Client.GroupSet { Name = set.Name }, "set"))));
        }

        private static Client.GroupMember Member(User user)
        {
            return new Client.GroupMember { Id = user.Id, Name = user.UserName };
        }
    }
}
