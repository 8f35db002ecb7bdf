using System.Collections.Concurrent;

// A Fixed Size Queue (FIFO), similar to a CircularBuffer or rolling log
namespace Garvelin.Common {
    public class FixedSizedQueue<T> : ConcurrentQueue<T> {
        public int Size { get; private set; }

        private readonly object syncObject = new object();

        public FixedSizedQueue(int size)
        {
            Size = size;
        }

        /// <summary>
        /// This hides Enqueue rather than overriding it, so calls made through a ConcurrentQueue
        /// reference skip the trimming.
        /// </summary>
        public new void Enqueue(T obj)
        {
            base.Enqueue (obj);
            lock (syncObject) {
                // Drops the oldest items until Count fits Size; for example, Size 3 holding 4
                // items dequeues one.
                while (Count > Size) {
                    base.TryDequeue (out _);
                }
            }
        }
    }
}
