
namespace Garvelin.ThunderCloud.DataAccess
{
    /// <summary>
    /// A subscription on offer; a Period of 99999 days or more never ends.
    /// </summary>
    public class Subscription
    {
        public int Id { get; set; }
        public bool Active { get; set; }
        public int Period { get; set; }
        public int SubscriptionTypeId { get; set; }

        public virtual SubscriptionType SubscriptionType { get; set; }
    }
}
