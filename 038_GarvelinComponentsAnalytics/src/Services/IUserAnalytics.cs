/*
 * Reports user creation and deletion from user Guids alone, with a list form for several users.
 */
using System;
using System.Collections.Generic;

namespace Garvelin.Components.Analytics.Services
{
    public interface IUserAnalytics
    {
        void SendUserCreatedAnalytics(Guid userId);
        void SendUsersCreatedAnalytics(List<Guid> userIds);
        void SendUserDeletedAnalytics(Guid userId);
    }
}
