using System;

#nullable enable

namespace Renmeza.ServiceInterface.NotificationManager
{
    /// <summary>
    /// Abstracts the server notification client
    /// </summary>
    public interface ITalnotixNotificationManager
    {
        /// <summary>
        /// Ensures notification manager is initialized and ready
        /// </summary>
        /// <param name="operationId">The operation identifier.</param>
        /// <param name="userId">The user identifier.</param>
        /// <param name="organisationId">Thr organisation identifier.</param>
        /// <param name="toastProvider">A client toast provider.</param>
        void EnsureInit(string? operationId, string? userId, string? organisationId, IToastProvider toastProvider);

        /// <summary>
        /// Shutdowns the notification client. 
        /// </summary>
        void EnsureShutdown();

        /// <summary>
        /// An action that accepts state changes.
        /// </summary>
        Action<State>? OnStateChange { get; set; }

        /// <summary>
        /// An event raised when an asset is added to the current operation.
        /// </summary>
        event EventHandler? OnAssetAddedToOperation;

        /// <summary>
        /// An event raised when an asset is removed from the current operation.
        /// </summary>
        event EventHandler? OnAssetRemovedFromOperation;
    }

    /// <summary>
    /// Represents a server notification
    /// </summary>
    public interface ITalnotixPushNotification
    {
        /// <summary>
        /// The time in UTC when the notification occurred. 
        /// </summary>
        string Timestamp { get; }

        /// <summary>
        /// The user name of the user who's action triggered the notification
        /// </summary>
        string ChangedBy { get; }
    }

    /// <summary>
    /// Abstracts a client toast provider
    /// </summary>
    public interface IToastProvider
    {
        /// <summary>
        /// Shows a toast for a short duration.
        /// </summary>
        /// <param name="message">The message to display</param>
        void ShowToastShort(string message);
    }

    /// <summary>
    /// Operational states
    /// </summary>
    public enum State
    {
        NotReady,
        GettingReady,
        Connecting,
        Ready,
        Failed
    }
}
