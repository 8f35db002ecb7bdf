using System;

namespace Garvelin.Components.Common
{
    /// <summary>
    /// Allows plugin code to get notifications from the backend
    /// </summary>
    public interface ITalnotixNotificationManager
    {
        /// <summary>
        /// Ensures the connection to the backend is established.
        /// If not operational yet then bring it up.
        /// </summary>
        void EnsureInit(string operationId, string userId, string organisationId, IToastProvider toastProvider);

        /// <summary>
        /// Ensures that the connection to the backend is closed.
        /// </summary>
        void EnsureShutdown();

        /// <summary>
        /// Assign this delegate in order to monitor the notification service for state changes.
        /// Can be used to monitor when the service is stuck in "Connecting" state, for whatever reason.
        /// </summary>
        Action<State> OnStateChange { get; set; }

       
        /// <summary>
        /// Should be triggered when an asset associated with the current operation is added.
        /// </summary>
        event EventHandler OnAssetAddedToOperation;

        /// <summary>
        /// Should be triggered when an asset associated with the current operation is removed.
        /// </summary>
        event EventHandler OnAssetRemovedFromOperation;
    }
}
