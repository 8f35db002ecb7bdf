/*
 * Reports user login and logout through the wrapper under a fixed source name and passes the
 * caller's token down to the client. Only AnalyticsClient.SendRequest uses that token, as a bearer
 * header, and the authenticated client replaces it with the provider's token.
 */
using System.Threading.Tasks;
using Garvelin.Components.Analytics.Clients;
using Garvelin.Components.Analytics.Models;

namespace Garvelin.Components.Analytics.Services
{
    public interface ILoginAnalytics
    {
        Task SendUserLoggedIn(AuthenticationSessionDetails loginDetails, string token);

        Task SendUserLoggedOut(AuthenticationSessionDetails logoutDetails, string token);
    }

    public class LoginAnalytics : ILoginAnalytics
    {
        private readonly string _source;

        private readonly IAnalyticsWrapper _wrapper;

        public LoginAnalytics(string source, IAnalyticsWrapper wrapper)
        {
            _source = source;

            _wrapper = wrapper;
        }

        /// <summary>
        /// Returns the wrapper's task directly, without an extra async state machine. With the
        /// background wrapper, that task ends after the send and its logging, and send errors are
        /// logged rather than faulting it.
        /// </summary>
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
