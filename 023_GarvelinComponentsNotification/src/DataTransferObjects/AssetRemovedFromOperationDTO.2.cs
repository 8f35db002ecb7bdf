/*
 * Carries the data of a push notification saying an asset was removed from an operation. The
 * manager deserializes into this type when NotificationType is AssetRemovedFromOperation, and the
 * factory copies its fields into a model.
 */
using System.Runtime.Serialization;

namespace Garvelin.Components.Notification.DataTransferObjects
{
    [DataContract]
    public class AssetRemovedFromOperationDTO : PushNotificationBaseDTO
    {
        [DataMember(Name = "OperationId")]
        public string OperationId { get; set; }

        [DataMember(Name = "AssetId")]
        public string AssetId { get; set; }

        [DataMember(Name = "AssetName")]
        public string AssetName { get; set; }

        [DataMember(Name = "AssetDisplayName")]
        public string AssetDisplayName { get; set; }

        public override string ToString()
        {
            // AssetDisplayName is left out of this text.
            return GetType().Name + " : " + AssetId + " : " + OperationId + " : " + AssetName;
        }
    }
}
