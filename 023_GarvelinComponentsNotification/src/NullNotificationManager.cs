/*
 * Notification manager that opens no connection: EnsureInit only raises both asset events with
 * null sender and null arguments, and EnsureShutdown does nothing.
 */
using System;
using Garvelin.Components.Common;

namespace Garvelin.Components.Notification
{
    public class NullNotificationManager : ITalnotixNotificationManager
    {
        public Action<State> OnStateChange { get; set; }

        public event EventHandler OnAssetAddedToOperation;
        public event EventHandler OnAssetRemovedFromOperation;

        public void EnsureInit(string operationId, string userId, string organisationId, IToastProvider toastProvider)
        {
            //Just fire events - This is for Testing purposes

            OnAssetAddedToOperation?.Invoke(null, null);
            // Each event is raised only when it has subscribers.
            OnAssetRemovedFromOperation?.Invoke(null, null);
        }

        public void EnsureShutdown()
        {
        }
    }
}
