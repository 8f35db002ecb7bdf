/*
 * Base data contract for push notification payloads, serialized under the member names
 * NotificationType, Timestamp and ChangedBy.
 */
using Garvelin.Components.Common;
using System.Runtime.Serialization;

namespace Garvelin.Components.Notification.DataTransferObjects
{
    [DataContract]
    public class PushNotificationBaseDTO : ITalnotixPushNotification
    {
        /// <inheritdoc />
        [DataMember(Name = "NotificationType")]
        public string NotificationType { get; set; }

        /// <inheritdoc />
        [DataMember(Name = "Timestamp")]
        public string Timestamp { get; set; }

        /// <inheritdoc />
        [DataMember(Name = "ChangedBy")]
        public string ChangedBy { get; set; }

        public override string ToString()
        {
            // GetType gives the runtime type, so a derived payload prints its own name; null
            // values appear as empty text.
            return GetType().Name + " : " + NotificationType + " : " + Timestamp + " : " + ChangedBy;
        }
    }
}
