/*
 * Adds a static helper to the partial mission-control analytics factory that builds a new instance
 * from a product name, an OAuth controller, a log manager and a discovery service.
 */
using Talnotix.Core;
using Talnotix.Core.Concurrency;
using Garvelin.Components.Analytics;
using Garvelin.Components.Authentication;
using Garvelin.Components.Microservice;
using Garvelin.Components.RESTCommunication;

namespace Garvelin.MissionControl.Analytics
{
	public partial class MissionControlAnalyticsFactory : AnalyticsFactory
	{
		public static MissionControlAnalyticsFactory Default(string product, IOAuthController authController, ITalnotixLogManager logger,
		                                                     IDiscoveryService discoveryService)
		{
			// Each call builds a separate factory, and the final constructor argument is always
			// false for instances made here.
			return new MissionControlAnalyticsFactory(product, authController, logger, discoveryService, false);
		}
	}
}
