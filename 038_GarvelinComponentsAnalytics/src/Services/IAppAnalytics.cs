/*
 * Service contract for reporting that the app closed, returning a plain Task.
 */
using System.Threading.Tasks;
using Garvelin.Components.Analytics.Models;

namespace Garvelin.Components.Analytics.Services
{
    public interface IAppAnalytics
    {
        Task SendAppClosed(AppDetails details);
    }
}
