
namespace Garvelin.ThunderCloud.DataAccess
{
    /// <summary>
    /// The type of a subscription (7, 9 and 10 are the free ones).
    /// </summary>
    public class SubscriptionType
    {
        public int Id { get; set; }
    }
}
