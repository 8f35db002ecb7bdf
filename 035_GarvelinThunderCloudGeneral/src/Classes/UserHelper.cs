/*
 * Finds the User row for a login string. Input that contains something shaped like an email
 * address is looked up by EmailAddress and then by UserName if that finds nothing; any other input
 * is looked up by UserName only.
 */
using Garvelin.ThunderCloud.DataAccess;
using System.Linq;
using System.Text.RegularExpressions;

namespace Garvelin.ThunderCloud.General.Classes
{
    public static class UserHelper
    {
        public static DataAccess.User GetUserFromLogin(Garvelin2Entities ae, string userOrEmail)
        {
            User user;
            if (!IsEmailAddress(userOrEmail))
            {
                // FirstOrDefault yields null when no row matches, which the caller receives
                // unchanged.
                user = ae.Users.Where(u => u.UserName == userOrEmail).FirstOrDefault();
            }
            else
            {
                user = ae.Users.Where(u => u.EmailAddress == userOrEmail).FirstOrDefault();
                if(user == null)
                {
                    // Try like real user name
                    user = ae.Users.Where(u => u.UserName == userOrEmail).FirstOrDefault();
                }
            }
            return user;
        }

        public static bool IsEmailAddress(string userOrEmail)
        {
            if(Regex.IsMatch(userOrEmail, @"\w+([-+.']\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*", RegexOptions.IgnoreCase))
            {
                return true;
            }
            return false;
        }
    }
}
