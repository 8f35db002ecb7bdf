/*
 * Reentrant lock owned by one managed thread at a time, acquired by polling every 25 ms.
 * ObtainLock returns a token that ReleaseLock must receive back. Nested calls by the owner return
 * the same token and raise a count. The owner is cleared only when that count reaches zero.
 */
using System.Threading;

namespace PRITEDEX.Freedom.Domain
{
    public class Locker
    {
        /// <summary>
        /// Zero means free; managed thread IDs are positive.
        /// </summary>
        private int _lockedThreadId = 0;
        private volatile int _lockToken = 0;

        public int ObtainLock()
        {
            var currentThreadId = Thread.CurrentThread.ManagedThreadId;
            int lockingThreadId;
            do
            {
                // Claims ownership only if the lock is free; the returned previous owner tells
                // apart a fresh claim (0), reentry (own ID) and contention (another ID).
                lockingThreadId = Interlocked.CompareExchange(ref _lockedThreadId, currentThreadId, 0);
                if (lockingThreadId == currentThreadId)
                {
                    _lockCount++;
                    return _lockToken;
                }
                if (lockingThreadId != 0)
                {
                    Thread.Sleep(25);
                }
            } while (lockingThreadId != 0);
            _lockCount++;
            // A fresh acquisition issues a new token, so tokens from earlier holds stop matching.
            return ++_lockToken;
        }

        public void ReleaseLock(int lockToken)
        {
            // Calls whose token is not the current one do nothing.
            if (HasLock(lockToken))
            {
                _lockCount--;
                if (_lockCount == 0)
                {
                    Interlocked.CompareExchange(ref _lockedThreadId, 0, Thread.CurrentThread.ManagedThreadId);
                }
            }
        }

        private bool HasLock(int lockToken)
        {
            return IsLocked && lockToken == _lockToken;
        }

        public bool IsLocked { get { return (_lockedThreadId != 0); } }

        private int _lockCount = 0;
    }
}
