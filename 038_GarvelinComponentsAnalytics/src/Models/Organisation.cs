/*
 * Payloads for organisation events. User changes pair an organisation with a user id, and
 * whole-organisation changes carry the organisation alone.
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
