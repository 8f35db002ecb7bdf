/*
 * Builds the audit client's object graph from a validated copy of the caller's options and returns
 * the client. One cleaned options instance is handed to every component, so a token later set
 * through the client is what the HTTP manager reads for each request. Null options, or a base
 * address that is blank or not an absolute URI, throw before anything is built. A missing builder
 * or log delegate is replaced by a default.
 */
using System;
using Garvelin.Audit.Client.NetStandard.Http;
using Garvelin.Audit.Client.NetStandard.Implementations;

namespace Garvelin.Audit.Client.NetStandard
{
    public class AuditClientFactory
    {
        public static IAuditClient CreateAuditClient(AuditClientOptions options)
        {
            // Reassigned so every component below gets the copy with defaults filled in, never the
            // caller's instance.
            options = EnsureValidOptions(options);
            var httpClientManager = new HttpClientManager(options);
            var httpClient = new AuditHttpClient(httpClientManager, options);
            // The single queue goes to both the queue processor and the client, so what callers
            // enqueue is what the processor drains.
            var queue = new AuditClientQueue();
            var requestProcessor = new AuditRequestProcessor(httpClient, options);
            var persistentTokenStore = new JsonFileAuditStore(options);
            var auditQueueProcessor = new AuditQueueProcessor(queue, requestProcessor, persistentTokenStore, options);
            var client = new AuditClient(auditQueueProcessor, queue, persistentTokenStore, options);
            return client;
        }

        private static AuditClientOptions EnsureValidOptions(AuditClientOptions options)
        {
            if (options == null) throw new ArgumentNullException(nameof(options));

            // A copy is taken so the caller's instance is never modified by the defaults below.
            var cleanedOptions = new AuditClientOptions
            {
                AuditServerBaseAddress = options.AuditServerBaseAddress,
                BaseAuditDirectory = options.BaseAuditDirectory,
                HttpClientRefreshIntervalMinutes = options.HttpClientRefreshIntervalMinutes,
                LogError = options.LogError,
                LogInformation = options.LogInformation,
                ProxyUrl = options.ProxyUrl,
                HttpClientBuilder = options.HttpClientBuilder
            };
            // HttpClientManager throws on a null builder, so this default must be set before it is
            // constructed.
            cleanedOptions.HttpClientBuilder ??= new DefaultHttpClientBuilder();
            cleanedOptions.LogError ??= FallbackLogError;
            cleanedOptions.LogInformation ??= FallbackLogInformation;
            if (string.IsNullOrWhiteSpace(options.AuditServerBaseAddress)) throw new ArgumentNullException(nameof(options.AuditServerBaseAddress));
            if (!Uri.TryCreate(options.AuditServerBaseAddress, UriKind.Absolute, out _)) throw new ArgumentException("Invalid audit server URI", nameof(options.AuditServerBaseAddress));

            return cleanedOptions;
        }

        private static void FallbackLogError(Exception exception, string message) => Console.WriteLine($"Error: {message} - {exception.Message}");

        private static void FallbackLogInformation(string message) => Console.WriteLine($"Info: {message}");
    }
}
