/*
 * Stands in for both app and login analytics when analytics are disabled. Each method sends
 * nothing, logs one information line naming the method that called it, and returns an already
 * completed task.
 */
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Garvelin.Components.Analytics.Models;
using Garvelin.Components.Common;
using Garvelin.Components.Common.Extensions;

namespace Garvelin.Components.Analytics.Services
{
    public class DisabledAnalytics : IAppAnalytics, ILoginAnalytics
    {
        protected readonly ITalnotixLogManager _logger;

        public DisabledAnalytics(ITalnotixLogManager logger)
        {
            _logger = logger;
        }

        public Task SendAppClosed(AppDetails details)
        {
            return SendNoEvent();
        }

        public Task SendUserLoggedIn(AuthenticationSessionDetails loginDetails, string token)
        {
            return SendNoEvent();
        }

        public Task SendUserLoggedOut(AuthenticationSessionDetails logoutDetails, string token)
        {
            return SendNoEvent();
        }

        /// <summary>
        /// CallerMemberName fills callerName with the calling method's name. For example, a call
        /// from SendAppClosed logs Method=DisabledAnalytics.SendAppClosed.
        /// </summary>
        protected virtual Task SendNoEvent([CallerMemberName] string callerName = "")
        {
            _logger.LogInformation<DisabledAnalytics>($"Analytics are disabled. Method={nameof(DisabledAnalytics)}.{callerName}");

            return Task.CompletedTask;
        }
    }
}
