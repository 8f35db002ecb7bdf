/*
 * Login route response; LoginModeService reads Status 104 as direct Entra sign-in and copies
 * EntraId's ids.
 */
namespace Garvelin.Components.Authentication.Models
{
    public class LoginRouteV2
    {
        public int Status { get; set; }
        public EntraId EntraId { get; set; }
    }

    public class EntraId
    {
        public string TenantId { get; set; } = string.Empty;
        public string AppId { get; set; } = string.Empty;
    }
}
