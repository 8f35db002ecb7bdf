/*
 * Turns a deserialized push notification DTO into the matching model type used for toasts and
 * events. BuildModel copies the asset and operation fields for each subtype, then the shared
 * ChangedBy and Timestamp.
 */
using Renmeza.ServiceInterface.NotificationManager;
using Garvelin.Components.Common;
using Garvelin.Components.Notification.DataTransferObjects;
using System;

namespace Garvelin.Components.Notification
{
    public class PushNotificationFactory
    {
        public string Tag { get; }
        public bool DebugModule { get; set; } = false;

        private readonly ITalnotixContext _actx;

        public PushNotificationFactory(ITalnotixContext actx, string tag)
        {
            _actx = actx ?? throw new ArgumentException();
            Tag = tag;
        }

        /// <summary>
        /// Throws ArgumentNullException for null, and ArgumentException for any DTO that is neither
        /// asset subtype, including a plain PushNotificationBaseDTO. NotificationType is not copied
        /// into the model.
        /// </summary>
        public PushNotificationModelBase BuildModel(PushNotificationBaseDTO dto)
        {
            if (dto == null)
            {
                throw new ArgumentNullException();
            }

            PushNotificationModelBase model = null;
            if (dto is AssetAddedToOperationDTO)
            {
                var o = dto as AssetAddedToOperationDTO;
                model = new AssetAddedToOperationModel()
                {
                    OperationId = o.OperationId,
                    AssetId = o.AssetId,
                    AssetName = o.AssetName,
                    AssetDisplayName = o.AssetDisplayName
                };
            }
            else if (dto is AssetRemovedFromOperationDTO)
            {
                var o = dto as AssetRemovedFromOperationDTO;
                model = new AssetRemovedFromOperationModel()
                {
                    OperationId = o.OperationId,
                    AssetId = o.AssetId,
                    AssetName = o.AssetName,
                    AssetDisplayName = o.AssetDisplayName
                };
            }
            else
            {
                throw new ArgumentException();
            }

            // model is never null here, because each other branch either built one or threw.
            model.ChangedBy = dto.ChangedBy;
            model.Timestamp = dto.Timestamp;

            return model;
        }
    }
}
