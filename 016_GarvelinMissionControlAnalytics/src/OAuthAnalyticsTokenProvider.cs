using System.Threading;
using System.Threading.Tasks;
using Garvelin.Components.Analytics;
using Garvelin.Components.Authentication;

namespace Garvelin.MissionControl.Analytics
{
  /// <summary>
  /// This class gives the analytics client the signed-in user's access token
  /// </summary>
  public class OAuthAnalyticsTokenProvider : IAnalyticsTokenProvider
  {
    private readonly IOAuthController _authController;

    /// <summary>
    /// Creates a token provider
    /// </summary>
    /// <param name="authController">Authentication controller</param>
    public OAuthAnalyticsTokenProvider(IOAuthController authController)
    {
      _authController = authController;
    }

    /// <summary>
    /// Gets the access token, or null when there are no credentials
    /// </summary>
    /// <returns>Access token</returns>
    public string GetToken()
    {
      // Task.Run keeps the await off the caller's synchronisation context before blocking on it
      var credentials = Task.Run(() => _authController.GetOAuthCredentials(CancellationToken.None)).GetAwaiter().GetResult();
      return credentials?.AccessToken;
    }
  }
}
