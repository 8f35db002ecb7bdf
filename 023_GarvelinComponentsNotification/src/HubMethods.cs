/*
 * Holds the hub method name that push notifications arrive under.
 */
namespace Garvelin.Components.Notification
{
    public class HubMethods
    {
        public static string PushNotification = "PushNotification";
    }
}
