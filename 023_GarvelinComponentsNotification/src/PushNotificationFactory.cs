/*
 * Turns a deserialized push payload into the matching model type by copying its asset fields and
 * then the shared ChangedBy and Timestamp values. A null payload, or a payload of any other type,
 * throws.
 */
using System;
using Garvelin.Components.Common;
using Garvelin.Components.Notification.DataTransferObjects;

namespace Garvelin.Components.Notification
{
    public class PushNotificationFactory
    {
        private readonly ITalnotixContext _actx;

        public string Tag { get; }
        public bool DebugModule { get; set; }

        public PushNotificationFactory(ITalnotixContext actx, string tag)
        {
            // A null context throws ArgumentException, not ArgumentNullException.
            _actx = actx ?? throw new ArgumentException();
            Tag = tag;
        }

        public PushNotificationModelBase BuildModel(PushNotificationBaseDTO dto)
        {
            if (dto == null)
            {
                throw new ArgumentNullException();
            }

            PushNotificationModelBase model;

            // The added type is checked before the removed type, and each branch copies
            // OperationId, AssetId, AssetName and AssetDisplayName one to one.
            if (dto is AssetAddedToOperationDTO)
            {
                AssetAddedToOperationDTO addedDTO = dto as AssetAddedToOperationDTO;
                model = new AssetAddedToOperationModel
                {
                    OperationId = addedDTO.OperationId,
                    AssetId = addedDTO.AssetId,
                    AssetName = addedDTO.AssetName,
                    AssetDisplayName = addedDTO.AssetDisplayName
                };
            }
            else if (dto is AssetRemovedFromOperationDTO)
            {
                AssetRemovedFromOperationDTO removedDTO = dto as AssetRemovedFromOperationDTO;
                model = new AssetRemovedFromOperationModel
                {
                    OperationId = removedDTO.OperationId,
                    AssetId = removedDTO.AssetId,
                    AssetName = removedDTO.AssetName,
                    AssetDisplayName = removedDTO.AssetDisplayName
                };
            }
            else
            {
                // A bare PushNotificationBaseDTO, or any other subclass, ends here.
                throw new ArgumentException();
            }

            // These base fields are set after the branch so both model types get them;
            // NotificationType is not copied.
            model.ChangedBy = dto.ChangedBy;
            model.Timestamp = dto.Timestamp;

            return model;
        }
    }
}
