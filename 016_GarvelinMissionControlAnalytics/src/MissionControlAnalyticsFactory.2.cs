using Garvelin.Components.Analytics;
using Garvelin.Components.Analytics.Clients;
using Garvelin.Components.Authentication;
using Garvelin.Components.Common;
using Garvelin.Components.Microservice;

namespace Garvelin.MissionControl.Analytics
{
  /// <summary>
  /// This class implements an analytics factory for mission control
  /// </summary>
  public partial class MissionControlAnalyticsFactory : AuthenticatedAnalyticsFactory
  {
    /// <summary>
    /// Origin of every event this program sends
    /// </summary>
    private const string AnalyticsOrigin = "windows";

    /// <summary>
    /// Creates a factory that sends to the analytics service named by discovery, with the signed-in user's access token
    /// </summary>
    /// <param name="product">Product name</param>
    /// <param name="authController">Authentication controller</param>
    /// <param name="logger">Logger to use</param>
    /// <param name="discoveryService">Discovery service</param>
    /// <param name="isDisabled">True to log events instead of sending them</param>
    public MissionControlAnalyticsFactory(string product, IOAuthController authController, ITalnotixLogManager logger, IDiscoveryService discoveryService, bool isDisabled)
      : base(AnalyticsOrigin, product, new DiscoveryBaseAddressResolver(logger, discoveryService), logger, isDisabled, new OAuthAnalyticsTokenProvider(authController))
    {
    }

    /// <summary>
    /// Creates a factory with the default settings
    /// </summary>
    /// <param name="product">Product name</param>
    /// <param name="authController">Authentication controller</param>
    /// <param name="logger">Logger to use</param>
    /// <param name="discoveryService">Discovery service</param>
    /// <returns>New class instance</returns>
    public static MissionControlAnalyticsFactory Default(string product, IOAuthController authController, ITalnotixLogManager logger, IDiscoveryService discoveryService)
    {
      // Each call builds a new factory and does not reuse one. The arguments are passed through
      // unchanged, and the final constructor argument is always false, so every factory made this
      // way has that option switched off.
      return new MissionControlAnalyticsFactory(product, authController, logger, discoveryService, false);
    }
  }
}
