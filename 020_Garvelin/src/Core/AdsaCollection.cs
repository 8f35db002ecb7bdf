/*
 * Keeps a lock-guarded list of items and, separately, a queue whose items are handed one at a time
 * to a callback given at construction. Producers call Push, and a consumer calls ProcessQueue to
 * drain the queue. The list is changed through Add, Remove and Clear, and Data hands back a copy
 * taken under the lock.
 */
using System;
using System.Collections.Generic;

namespace Garvelin.Core
{
    public class AdsaCollection<T>
    {
        /// <summary>
        /// Static, so one lock is shared by every instance of the same closed generic type, while
        /// the queue is locked on itself instead.
        /// </summary>
        protected static object _lock = new object();

        /// <summary>
        /// Each read builds a new list, so callers may iterate or change it without holding the
        /// lock, and changes to it never reach _data.
        /// </summary>
        public List<T> Data { get { return Clone(); } }

        private List<T> _data;
        private Queue<T> _queue = new Queue<T>();
        private Action<T> _processAction;

        public AdsaCollection(Action<T> processAction)
        {
            _data = new List<T>();
            _processAction = processAction;
        }

        private List<T> Clone()
        {
            var clone = new List<T>();
            lock (_lock)
            {
                foreach (var d in _data)
                {
                    clone.Add(d);
                }
            }
            return clone;
        }

        public void Clear()
        {
            lock (_lock)
            {
                _data.Clear();
            }
        }

        public void Add(T t)
        {
            lock (_lock)
            {
                _data.Add(t);
            }
        }

        public void Push(T t)
        {
            lock (_queue)
            {
                _queue.Enqueue(t);
            }
        }

        public void Remove(T t)
        {
            lock (_lock)
            {
                if (_data.Contains(t))
                {
                    _data.Remove(t);
                }
            }
        }

        /// <summary>
        /// Dequeues until empty and runs the action on each item; the action runs outside the queue lock.
        /// </summary>
        public void ProcessQueue()
        {
            while (true)
            {
                T t;
                lock (_queue)
                {
                    if (_queue.Count == 0) break;
                    t = _queue.Dequeue();
                }
                _processAction(t);
            }
        }
    }
}
