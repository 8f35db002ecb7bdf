/*
 * Notification payloads for an asset added to or removed from an operation, both sharing the
 * base's timestamp and changed-by fields.
 */
namespace Garvelin.Components.Common
{
    public class PushNotificationModelBase : ITalnotixPushNotification
    {
        public string Timestamp { get; set; }
        public string ChangedBy { get; set; }    
    }
    
    public class AssetAddedToOperationModel : PushNotificationModelBase
    {
        public string OperationId { get; set; }
        public string AssetId { get; set; }
        public string AssetName { get; set; }
        public string AssetDisplayName { get; set; }

        public override string ToString()
        {
            // Starts with the runtime type name, so each subclass prints its own name.
            // AssetDisplayName is left out of the text; only AssetName appears.
            return GetType().Name + ": OpId: " + OperationId + ", AssetId: " + AssetId + ",  Name: " + AssetName;
        }
    }

    public class AssetRemovedFromOperationModel : PushNotificationModelBase
    {
        public string OperationId { get; set; }
        public string AssetId { get; set; }
        public string AssetName { get; set; }
        public string AssetDisplayName { get; set; }

        public override string ToString()
        {
            return GetType().Name + ": OpId: " + OperationId + ", AssetId: " + AssetId + ",  Name: " + AssetName;
        }
    }
}
