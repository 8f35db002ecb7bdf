/*
 * Holds a list of items, each pairing a feed with a created time and an expiry time.
 */
using System;
using System.Collections.Generic;

namespace Garvelin.Components.ThunderCloud.Client
{
    public class DemoData
    {
        public DemoData()
        {
            // Starts with an empty list so Items is not null after construction.
            Items = new List<DemoDataItem>();
        }

        public List<DemoDataItem> Items { get; set; }
    }

    public class DemoDataItem
    {
        public DateTime Expiry { get; set; }

        public DateTime Created { get; set; }

        public SubscriptionInfo.Feed Feed { get; set; }
    }
}
