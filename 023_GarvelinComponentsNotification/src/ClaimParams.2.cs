/*
 * Keeps three claim key strings as static fields that other code can read.
 */
namespace Garvelin.Components.Notification
{
    public class ClaimParams
    {
        public static string UserId = "userId";
        public static string OrganisationId = "organisationId";
        public static string OperationId = "operationId";
    }
}
