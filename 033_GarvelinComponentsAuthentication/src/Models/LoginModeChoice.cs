/*
 * Which sign-in route the user picked; None makes LoginModeService fall back to the stored mode.
 */
namespace Garvelin.Components.Authentication.Models;

public enum LoginModeChoice
{
    None,
    Keycloak,
    Entra
}
