using System;

namespace Garvelin.ThunderCloud.DataAccess
{
    /// <summary>
    /// A subscription held by a user, valid between two dates.
    /// </summary>
    public class UserSubscription
    {
        public int Id { get; set; }
        public int UserId { get; set; }
        public int SubscriptionId { get; set; }
        public DateTime ValidFrom { get; set; }
        public DateTime ValidTo { get; set; }
    }
}
