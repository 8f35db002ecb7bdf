/*
 * Login and logout events take session details and a token string, returning a Task without a
 * result.
 */
using System.Threading.Tasks;
using Garvelin.Components.Analytics.Models;

namespace Garvelin.Components.Analytics.Services
{
    public interface ILoginAnalytics
    {
        Task SendUserLoggedIn(AuthenticationSessionDetails loginDetails, string token);
        Task SendUserLoggedOut(AuthenticationSessionDetails logoutDetails, string token);
    }
}
