// Stand-in for the ThunderCloud web service, which is not in the commit (stubs/ThunderCloudWebService):
// its user validation.
using System.Linq;
using System.Xml.Linq;
using Garvelin.ThunderCloud.DataAccess;
using Garvelin.ThunderCloud.General;

namespace ThunderCloudWebService
{
    /// <summary>
    /// UserValidationHandler.ashx: the ids of the user of the bearer token as Garvelin2.db has them,
    /// zipped in the shape of the client's UserSubscriptions: the user, its organisation (the setting
    /// Organisation, as Garvelin2.db has no organisations), the drawing (whiteboard) group
    /// whose name the client shows as the operation's, the supergroup, and the mission (supergroup set)
    /// as the operation. It sells nothing, so it names no subscription.
    /// </summary>
    public sealed class UserValidation
    {
        public UserValidation(WebServer server)
        {
            ApiRequest.Map(server, "/UserValidationHandler.ashx", Handle);
        }

        private static void Handle(ApiRequest request)
        {
            var ae = request.Db;
            var user = request.User;
            var root = new XElement("root", new XAttribute("userid", user.Id), new XAttribute("organisationid", ConfigHelper.GetAppSetting("Organisation")));
            var group = request.SharingGroup();
            if (group != null)
            {
                root.Add(new XAttribute("groupid", group.Id), new XAttribute("groupuid", group.Uid), new XAttribute("groupname", group.Name));
            }
            var supergroupId = SupergroupHelper.GetSupergroupForUser(ae, user.Id);
            if (supergroupId > 0)
            {
                root.Add(new XAttribute("supergroupid", supergroupId));
            }
            var mission = ae.SupergroupSetUsers.Where(su => su.UserId == user.Id).Select(su => su.SupergroupSet).FirstOrDefault();
            if (mission != null)
            {
                root.Add(new XAttribute("operationid", mission.Id), new XAttribute("operationuid", mission.Uid));
            }
            root.Add(new XElement("subscriptions"));
            request.ReplyZipped(root);
        }
    }
}
