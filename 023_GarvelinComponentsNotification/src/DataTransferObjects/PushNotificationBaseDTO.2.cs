/*
 * Holds the fields shared by the two asset notification DTOs, which extend it. NotificationType is
 * read from the raw message first to choose the subtype to deserialize, and ToString joins the
 * type name with these three fields.
 */
using Renmeza.ServiceInterface.NotificationManager;
using System.Runtime.Serialization;

namespace Garvelin.Components.Notification.DataTransferObjects
{
    [DataContract]
    public class PushNotificationBaseDTO : ITalnotixPushNotification
    {
        [DataMember(Name = "NotificationType")]
        public string NotificationType { get; set; }

        [DataMember(Name = "Timestamp")]
        public string Timestamp { get; set; }

        [DataMember(Name = "ChangedBy")]
        public string ChangedBy { get; set; }

        public override string ToString()
        {
            return GetType().Name + " : " + NotificationType + " : " + Timestamp + " : " + ChangedBy;
        }
    }
}
