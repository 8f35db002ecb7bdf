using Garvelin.Common;

namespace Garvelin.Windows.UI.Notifications
{
    /// <summary>
    /// Takes the notifications the screens raise and writes each to the log.
    /// </summary>
    public class NotificationManager
    {
        public static readonly NotificationManager Instance = new NotificationManager();

        private NotificationManager()
        {
        }

        public void AddNotification(Notification notification)
        {
            Logging.Instance.LogInformation("Notification: " + notification);
        }
    }
}
