using System;
using System.Collections.Generic;
using Garvelin.Common;

namespace Garvelin.Windows.UI.Notifications
{
    /// <summary>
    /// Collects the notifications the screens raise, newest last, and tells listeners (the map's
    /// notification layer, the sidebar) of each one added.
    /// </summary>
    public class NotificationManager
    {
        public static readonly NotificationManager Instance = new NotificationManager();

        private readonly List<Notification> _notifications = new List<Notification>();
        private readonly object _lock = new object();

        /// <summary>
        /// Raised on the thread that added the notification.
        /// </summary>
        public event EventHandler<EventArgs<Notification>> NotificationAdded;

        private NotificationManager()
        {
        }

        /// <summary>
        /// A copy of the notifications raised so far, oldest first.
        /// </summary>
        public IList<Notification> Notifications
        {
            get
            {
                lock (_lock)
                {
                    return _notifications.ToArray();
                }
            }
        }

        public void AddNotification(Notification notification)
        {
            lock (_lock)
            {
                _notifications.Add(notification);
            }

            Logging.Instance.LogInformation("Notification: " + notification);
            NotificationAdded?.Invoke(this, new EventArgs<Notification>(notification));
        }
    }
}
