/*
 * Holds the hub method name whose incoming messages are handled as push notifications.
 */
namespace Garvelin.Components.Notification
{
    public class HubMethods
    {
        public static string PushNotification = "PushNotification";
    }
}
