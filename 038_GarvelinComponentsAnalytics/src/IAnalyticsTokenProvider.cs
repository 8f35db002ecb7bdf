/*
 * Supplies the bearer token that AuthenticatedAnalyticsClient puts on each request.
 */
namespace Garvelin.Components.Analytics
{
    public interface IAnalyticsTokenProvider
    {
        string GetToken();
    }
}
