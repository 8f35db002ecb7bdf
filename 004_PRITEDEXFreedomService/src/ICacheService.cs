using PRITEDEX.Freedom.Domain;
using System.Collections.Generic;

namespace PRITEDEX.Freedom.Service
{
    /// <summary>
    /// Non-generic cache controls, so caches of different types can be managed together.
    /// </summary>
    public interface ICacheService
    {
        /// <summary>
        /// Gets or sets the number of items to be kept in the cache.
        /// </summary>
        int MaxItems { get; set; }

        /// <summary>
        /// Clears the cache of out of range items (older)
        /// </summary>
        bool Clean();

        /// <summary>
        /// clears and resets the cache
        /// </summary>
        void Clear();
    }

    /// <summary>
    /// Defines the interface for a service to handle the management of individual items in a cache
    /// </summary>
    /// <typeparam name="T">The type of the entity to store in the Cache</typeparam>
    public interface ICacheService<K, T> : ICacheService
    {
        /// <summary>
        /// Gets a cached item - if not present will go to the service to fetch it and add it to the cache
        /// </summary>
        /// <param name="key">The key of the item to load</param>
        /// <returns>A cachedItem instance containing the loaded item</returns>
        ICachedItem<K, T> LoadItem(K key);

        /// <summary>
        /// Gets a group of cached items - will only load those that are not currently present in the cache.
        /// </summary>
        /// <param name="keys">The keys of the items to load</param>
        /// <returns>A collection of cachedItem instances containing the loaded items that were not already cached</returns>
        IList<ICachedItem<K, T>> LoadItems(IList<K> keys);

        /// <summary>
        /// Checks if an item is currently in the cache.
        /// </summary>
        /// <param name="key">The key of the item to check if cached</param>
        /// <returns>A cachedItem instance containing the item if it is cached or null if this item is not currently cached</returns>
        ICachedItem<K, T> Contains(K key);
    }
}
