/*
 * Base for push payloads, adding string Timestamp and ChangedBy fields to every derived payload.
 */
using System;

namespace Renmeza.ServiceInterface.NotificationManager
{
    public class PushNotificationModelBase : ITalnotixPushNotification
    {
        
        public String Timestamp { get; set; }
        public String ChangedBy { get; set; }
    }
}
