/*
 * Loads the current user through UserMapper once and caches it on Session.Instance; a null result
 * is not cached, so the next call queries again.
 */
using PRITEDEX.Freedom.DataAccess.Mappers;
using PRITEDEX.Freedom.Domain;

namespace PRITEDEX.Freedom.Service
{
    public class UserService
    {
        public static User GetUser()
        {
            User user = Session.Instance.User;
            if (user == null)
            {
                user = UserMapper.GetUser();
                Session.Instance.User = user;
            }
            return user;
        }
    }
}
