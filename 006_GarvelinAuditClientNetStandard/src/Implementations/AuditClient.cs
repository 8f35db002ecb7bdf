/*
 * Front end for callers: the enqueue methods push into the shared bounded queue.
 * StartQueueProcessing runs a background task that loads the persisted queue, drains it through
 * the queue processor until cancellation, then persists what is left. StopQueueProcessing cancels,
 * blocks until that task signals the semaphore, and returns a snapshot of the queue. Stop relies
 * on that signal, so it is meant to be called once and only after Start.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Garvelin.Audit.Client.NetStandard.State;
using Garvelin.Audit.Contracts.Models;

namespace Garvelin.Audit.Client.NetStandard.Implementations
{
    public class AuditClient : IAuditClient, IDisposable
    {
        private readonly IAuditClientQueue _queue;
        private readonly IAuditQueueProcessor _auditQueueProcessor;
        private readonly AuditClientOptions _auditHttpClientConfig;
        private readonly IPersistentAuditStore _persistentAuditStore;
        private readonly SemaphoreSlim _cancellationComplete;
        private readonly CancellationTokenSource _cancellationTokenSource;
        private Task? _threadProcessingTask;

        public AuditClient(
            IAuditQueueProcessor auditQueueProcessor,
            IAuditClientQueue queue,
            IPersistentAuditStore persistentAuditStore,
            AuditClientOptions config)
        {
            _auditHttpClientConfig = config;
            _persistentAuditStore = persistentAuditStore;
            _auditQueueProcessor = auditQueueProcessor;
            _queue = queue;
            // Starts at zero so Stop's Wait blocks until ProcessQueue releases it once on its way
            // out.
            _cancellationComplete = new SemaphoreSlim(0, 1);
            _threadProcessingTask = null;
            _cancellationTokenSource = new CancellationTokenSource();
        }

        public bool EnqueueAuditEntryRequest(CreateAuditEntryRequest request)
        {
            _queue.EnqueueAddAuditEntry(request);
            // Returns true whenever it returns; a full queue makes the call wait rather than fail.
            return true;
        }

        public void EnqueueAuditEventRequest(CreateAuditEventRequest request) =>
            _queue.EnqueueAddAuditEvent(request);

        public void StartQueueProcessing() => _threadProcessingTask = Task.Run(async () => await ProcessQueue());

        public AuditQueueState StopQueueProcessing()
        {
            _cancellationTokenSource.Cancel();
            _cancellationComplete.Wait();
            return _queue.GetQueueState();
        }

        /// <summary>
        /// Writes to the shared options instance; HttpClientManager.Post reads AccessToken per
        /// request, so the next send carries the new token.
        /// </summary>
        public void UpdateAccessToken(string token) => _auditHttpClientConfig.AccessToken = token;

        private async Task ProcessQueue()
        {
            try
            {
                await LoadQueueFromStorage();
            }
            catch
            {
                // Released so Stop does not wait forever; the queue is then never processed or
                // written back, so the stored state stays as it was.
                _cancellationComplete.Release();
                throw;
            }
            try
            {
                await _auditQueueProcessor.ProcessQueueAsync(_cancellationTokenSource.Token);
            }
            catch (Exception ex)
            {
                // Logged rather than rethrown so the finally block still persists the queue.
                _auditHttpClientConfig.LogError(ex, "Error processing audit queue");
            }
            finally
            {
                // Persisting before the release means Stop returns only after the final write
                // attempt.
                await WriteQueueToStorage();
                _cancellationComplete.Release();
            }
        }

        private async Task LoadQueueFromStorage()
        {
            _auditHttpClientConfig.LogInformation("Loading audit queue from storage");
            var state = await _persistentAuditStore.LoadAuditQueueState();
            _queue.LoadFromState(state);
        }

        private async Task WriteQueueToStorage()
        {
            _auditHttpClientConfig.LogInformation("Writing audit queue to storage");
            try
            {
                var state = _queue.GetQueueState();
                await _persistentAuditStore.PersistAuditQueueState(state);
            }
            catch (Exception ex)
            {
                _auditHttpClientConfig.LogError(ex, "Error persisting audit queue state");          
            }
        }

        public void Dispose()
        {
            _cancellationComplete?.Dispose();
            _threadProcessingTask?.Dispose();
            _cancellationTokenSource?.Dispose();
        }
    }
}
