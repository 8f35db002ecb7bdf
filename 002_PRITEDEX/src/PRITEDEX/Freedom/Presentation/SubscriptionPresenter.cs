using System.Collections.Generic;
using PRITEDEX.Freedom.Domain;
using PRITEDEX.Freedom.Service;

namespace PRITEDEX.Freedom.Presentation
{
    /// <summary>
    /// The user's subscriptions for the subscriptions screen.
    /// </summary>
    public class SubscriptionPresenter
    {
        private readonly SubscriptionService _subscriptionService = new SubscriptionService();

        public IList<ISubscription> List()
        {
            return _subscriptionService.List();
        }
    }
}
