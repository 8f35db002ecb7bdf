/*
 * Holds the endpoint name passed to discovery to look up the notification address.
 */
namespace Garvelin.Components.Notification
{
    public class Endpoints
    {
        public static string Inform = "inform";
    }
}
