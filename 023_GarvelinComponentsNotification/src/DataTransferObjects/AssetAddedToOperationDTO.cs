using System.Runtime.Serialization;

namespace Garvelin.Components.Notification.DataTransferObjects
{
    /// <summary>
    /// DataMember names must equal the JSON field names. The inherited NotificationType decides
    /// that this type is deserialised.
    /// </summary>
    [DataContract]
    public class AssetAddedToOperationDTO : PushNotificationBaseDTO
    {
        /// <summary>
        /// Gets or sets OperationId
        /// </summary>
        [DataMember(Name = "OperationId")]
        public string OperationId { get; set; }

        /// <summary>
        /// Gets or sets AssetId
        /// </summary>
        [DataMember(Name = "AssetId")]
        public string AssetId { get; set; }

        /// <summary>
        /// Gets or sets AssetName
        /// </summary>
        [DataMember(Name = "AssetName")]
        public string AssetName { get; set; }

        /// <summary>
        /// Gets or sets AssetDisplayName
        /// </summary>
        [DataMember(Name = "AssetDisplayName")]
        public string AssetDisplayName { get; set; }

        /// <summary>
        /// AssetDisplayName and the base fields are left out of this text.
        /// </summary>
        public override string ToString()
        {
            return GetType().Name + " : " + AssetId + " : " + OperationId + " : " + AssetName;
        }
    }
}
