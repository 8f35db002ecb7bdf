/*
 * Maps each request kind to its URL and hands it to HttpClientManager.Post, which throws
 * AuditClientApiException on a non-success status. Entries post to the base address itself and
 * events to the base address plus "/event". The base address is read from the shared options on
 * each call.
 */
using System.Threading.Tasks;
using Garvelin.Audit.Contracts.Models;

namespace Garvelin.Audit.Client.NetStandard.Implementations
{
    public class AuditHttpClient : IAuditHttpClient
    {
        private readonly HttpClientManager _httpClientManager;
        private readonly AuditClientOptions _auditHttpClientConfig;

        public AuditHttpClient(HttpClientManager httpClientManager, AuditClientOptions auditHttpClientConfig)
        {
            _httpClientManager = httpClientManager;
            _auditHttpClientConfig = auditHttpClientConfig;
        }

        public async Task PostAuditEntry(CreateAuditEntryRequest request) =>
            await _httpClientManager.Post(_auditHttpClientConfig.AuditServerBaseAddress, request);

        public async Task PostAuditEvent(CreateAuditEventRequest request) =>
            await _httpClientManager.Post(_auditHttpClientConfig.AuditServerBaseAddress + "/event", request);
    }
}
