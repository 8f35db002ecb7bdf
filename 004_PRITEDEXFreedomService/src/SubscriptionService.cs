/*
 * Lists all subscriptions by delegating to a SubscriptionMapper that each service instance creates
 * once and reuses.
 */
using System.Collections.Generic;
using PRITEDEX.Freedom.DataAccess;
using PRITEDEX.Freedom.DataAccess.Mappers;
using Garvelin.Components.Common;
using PRITEDEX.Freedom.Domain;

namespace PRITEDEX.Freedom.Service
{
    public class SubscriptionService
    {
        readonly SubscriptionMapper _mapper = new SubscriptionMapper();

        public IList<ISubscription> List()
        {
            return _mapper.List();
        }
    }
}
