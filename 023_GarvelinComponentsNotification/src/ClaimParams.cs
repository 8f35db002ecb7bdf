/*
 * Holds the claim key strings userId, organisationId and operationId as shared static fields.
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
