/*
 * Token provider that always returns null.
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
