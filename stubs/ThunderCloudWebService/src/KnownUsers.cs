// Stand-in for the ThunderCloud web service, which is not in the commit (stubs/ThunderCloudWebService):
// the user accounts it knows, kept in the live-comms server's database.
using System;
using System.Collections.Generic;
using System.Linq;
using Garvelin.ThunderCloud.DataAccess;
using Garvelin.ThunderCloud.General;
using Garvelin.ThunderCloud.General.Classes;

namespace ThunderCloudWebService
{
    /// <summary>
    /// The users named in the setting Users: each has a row in Users of Garvelin2.db, added on start
    /// where it is missing, so that the users the web side signs in are the users live comms accepts.
    /// They share the mission named in the setting Mission: its set with its location, drawing and
    /// annotation groups in a supergroup of its own, made on start where it is missing, with each of
    /// them a member (035's SupergroupHelper), so live comms relays each one's packets to the others.
    /// </summary>
    public static class KnownUsers
    {
        public static IEnumerable<string> Names()
        {
            return (ConfigHelper.GetAppSetting("Users") ?? string.Empty).Split(',').Select(n => n.Trim()).Where(n => n.Length > 0);
        }

        public static void EnsureUsers()
        {
            using (var ae = new Garvelin2Entities())
            {
                foreach (var name in Names())
                {
                    if (UserHelper.GetUserFromLogin(ae, name) == null)
                    {
                        ae.Users.Add(new User { UserName = name, EmailAddress = name + "@example.org" });
                        Console.WriteLine("User {0} added", name);
                    }
                }
                ae.SaveChanges();
                EnsureMission(ae, ConfigHelper.GetAppSetting("Mission"));
            }
        }

        private static void EnsureMission(Garvelin2Entities ae, string missionName)
        {
            if (string.IsNullOrEmpty(missionName))
            {
                return;
            }
            var mission = MissionHelper.GetAllByName(ae, missionName).FirstOrDefault();
            if (mission == null)
            {
                var supergroup = ae.Supergroups.Add(new Supergroup());
                ae.SaveChanges();
                SupergroupHelper.GetDefaultClass(ae, supergroup.Id);
                mission = SupergroupHelper.AddSupergroupSet(ae, supergroup.Id, missionName, null, Console.WriteLine);
                Console.WriteLine("Mission {0} added", missionName);
            }
            var defaultClass = SupergroupHelper.GetDefaultClass(ae, mission.SupergroupId);
            foreach (var user in Names().Select(name => UserHelper.GetUserFromLogin(ae, name)).ToList())
            {
                if (!ae.SupergroupUsers.Any(su => su.UserId == user.Id && su.SupergroupId == mission.SupergroupId))
                {
                    ae.SupergroupUsers.Add(new SupergroupUser { UserId = user.Id, SupergroupId = mission.SupergroupId, ClassId = defaultClass.Id });
                }
                SupergroupHelper.AddUserToSet(ae, mission.Id, user.Id);
            }
        }

        /// <summary>
        /// The user with this name or email address, or null.
        /// </summary>
        public static User Find(string userOrEmail)
        {
            using (var ae = new Garvelin2Entities())
            {
                return string.IsNullOrEmpty(userOrEmail) ? null : UserHelper.GetUserFromLogin(ae, userOrEmail);
            }
        }
    }
}
