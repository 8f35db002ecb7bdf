/*
 * Drains the shared queue in a loop, each pass trying one entry and then one event and classifying
 * the pass. An empty pass waits 250 ms, and a backoff pass persists the queue and waits 3 seconds.
 * Any other pass persists after 50 passes in a row or when the queue has emptied. Sends that fail
 * as unavailable or unknown are put back at the tail of their queue, and rejected ones go to the
 * unprocessable bags. The retry counter lives across passes and counts consecutive passes with an
 * unknown error.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Garvelin.Audit.Client.NetStandard.State;
using Garvelin.Audit.Contracts.Models;

namespace Garvelin.Audit.Client.NetStandard.Implementations
{
    public class AuditQueueProcessor : IAuditQueueProcessor
    {
        private readonly IAuditClientQueue _queue;
        private readonly IAuditRequestProcessor _requestProcessor;
        private readonly IPersistentAuditStore _persistentAuditStore;
        private readonly AuditClientOptions _options;
        /// <summary>
        /// Counted in passes, not items; one pass can send an entry and an event.
        /// </summary>
        private const int PersistQueueStateInterval = 50;
        private const int MaxRetryCount = 10;

        private int _sequentialRetryCount;

        private readonly TimeSpan _backoffInterval = TimeSpan.FromSeconds(3);
        private readonly TimeSpan _noDataPauseInterval = TimeSpan.FromMilliseconds(250);

        public AuditQueueProcessor(IAuditClientQueue queue, IAuditRequestProcessor requestProcessor, IPersistentAuditStore persistentAuditStore, AuditClientOptions options)
        {
            _queue = queue;
            _requestProcessor = requestProcessor;
            _persistentAuditStore = persistentAuditStore;
            _options = options;
        }

        public Task ProcessQueueAsync(CancellationToken cancellationToken)
        {
            return Task.Run(async () =>
            {
                var requestsSinceLastPersist = 0;

                // Cancellation is checked only between passes; a send already started runs to its
                // end first.
                while (!cancellationToken.IsCancellationRequested)
                {
                    var queueResult = await ProcessNextQueueItemAsync();

                    if (queueResult == QueueProcessResult.NoData)
                    {
                        try
                        {
                            // Cancellation during the pause is swallowed so the loop ends through
                            // its while check instead of faulting the task.
                            await Task.Delay(_noDataPauseInterval, cancellationToken);
                        }
                        catch (TaskCanceledException)
                        {
                        }
                        continue;
                    }

                    if (queueResult == QueueProcessResult.BackoffAndPersist)
                    {
                        // Reset because the write below already covers what the counter was
                        // tracking.
                        requestsSinceLastPersist = 0;
                        await WriteQueueToStorage();
                        try
                        {
                            await Task.Delay(_backoffInterval, cancellationToken);
                        }
                        catch (TaskCanceledException)
                        {
                        }
                        continue;
                    }

                    requestsSinceLastPersist++;
                    // A pass that empties the queue writes at once; idle NoData passes skip this
                    // block, so an empty queue is not written again and again.
                    if (_queue.Count == 0 || requestsSinceLastPersist >= PersistQueueStateInterval)
                    {
                        requestsSinceLastPersist = 0;
                        await WriteQueueToStorage();
                    }
                }
            }, cancellationToken);
        }

        public async Task<QueueProcessResult> ProcessNextQueueItemAsync()
        {
            var entrySendResult = await TrySendNextEntryRequest();
            var eventSendResult = await TrySendNextEventRequest();

            // NoData only when both queues were empty at dequeue.
            if (entrySendResult == null && eventSendResult == null) return QueueProcessResult.NoData;

            // With only one queue non-empty the other result is null, which counts as success here.
            if ((entrySendResult ?? RequestSendResult.Ok) == RequestSendResult.Ok
                && (eventSendResult ?? RequestSendResult.Ok) == RequestSendResult.Ok)
            {
                _sequentialRetryCount = 0;
                return QueueProcessResult.Ok;
            }

            // Trace: ten passes in a row with an unknown error take the counter to 10. Every
            // failing pass after that backs off and raises it further, until a fully successful
            // pass resets it to 0. At this point even a pass with only a rejected request backs
            // off.
            if (_sequentialRetryCount >= MaxRetryCount)
            {
                _options.LogInformation("Max retry count reached. Persisting queue state and backing off.");
                _sequentialRetryCount++;
                return QueueProcessResult.BackoffAndPersist;
            }

            // A failed pass with no unknown error, e.g. a rejection or an unavailable server,
            // resets the counter, so only unbroken runs of unknown errors reach the limit.
            if (entrySendResult == RequestSendResult.UnknownError
                || eventSendResult == RequestSendResult.UnknownError)
            {
                _sequentialRetryCount++;
            }
            else
            {
                _sequentialRetryCount = 0;
            }

            // Backs off even when the other item of the pass went through, e.g. entry unavailable
            // and event Ok.
            if (entrySendResult == RequestSendResult.ServerUnavailable
                || eventSendResult == RequestSendResult.ServerUnavailable)
            {
                _options.LogInformation("Server is likely overloaded. Persisting queue state and backing off.");
                return QueueProcessResult.BackoffAndPersist;
            }

            // bad requests are correctly handled by the client so we can continue processing and persist the queue
            return QueueProcessResult.Ok;
        }

        public async Task<RequestSendResult?> TrySendNextEntryRequest()
        {
            if (!_queue.TryDequeueAuditEntry(out var auditEntry)) return null;

            var trySendEntryResult = await _requestProcessor.TrySendEntryRequest(auditEntry!);
            if (trySendEntryResult == RequestSendResult.ServerUnavailable)
            {
                // Put back as a load is, without waiting for a permit: a producer blocked on the
                // full queue may have taken the one the dequeue released.
                _queue.LoadFromState(new AuditQueueState(new List<CreateAuditEntryRequest> { auditEntry! }, null));
                return RequestSendResult.ServerUnavailable;
            }
            
            if (trySendEntryResult == RequestSendResult.InvalidRequest)
            {
                // Its permit was given back on dequeue, so the bag does not count toward the
                // limit; GetQueueState still persists it.
                _queue.AddUnprocessableEntry(auditEntry!);
                return RequestSendResult.InvalidRequest;
            }

            if (trySendEntryResult == RequestSendResult.UnknownError)
            {
                // Requeued at the tail, so the items queued before it are tried before it again.
                _queue.LoadFromState(new AuditQueueState(new List<CreateAuditEntryRequest> { auditEntry! }, null));
                return RequestSendResult.UnknownError;
            }

            return RequestSendResult.Ok;
        }

        public async Task<RequestSendResult?> TrySendNextEventRequest()
        {
            if (!_queue.TryDequeueAuditEvent(out var auditEvent)) return null;

            var trySendEventResult = await _requestProcessor.TrySendEventRequest(auditEvent!);
            switch (trySendEventResult)
            {
                case RequestSendResult.ServerUnavailable:
                    _queue.LoadFromState(new AuditQueueState(null, new List<CreateAuditEventRequest> { auditEvent! }));
                    break;
                case RequestSendResult.InvalidRequest:
                    _queue.AddUnprocessableEvent(auditEvent!);
                    break;
                case RequestSendResult.UnknownError:
                    _queue.LoadFromState(new AuditQueueState(null, new List<CreateAuditEventRequest> { auditEvent! }));
                    break;
                case RequestSendResult.Ok:
                    break;
                default:
                    // An unrecognised value is still returned; the caller sees a failure that is
                    // neither unknown nor unavailable, resets the counter and carries on.
                    _options.LogInformation($"Warning: Unrecognized request send result: \"{trySendEventResult}\"");
                    break;
            }
            return trySendEventResult;
        }
        
        /// <summary>
        /// Failures are logged, not rethrown, so one failed write does not stop the loop.
        /// </summary>
        private async Task WriteQueueToStorage()
        {
            _options.LogInformation("Writing audit queue to storage");
            try
            {
                var state = _queue.GetQueueState();
                await _persistentAuditStore.PersistAuditQueueState(state);
            }
            catch (Exception ex)
            {
                _options.LogError(ex, "Error persisting audit queue state");
            }
        }
    }
}
