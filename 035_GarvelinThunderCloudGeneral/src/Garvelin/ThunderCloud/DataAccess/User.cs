/*
 * Maps one user account row. The constructor starts UserSubscriptions as an empty set, so a newly
 * built User has a non-null collection to add to.
 */
using System.Collections.Generic;

namespace Garvelin.ThunderCloud.DataAccess
{
    /// <summary>
    /// A user account.
    /// </summary>
    public class User
    {
        public User()
        {
            UserSubscriptions = new HashSet<UserSubscription>();
        }

        public int Id { get; set; }
        public string UserName { get; set; }
        public string EmailAddress { get; set; }
        public string Country { get; set; }
        public int Device { get; set; }

        public virtual ICollection<UserSubscription> UserSubscriptions { get; set; }
    }
}
