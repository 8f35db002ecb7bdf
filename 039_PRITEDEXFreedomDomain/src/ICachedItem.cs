using System;

namespace PRITEDEX.Freedom.Domain
{
    /// <summary>
    /// An entry of a cache: its key and value, whether the value can still be used, when it was
    /// last used (Environment.TickCount) for eviction, and a way to reload it.
    /// </summary>
    public interface ICachedItem<K, T> : IDisposable
    {
        K Key { get; }
        T Value { get; }
        bool Valid { get; }
        int LastUsed { get; set; }

        /// <summary>
        /// Reloads the value; false when it cannot be reloaded.
        /// </summary>
        bool Reload();
    }
}
