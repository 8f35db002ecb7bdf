/*
 * Holds pending audit entries and events in two FIFO queues that share one limit of 10000 items,
 * kept by a semaphore: enqueue takes a permit and blocks when none is free, and a successful
 * dequeue gives one back. Loading from state never blocks; items past the limit are counted in
 * _itemsOverLimit instead, so Count stays exact. Items the server rejected sit in separate bags
 * outside the limit and Count. GetQueueState appends them, so they are persisted and return to the
 * main queues on the next load.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Garvelin.Audit.Client.NetStandard.State;
using Garvelin.Audit.Contracts.Models;

namespace Garvelin.Audit.Client.NetStandard.Implementations
{
    public class AuditClientQueue : IAuditClientQueue, IDisposable
    {
        private readonly ConcurrentQueue<CreateAuditEntryRequest> _auditEntryQueue = new();
        private readonly ConcurrentQueue<CreateAuditEventRequest> _auditEventQueue = new();
        private readonly ConcurrentBag<CreateAuditEventRequest> _unprocessableEvents = new();
        private readonly ConcurrentBag<CreateAuditEntryRequest> _unprocessableEntries = new();
        private readonly SemaphoreSlim _itemLimiter = new(MaxItems, MaxItems);
        private const int MaxItems = 10000;
        private int _itemsOverLimit;

        /// <summary>
        /// Held permits plus overflow, e.g. 10002 loaded items give 10000 - 0 + 2 = 10002; the
        /// unprocessable bags are not counted.
        /// </summary>
        public int Count => MaxItems - _itemLimiter.CurrentCount + Volatile.Read(ref _itemsOverLimit);
        
        public void EnqueueAddAuditEntry(CreateAuditEntryRequest request)
        {
            // Waits with no timeout or cancellation while 10000 items are held.
            _itemLimiter.Wait();
            _auditEntryQueue.Enqueue(request);
        }

        public void EnqueueAddAuditEvent(CreateAuditEventRequest request)
        {
            _itemLimiter.Wait();
            _auditEventQueue.Enqueue(request);
        }

        public bool TryDequeueAuditEntry(out CreateAuditEntryRequest? request)
        {
            if (!_auditEntryQueue.TryDequeue(out request))
                return false;
            ReleaseSlot();
            return true;
        }

        public bool TryDequeueAuditEvent(out CreateAuditEventRequest? request)
        {
            if (!_auditEventQueue.TryDequeue(out request))
                return false;
            ReleaseSlot();
            return true;
        }

        /// <summary>
        /// A held permit is given back first, so the processor's re-enqueue after a failed send
        /// finds one even when more than the limit was loaded; items loaded over the limit are
        /// counted off once no permit is held.
        /// </summary>
        private void ReleaseSlot()
        {
            // Example: with 10002 loaded, CurrentCount is 0 and overflow 2; the first dequeue
            // releases a permit, giving Count 10000 - 1 + 2 = 10001.
            if (_itemLimiter.CurrentCount < MaxItems)
                _itemLimiter.Release();
            else
                Interlocked.Decrement(ref _itemsOverLimit);
        }

        public void AddUnprocessableEntry(CreateAuditEntryRequest unprocessableEntries) =>
            _unprocessableEntries.Add(unprocessableEntries);

        public void AddUnprocessableEvent(CreateAuditEventRequest unprocessableEvents) =>
            _unprocessableEvents.Add(unprocessableEvents);

        /// <summary>
        /// A null state, or null lists, load as empty. Items beyond the limit load without blocking.
        /// </summary>
        public void LoadFromState(AuditQueueState? state)
        {
            var entryRequests = state?.Entries ?? new List<CreateAuditEntryRequest>();
            foreach (var entry in entryRequests)
            {
                // Wait(0) takes a free permit without blocking and returns false when none is
                // left.
                if (!_itemLimiter.Wait(0))
                    Interlocked.Increment(ref _itemsOverLimit);
                _auditEntryQueue.Enqueue(entry);
            }
            
            var eventRequests = state?.Events ?? new List<CreateAuditEventRequest>();
            foreach (var auditEvent in eventRequests)
            {
                if (!_itemLimiter.Wait(0))
                    Interlocked.Increment(ref _itemsOverLimit);
                _auditEventQueue.Enqueue(auditEvent); 
            }
        }

        public AuditQueueState GetQueueState()
        {
            var entries = _auditEntryQueue.ToList();
            var events = _auditEventQueue.ToList();
            
            // Rejected items follow the queued ones, so after a reload they sit at the tail and
            // are sent again.
            entries.AddRange(_unprocessableEntries.ToList());
            events.AddRange(_unprocessableEvents.ToList());

            return new AuditQueueState(entries, events);
        }

        public void Dispose() => _itemLimiter?.Dispose();
    }
}
