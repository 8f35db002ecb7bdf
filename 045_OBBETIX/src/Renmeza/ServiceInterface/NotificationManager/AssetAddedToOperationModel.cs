/*
 * Push notification payload announcing that an asset joined an operation. ToString gives a
 * one-line log form with the operation id, asset id and name, and leaves out the display name.
 */
namespace Renmeza.ServiceInterface.NotificationManager
{
    public class AssetAddedToOperationModel : PushNotificationModelBase
    {
        #region Public Properties

        public string OperationId { get; set; }
        public string AssetId { get; set; }
        public string AssetName { get; set; }
        public string AssetDisplayName { get; set; }

        #endregion

        public override string ToString()
        {
            return GetType().Name + ": OpId: " + OperationId + ", AssetId: " + AssetId + ",  Name: " + AssetName;
        }
    }
}
