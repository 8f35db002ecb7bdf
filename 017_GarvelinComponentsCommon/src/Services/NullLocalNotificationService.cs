/*
 * Implements the local notification service with two methods that do nothing.
 */
namespace Garvelin.Components.Common.Services
{
    public class NullLocalNotificationService : ILocalNotificationService
    {
        public void AuthoriseNotifications() { }

        public void PostNotification(string text) { }
    }
}
