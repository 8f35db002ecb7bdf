using Newtonsoft.Json;

namespace Garvelin.Components.Common
{
    /// <summary>
    /// Push notification interface
    /// </summary>
    public interface ITalnotixPushNotification
    {
        /// <summary>
        /// The timestamp of the push notification create time (UTC).
        /// </summary>
        string Timestamp { get; }

        /// <summary>
        /// Identifies who created the corresponding event and changed the state of the entity this notification represents.
        /// </summary>
        string ChangedBy { get; }
    }
}
