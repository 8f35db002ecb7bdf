/*
 * Token provider that always returns null instead of a token.
 */
namespace Garvelin.Components.Analytics
{
    public class NullAnalyticsTokenProvider : IAnalyticsTokenProvider
    {
        public string GetToken()
        {
            return null;
        }
    }
}
