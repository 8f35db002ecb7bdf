/*
 * Adds Clear for ConcurrentQueue and lets a KeyValuePair be deconstructed, so dictionary entries
 * can be unpacked as (key, value).
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO.Compression;

namespace Garvelin.ThunderCloud.General.Extensions
{
    public static class ConcurrentQueueExtensions
    {
        public static void Clear<T>(this ConcurrentQueue<T> queue) 
        {
            // The loop dequeues until TryDequeue fails. Items that other threads enqueue while it
            // runs may be removed as well, or may remain if they arrive after the final attempt.
            while (queue.TryDequeue(out var item)) {}
        }
    }

    public static class KeyValuePairExtensions
    {
        /// <summary>
        /// Deconstruction support for KeyValuePairs.
        /// </summary>
        /// <param name="keyValuePair"></param>
        /// <param name="key"></param>
        /// <param name="value"></param>
        /// <typeparam name="TKey"></typeparam>
        /// <typeparam name="TValue"></typeparam>
        public static void Deconstruct<TKey, TValue>(
            this KeyValuePair<TKey, TValue> keyValuePair,
            out TKey key, 
            out TValue value)
        {
            key = keyValuePair.Key;
            value = keyValuePair.Value;
        }
    }
}
