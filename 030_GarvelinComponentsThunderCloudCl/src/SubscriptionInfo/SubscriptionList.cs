/*
 * Wraps the list of subscription elements and decodes a navigation status attribute, recording
 * whether a usable status was supplied.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Garvelin.Components.ThunderCloud.Client.Extensions;

namespace Garvelin.Components.ThunderCloud.Client.SubscriptionInfo
{
	public class SubscriptionList
	{
		public SubscriptionList()
		{
			Items = new List<Subscription>();
		}

		[XmlAttribute("navigationstatus")]
		public string NavigationStatusId
		{
			get => ((int)NavigationStatus).ToString();
			// Accepts only the numbers of None, Trial or Full; anything else, including
			// non-numeric text, clears IsNavigationStatusSet but leaves NavigationStatus at its
			// previous value.
			set
			{
				int newStatus;
				if (int.TryParse(value, out newStatus))
				{
					if (newStatus == ((int)NavigationStatus.None) ||
						newStatus == ((int)NavigationStatus.Trial) ||
						newStatus == ((int)NavigationStatus.Full))
					{
						NavigationStatus = (NavigationStatus)newStatus;
						IsNavigationStatusSet = true;
						return;
					}
				}

				IsNavigationStatusSet = false;
			}
		}

		[XmlIgnore]
		public NavigationStatus NavigationStatus { get; private set; }

		[XmlIgnore]
		public bool IsNavigationStatusSet { get; private set; }

		[XmlElement("subscription")]
		public List<Subscription> Items { get; set; }
	}
}
