using Garvelin.Audit.Client.NetStandard;

namespace Garvelin.Components.Audit.Factories
{
    public interface IAuditClientFactory
    {
        /// <summary>
        /// AuditService calls this only while it holds no client.
        /// </summary>
        IAuditClient CreateAuditClient(string auditServerUrl);
    }
}
