/*
 * Sends user created and deleted events, putting each Guid's string form into UserChangeDetails.
 * The methods return void and drop the wrapper's task, so they return once the send is handed to
 * the wrapper, and the outcome shows up only in the wrapper's logs.
 */
using Garvelin.Components.Analytics.Clients;
using Garvelin.Components.Analytics.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Garvelin.Components.Analytics.Services
{
    public class UserAnalytics : IUserAnalytics
    {
        private readonly string _source;
        private readonly IAnalyticsWrapper _wrapper;

        public UserAnalytics(string source, IAnalyticsWrapper wrapper)
        {
            _source = source;
            _wrapper = wrapper;
        }

        public void SendUserCreatedAnalytics(Guid userId)
        {
            _wrapper.SendEvent(client => client.SendUserCreated(new UserChangeDetails
            {
                UserId = userId.ToString()
            }), _source, "user.created");
        }

        public void SendUsersCreatedAnalytics(List<Guid> userIds)
        {
            // The ids are converted before the delegate is built, so later changes to the caller's
            // list do not change what is sent. All ids go out in one batch request.
            var details = userIds.Select(u => new UserChangeDetails { UserId = u.ToString() }).ToList();
            _wrapper.SendEvents(client => client.SendUsersCreated(details), _source, "user.created");
        }

        public void SendUserDeletedAnalytics(Guid userId)
        {
            _wrapper.SendEvent(client => client.SendUserDeleted(new UserChangeDetails
            {
                UserId = userId.ToString()
            }), _source, "user.deleted");
        }
    }
}
