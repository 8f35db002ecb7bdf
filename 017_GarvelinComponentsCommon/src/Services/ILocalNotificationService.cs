namespace Garvelin.Components.Common.Services
{
    /// <summary>
    /// Interface for the service manages the local notifications.
    /// </summary>
    public interface ILocalNotificationService
    {
        /// <summary>
        /// Authorises the notifications.
        /// </summary>
        void AuthoriseNotifications();

        /// <summary>
        /// Posts a notification.
        /// </summary>
        /// <param name="text">The text.</param>
        void PostNotification(string text);
    }
}
