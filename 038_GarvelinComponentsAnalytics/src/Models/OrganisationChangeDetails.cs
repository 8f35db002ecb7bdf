/*
 * Payloads for organisation events. Created and deleted events carry only the organisation, while
 * user-created and user-removed events also carry a user id.
 */
namespace Garvelin.Components.Analytics.Models
{
    public class OrganisationUserChangeDetails
    {
        public Organisation Organisation { get; set; }

        public string UserId { get; set; }
    }

    public class OrganisationChangeDetails
    {
        public Organisation Organisation { get; set; }
    }

    public class Organisation
    {
        public string Id { get; set; }

        public string Name { get; set; }
    }
}
