/*
 * Lets AuditService get an audit client for a resolved server URL through injection.
 */
using Garvelin.Audit.Client.NetStandard;

namespace Garvelin.Components.Audit.Factories
{
    public interface IAuditClientFactory
    {
        IAuditClient CreateAuditClient(string auditServerUrl);
    }
}
