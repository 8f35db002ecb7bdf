/*
 * Holds the list of available demo entries, each tying a Feed to its creation and expiry times;
 * the constructor starts the list empty rather than null.
 */
using System;
using System.Collections.Generic;
using Garvelin.Components.ThunderCloud.Client.SubscriptionInfo;

namespace Garvelin.Components.ThunderCloud.Client
{
	// Metadata about demo days that are available.
	public class DemoData
	{
		public DemoData()
		{
			Items = new List<DemoDataItem>();
		}

		public List<DemoDataItem> Items { get; set; }
	}

	public class DemoDataItem
	{
		public DateTime Expiry { get; set; }
		public DateTime Created { get; set; }
		public Feed Feed { get; set; }
	}
}
