/*
 * Contract for sending analytics events about apps, users, sessions, missions and supergroups;
 * each method takes a details model and returns a Task<bool> for the caller to await.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Garvelin.Components.Analytics.Models;

namespace Garvelin.Components.Analytics.Clients
{
    public interface IAnalyticsClient
    {
        Task<bool> SendAppClosed(AppDetails details);
        Task<bool> SendUserCreated(UserChangeDetails details);
        /// <summary>
        /// List forms report several changes in one call.
        /// </summary>
        Task<bool> SendUsersCreated(List<UserChangeDetails> details);
        Task<bool> SendUserDeleted(UserChangeDetails details);
        /// <summary>
        /// Session events take a token string alongside the session details.
        /// </summary>
        Task<bool> SendUserLoggedIn(AuthenticationSessionDetails details, string token);
        Task<bool> SendUserLoggedOut(AuthenticationSessionDetails details, string token);
        /// <summary>
        /// Mission events are described with Operation detail models.
        /// </summary>
        Task<bool> SendMissionCreated(OperationChangeDetails details);
        Task<bool> SendMissionUserAdded(OperationUserChangeDetails details);
        Task<bool> SendMissionUsersAdded(List<OperationUserChangeDetails> details);
        Task<bool> SendMissionUserRemoved(OperationUserChangeDetails details);
        Task<bool> SendMissionUsersRemoved(List<OperationUserChangeDetails> details);
        Task<bool> SendMissionArchived(OperationChangeDetails details);
        Task<bool> SendMissionRestored(OperationChangeDetails details);
        /// <summary>
        /// Supergroup events use Organisation detail models.
        /// </summary>
        Task<bool> SendSupergroupCreated(OrganisationChangeDetails details);
        Task<bool> SendSupergroupUsersDeleted(List<OrganisationUserChangeDetails> details);
        Task<bool> SendSupergroupUserCreated(OrganisationUserChangeDetails details);
        Task<bool> SendSupergroupDeleted(OrganisationChangeDetails details);
    }
}
