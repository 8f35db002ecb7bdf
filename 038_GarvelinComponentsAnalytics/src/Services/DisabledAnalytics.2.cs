/*
 * Stands in for all three analytics services when analytics are disabled. Every method sends
 * nothing and writes one information log that names the method. The void methods discard the
 * completed task, and the Task methods return it.
 */
using Garvelin.Components.Common.Extensions;
using Garvelin.Components.Common;
using Garvelin.Components.Analytics.Models;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace Garvelin.Components.Analytics.Services
{
    public class DisabledAnalytics : IAppAnalytics, ILoginAnalytics, IUserAnalytics
    {
        public DisabledAnalytics(ITalnotixLogManager logger)
        {
            _logger = logger;
        }

        public Task SendAppClosed(AppDetails details)
        {
            return SendNoEvent();
        }

        public void SendUserCreatedAnalytics(Guid userId)
        {
            SendNoEvent();
        }

        public void SendUserDeletedAnalytics(Guid userId)
        {
            SendNoEvent();
        }

        public Task SendUserLoggedIn(AuthenticationSessionDetails loginDetails, string token)
        {
            return SendNoEvent();
        }

        public Task SendUserLoggedOut(AuthenticationSessionDetails logoutDetails, string token)
        {
            return SendNoEvent();
        }

        public void SendUsersCreatedAnalytics(List<Guid> userIds)
        {
            SendNoEvent();
        }

        /// <summary>
        /// CallerMemberName fills callerName with the calling method's name, so a call from
        /// SendUserLoggedIn logs Method=DisabledAnalytics.SendUserLoggedIn.
        /// </summary>
        protected virtual Task SendNoEvent([CallerMemberName] string callerName = "")
        {
            _logger.LogInformation<DisabledAnalytics>($"Analytics are disabled. Method=DisabledAnalytics.{callerName}");
            return Task.CompletedTask;
        }

        protected readonly ITalnotixLogManager _logger;
    }
}
