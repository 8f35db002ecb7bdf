/*
 * A size-bounded cache keyed by K that fills misses through an ICacheMemberService generator and
 * keeps items in a nested dictionary store. Each public member that changes the store locks on
 * that store object, so callers on different threads run one at a time. Items expose Valid,
 * LastUsed (stamped from Environment.TickCount), Reload and Dispose. Eviction drops an invalid
 * item first, then the one with the smallest LastUsed, and evicted or replaced items are disposed.
 * Briefly lowering MaxCache is used as a way to force eviction. Clear and Dispose dispose every
 * stored item.
 */
using System;
using System.Collections.Generic;
using PRITEDEX.Freedom.Domain;
using Garvelin.Common;

namespace PRITEDEX.Freedom.Service
{
    public class CacheService<K, T> : ICacheService<K, T>, ICacheService
    {
        /// <summary>
        /// Also serves as the lock object for every synchronized member.
        /// </summary>
        private ThreadSafeCache<K, T> _threadSafeCache;
        private readonly ICacheMemberService<K,T> _generator;

        public CacheService(ICacheMemberService<K,T> generator, int defaultMaxSize)
        {
            _threadSafeCache = new ThreadSafeCache<K, T>(defaultMaxSize);
            _generator = generator;
        }

        /// <summary>
        /// Lookup only: a miss returns null without generating. LastUsed is refreshed for valid
        /// items only, and an invalid item is returned as it is.
        /// </summary>
        public ICachedItem<K, T> Contains(K key)
        {
            lock (_threadSafeCache)
            {
                var item = _threadSafeCache.RetrieveFromCache(key);
                if (item != null && item.Valid) item.LastUsed = Environment.TickCount;
                return item;
            }
        }

        /// <summary>
        /// Reads without the lock. Because the store's setter evicts while Count &gt;= MaxCache,
        /// setting 3 on a full store of 3 leaves 2 items.
        /// </summary>
        public int MaxItems
        {
            get { return _threadSafeCache.MaxCache; }
            set
            {
                lock (_threadSafeCache) 
                    _threadSafeCache.MaxCache = value;
            }
        }

        /// <summary>
        /// On a miss the generator builds the item and it is added to the store. A generator
        /// exception is logged with the key and T and then rethrown, leaving nothing cached.
        /// </summary>
        public ICachedItem<K, T> LoadItem(K key)
        {
            lock (_threadSafeCache)
            {
                var item = _threadSafeCache.RetrieveFromCache(key);
                if (item == null)
                {
                    try
                    {
                        item = _generator.GenerateItem(key);
                        _threadSafeCache.AddToCache(item);
                    }
                    catch(Exception e)
                    {
                        Logging.Instance.LogError(String.Format("Failed to generate item:\r\n\tKey: {0}\r\n\tType: {1}", key, typeof(T)), e);
                        throw;
                    }
                }
                if (!item.Valid)
                {
                    if (item.Reload())
                    {
                        // A successful reload stamps a valid item as just used and lowers the
                        // capacity to one below the current count, which evicts invalid and then
                        // oldest items. The original capacity is then restored. With two or fewer
                        // items nothing is evicted.
                        var maxCache = _threadSafeCache.MaxCache;
                        if (item.Valid) item.LastUsed = Environment.TickCount;
                        // Example: with 5 items, setting MaxCache to 4 evicts while Count >= 4,
                        // leaving 3. Restoring the old capacity evicts nothing more unless Count
                        // has reached it.
                        if (_threadSafeCache.Count > 2)
                        {
                            _threadSafeCache.MaxCache = _threadSafeCache.Count - 1;
                            _threadSafeCache.MaxCache = maxCache;
                        }
                        if(!item.Valid)Logging.Instance.LogVerbose(String.Format("Invalid item in cache of {0} items...", _threadSafeCache.Count), item);
                    }
                    // If Reload fails the item is still returned invalid, so callers must check
                    // Valid themselves.
                    if (item.Valid) item.LastUsed = Environment.TickCount;
                }
                else
                {
                    item.LastUsed = Environment.TickCount;
                }

                return item;
            }
        }

        /// <summary>
        /// Cached hits come first, in key order, followed by generated items in the generator's
        /// order. The result order therefore differs from the keys whenever some keys miss. A
        /// missing key that is listed twice is sent to the generator twice.
        /// </summary>
        public IList<ICachedItem<K, T>> LoadItems(IList<K> keys)
        {
            lock (_threadSafeCache)
            {
                var items = new List<ICachedItem<K, T>>(keys.Count);
                ICachedItem<K, T> item;
                IList<K> keysToGenerate = new List<K>(keys.Count);
                foreach (var key in keys)
                {
                    item = _threadSafeCache.RetrieveFromCache(key);
                    if (item != null)
                    {
                        item.LastUsed = Environment.TickCount;
                        items.Add(item);
                        if (!item.Valid)
                        {
                            Logging.Instance.LogInformation("Invalid item in cache.");
                            var maxCache = _threadSafeCache.MaxCache;
                            // Lowers the capacity one item at a time and reloads until the item is
                            // valid. The original capacity is restored once the loop ends.
                            do
                            {
                                if (_threadSafeCache.MaxCache == 1 || _threadSafeCache.Count <= 1)
                                {
                                    _threadSafeCache.MaxCache = maxCache;
                                    break; // Reload the invalid item where it was requested...
                                }

                                // Example: with 6 items this evicts down to 4 before the reload is
                                // tried again.
                                _threadSafeCache.MaxCache = _threadSafeCache.Count - 1;
                                // A failed reload ends the loop, and the invalid item stays in the
                                // result list.
                                if (!item.Reload())
                                {
                                    _threadSafeCache.MaxCache = maxCache;
                                    break;
                                }

                            } while (!item.Valid);
                            _threadSafeCache.MaxCache = maxCache;
                        }
                    }else
                    {
                        keysToGenerate.Add(key);
                    }
                }

                // All misses are generated in one GenerateItems call. Unlike LoadItem, a generator
                // exception here is neither logged nor caught. Each new item passes through
                // AddToCache, which may evict older entries.
                if (keysToGenerate.Count > 0)
                {
                    foreach (var newItem in _generator.GenerateItems(keysToGenerate))
                    {
                        _threadSafeCache.AddToCache(newItem);
                        newItem.LastUsed = Environment.TickCount;
                        items.Add(newItem);
                    }
                }
                return items;
            }
        }

        /// <summary>
        /// RemoveInvalid stops at the first invalid item, so each call removes at most one; the
        /// result is true when one was removed.
        /// </summary>
        public bool Clean()
        {
            lock (_threadSafeCache)
            {
                return _threadSafeCache.RemoveInvalid()>0;
            }
        }

        public void Clear()
        {
            lock (_threadSafeCache)
            {
                _threadSafeCache.Clear();
            }
        }

        public void Dispose()
        {
            Clear();
        }

        #region Nested type: ThreadSafeCache

        /// <summary>
        /// Does no locking of its own and relies on CacheService holding the lock around every
        /// call.
        /// </summary>
        private class ThreadSafeCache<J, S>
        {
            private readonly Dictionary<J, ICachedItem<J, S>> _cache;
            private int _maxCache;

            public ThreadSafeCache(int maxCache)
            {
                _cache = new Dictionary<J, ICachedItem<J, S>>(maxCache);
                _maxCache = maxCache;
            }

            /// <summary>
            /// A value of zero or less keeps the old limit but still runs eviction, which ends with
            /// Count at most one below the limit.
            /// </summary>
            public int MaxCache
            {
                set
                {
                    if(value>0)_maxCache = value;
                    if (_cache.Count >= _maxCache) RemoveInvalid();
                    while (_cache.Count >= _maxCache) RemoveOldest();
                }
                get{return _maxCache;}
            }

            public int Count
            {
                get { return _cache.Count; }
            }

            /// <summary>
            /// Evicting before insert keeps Count at or under the limit. With a limit of 1 the
            /// single entry is removed and then the new one added, even when the new item only
            /// replaces an existing key. A replaced entry is disposed.
            /// </summary>
            public void AddToCache(ICachedItem<J, S> item)
            {
                if (_cache.Count >= _maxCache) RemoveInvalid();
                while (_cache.Count >= _maxCache) RemoveOldest();
                if (_cache.ContainsKey(item.Key))
                {
                    _cache[item.Key].Dispose();
                    _cache[item.Key] = item;
                }else
                {
                    _cache.Add(item.Key, item);
                }
            }

            public void RemoveFromCache(J key)
            {
                if (_cache.ContainsKey(key))
                {
                    _cache[key].Dispose();
                    _cache.Remove(key);
                }
            }

            /// <summary>
            /// The comparison is strict, so on equal LastUsed values the first item met in
            /// dictionary enumeration is the one removed.
            /// </summary>
            public void RemoveOldest()
            {
                // Picks the item with the smallest last-used value.
                ICachedItem<J, S> oldest = null;
                foreach (var item in _cache.Values)
                {
                    if (oldest == null || item.LastUsed < oldest.LastUsed)
                    {
                        oldest = item;
                    }
                }
                if (oldest != null) RemoveFromCache(oldest.Key);
            }

            /// <summary>
            /// Returns 0 or 1, because the loop breaks after recording the first invalid key.
            /// </summary>
            public int RemoveInvalid()
            {
                var invalidKeys = new J[_cache.Count];
                var i = 0;
                foreach (var item in _cache.Values)
                {
                    if (!item.Valid)
                    {
                        invalidKeys[i++] = item.Key;
                        break;
                    }
                }
                for (var j = 0; j < i; j++)
                {
                    RemoveFromCache(invalidKeys[j]);
                }
                return i;
            }

            /// <summary>
            /// Returns null when the key is absent.
            /// </summary>
            public ICachedItem<J, S> RetrieveFromCache(J key)
            {
                ICachedItem<J, S> item = null;
                if (_cache.ContainsKey(key))
                {
                    item = _cache[key];
                }
                return item;
            }

            public void Clear()
            {
                foreach (var item in _cache.Values)
                {
                    item.Dispose();
                }
                _cache.Clear();
            }
        }

        #endregion
    }
}
