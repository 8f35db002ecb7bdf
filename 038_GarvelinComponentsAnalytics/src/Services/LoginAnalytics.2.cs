/*
 * Sends login and logout events through the wrapper, passing the caller's token on to the client.
 * The returned task is the wrapper's, so awaiting it waits for the send to run. With
 * AuthenticatedAnalyticsClient, the passed token is replaced by the provider's token.
 */
using Garvelin.Components.Analytics.Clients;
using Garvelin.Components.Analytics.Models;
using System.Threading.Tasks;

namespace Garvelin.Components.Analytics.Services
{
    public class LoginAnalytics : ILoginAnalytics
    {
        private readonly string _source;
        private readonly IAnalyticsWrapper _wrapper;

        public LoginAnalytics(string source, IAnalyticsWrapper wrapper)
        {
            _source = source;
            _wrapper = wrapper;
        }

        public Task SendUserLoggedIn(AuthenticationSessionDetails loginDetails, string token)
        {
            return _wrapper.SendEvent(client => client.SendUserLoggedIn(loginDetails, token), _source, "user.logged-in");
        }

        public Task SendUserLoggedOut(AuthenticationSessionDetails logoutDetails, string token)
        {
            return _wrapper.SendEvent(client => client.SendUserLoggedOut(logoutDetails, token), _source, "user.logged-out");
        }
    }
}
