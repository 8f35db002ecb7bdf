/*
 * Apps or services an audit event can come from, numbered from 1.
 */
namespace Garvelin.Audit.Contracts.Models
{
    public enum EventSource
    {
        Android = 1,
        iOS = 2,
        MissionControl = 3,
        KeycloakWrapperService = 4
    }
}
