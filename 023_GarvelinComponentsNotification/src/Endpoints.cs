/*
 * Holds the endpoint name "inform" as a shared static string.
 */
namespace Garvelin.Components.Notification
{
    public class Endpoints
    {
        public static string Inform = "inform";
    }
}
