/*
 * Passes a message to the shared notification manager as a new notification stamped with the
 * current local time.
 */
using System;
using Garvelin.Components.Common;
using Garvelin.Windows.UI.Notifications;

namespace PRITEDEX.Freedom.Desktop.UI
{
    public class ToastProvider: IToastProvider
    {
        public void ShowToastShort(string message)
        {
            NotificationManager.Instance.AddNotification(new Notification("",message,DateTime.Now));
        }
    }
}
