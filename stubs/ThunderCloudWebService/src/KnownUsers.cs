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
