namespace Garvelin.Components.Storage.Queues
{
    using System.Collections;
    using System.Collections.Generic;

    /// <summary>
    /// Provides access to a collection of items with FIFO behavior.
    /// </summary>
    /// <typeparam name="TItem">The type of item in the queue.</typeparam>
    public interface IPersistentQueue<TItem> : IEnumerable<TItem>, ICollection
    {
        /// <summary>
        /// Adds an item to the queue.
        /// </summary>
        /// <param name="item">Item to add to the queue.</param>
        void Enqueue(TItem item);

        /// <summary>
        /// Removes and return the next item in the queue.
        /// </summary>
        /// <returns>The item that is removed from the queue.</returns>
        TItem Dequeue();
    }
}
